using Delta.Rendering.Basics.Fonts;
using Delta.Rendering.Enums;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Xml;

namespace Delta.UserInterface.Controls
{
	/// <summary>
	/// Shows a text centred in its area with the default font, over its material. A label takes
	/// no input itself: commands go on to its parent (a button under its text gets the click).
	/// </summary>
	public class Label : BaseControl
	{
		#region Constants
		private const string TextProperty = "Text";
		#endregion

		#region Properties
		public string Text { get; set; }
		#endregion

		#region Constructors
		public Label()
			: this(false)
		{
		}

		public Label(bool constructFromContent)
			: base(constructFromContent)
		{
			Text = "";
			HandleInput = false;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Draws the material, then the text (clipped like the material).
		/// </summary>
		protected override void DrawControl()
		{
			base.DrawControl();
			if (!string.IsNullOrEmpty(Text))
				Font.GetDefaultFont(RenderLayer.GUIRoundedDynamic).Write(DrawArea, ClipArea, Text, Color.White, 0,
					TextAlignmentType.Center);
		}

		public override XmlNode SaveToXml(XmlNode parentNode, XmlInfo info)
		{
			XmlNode node = base.SaveToXml(parentNode, info);
			node.AddAttribute(TextProperty, Text);
			return node;
		}

		public override void LoadFromXml(XmlNode node, XmlInfo info)
		{
			base.LoadFromXml(node, info);
			Text = node.GetAttribute(TextProperty, false);
		}
		#endregion
	}
}
