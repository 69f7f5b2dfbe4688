using Delta.UserInterface.LayoutProperties;
using Delta.UserInterface.Materials;
using Delta.Utilities.Datatypes;

namespace Delta.UserInterface.Controls
{
	/// <summary>
	/// A control to click: it draws the material of its DrawState (DefaultMaterial, and
	/// HoveredMaterial or PressedMaterial while hovered or pressed) with its label stretched over
	/// it, and raises the control events (Released is the click).
	/// </summary>
	public class Button : BaseControl
	{
		#region Constants
		private const string ButtonLabelName = "ButtonLabel";
		#endregion

		#region Properties
		/// <summary>
		/// The text on the button, a child label that passes input on to the button.
		/// </summary>
		public Label ButtonLabel { get; set; }
		#endregion

		#region Constructors
		public Button()
			: this(false)
		{
		}

		/// <summary>
		/// Loaded from content, the label comes from the saved children (AssignReferences).
		/// </summary>
		public Button(bool constructFromContent)
			: base(constructFromContent)
		{
			PixelSize = new Size(200.0f, 50.0f);
			DefaultMaterial = new Material("DefaultButton");
			if (!constructFromContent)
			{
				ButtonLabel = new Label
				{
					Identifier = ButtonLabelName,
					HorizontalAlignment = HorizontalAlignmentType.Stretch,
					VerticalAlignment = VerticalAlignmentType.Stretch,
					Dynamic = true
				};
				Add(ButtonLabel);
			}
		}
		#endregion

		#region Methods
		public override void AssignReferences()
		{
			base.AssignReferences();
			ButtonLabel = GetChild<Label>(ButtonLabelName);
		}
		#endregion
	}
}
