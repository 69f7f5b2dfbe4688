#region Using Directives

using System.ComponentModel;
using Delta.Rendering;
using Delta.UserInterface.Base;
using Delta.UserInterface.LayoutProperties;
using Delta.UserInterface.Materials;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using Delta.Utilities.Helpers.Preloading;

#endregion

namespace Delta.UserInterface.Controls
{
	/// <summary>
	/// Tab button that contains pages
	/// </summary>
	[HideFromEditor]
	public class TabButton : Button
	{
		#region Constants

		/// <summary>
		/// Tab button keyword
		/// </summary>
		public const string TabButtonKeyword = "PageButton";

		#endregion



		#region Properties

		/// <summary>
		/// Background material displayed when the button is actives
		/// </summary>
		[DisplayName("Active")]
		[Browsable(true)]
		[Category("Material")]
		[Description("Additional material shown when the button is active.")]
		public Material ActiveMaterial { get; set; }

		/// <summary>
		/// Is active
		/// </summary>
		[Browsable(false)]
		public bool IsActive { get; set; }
		
		#endregion
		
		
		
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public TabButton()
			: this(false)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public TabButton(bool constructFromContent)
			: base(constructFromContent)
		{
			// The active overlay reuses the normal background image, tinted green. DefaultMaterial
			// must already be set by the base constructor.
			ActiveMaterial = new Material(DefaultMaterial.Name);
			ActiveMaterial.BlendColor = Color.Green;
		}
		
		#endregion
		
		
		
		#region Methods

		/// <summary>
		/// Draws the control
		/// </summary>
		protected override void DrawControl()
		{
			// The highlight is drawn first so the regular button draws over it; it is hidden on
			// disabled buttons.
			if (IsActive && Enable)
			{
				if (ActiveMaterial != null)
				{
					ActiveMaterial.Draw(DrawArea, ClipArea);
				}
			}

			base.DrawControl();
		}
		
		/// <summary>
		/// Gets the preload data
		/// </summary>
		/// <param name="data">Data</param>
		public override void GetPreloadData(BasePreloadData data)
		{
			// The overlay must be preloaded alongside the base materials, or it would load when
			// first shown.
			base.GetPreloadData(data);
			
			if (ActiveMaterial != null)
			{
				data.AddUIMaterial(ActiveMaterial.Name);
			}
		}
		
		#endregion
	}
}
