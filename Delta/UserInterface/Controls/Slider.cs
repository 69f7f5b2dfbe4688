#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Delta.Rendering;
using Delta.Rendering.Basics;
using Delta.UserInterface.Commands;
using Delta.UserInterface.LayoutProperties;
using Delta.UserInterface.Materials;
using Delta.Utilities.Helpers;
using Delta.Utilities.Helpers.Preloading;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Xml;

#endregion

namespace Delta.UserInterface.Controls
{
	/// <summary>
	/// Slider that has a value ranging from 0 to 1
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[DisplayName("Slider")]
	public class Slider : BaseControl
	{
		#region Constants

		/// <summary>
		/// Horizontal material property
		/// </summary>
		private const string HorizontalMaterialProperty = "HorizontalMaterial";

		/// <summary>
		/// Vertical material property
		/// </summary>
		private const string VerticalMaterialProperty = "VerticalMaterial";

		/// <summary>
		/// Slider material property
		/// </summary>
		private const string SliderMaterialProperty = "SliderMaterial";

		/// <summary>
		/// Slider size property
		/// </summary>
		private const string SliderSizeProperty = "SliderSize";

		/// <summary>
		/// Default value
		/// </summary>
		public const float DefaultValue = 0.5f;

		/// <summary>
		/// Default slider size
		/// </summary>
		public static readonly Size DefaultSliderControlSize = new Size(0.2f, 0.02f);

		/// <summary>
		/// Default slider size
		/// </summary>
		public static readonly Size DefaultSliderSize = new Size(0.02f, 0.02f);
		
		#endregion
		
	
		
		#region Variables

		/// <summary>
		/// Value changed event
		/// </summary>
		public SliderChangedEvent Changed;
		
		/// <summary>
		/// Slider value
		/// </summary>
		private float sliderValue;

		/// <summary>
		/// Orientation
		/// </summary>
		private OrientationType orientation;
		
		#endregion
		
		
		
		#region Properties
		
		/// <summary>
		/// Horizontal background material
		/// </summary>
		[Browsable(true)]
		[DisplayName("Horizontal")]
		[Description("Horizontal material of the slider.")]
		[Category("Material")]
		public Material HorizontalMaterial { get; set; }

		/// <summary>
		/// Vertical background material
		/// </summary>
		[Description("Vertical material of the slider.")]
		[Category("Material")]
		[DisplayName("Vertical")]
		[Browsable(true)]
		public Material VerticalMaterial { get; set; }

		/// <summary>
		/// Slider material
		/// </summary>
		[Category("Slider")]
		[DisplayName("Material")]
		[Description("Material of the slider.")]
		[Browsable(true)]
		public Material SliderMaterial { get; set; }

		/// <summary>
		/// Value of the slider
		/// </summary>
		[Browsable(true)]
		[Category("Slider")]
		[Description("Material of the slider.")]
		[DisplayName("Value")]
		public float Value
		{
			// Always in [0, 1]; 0 places the knob at the left or top end.
			get { return sliderValue; }
			
			set
			{
				float oldValue = sliderValue;
				SetValue(value);

				// Changed fires only on a real change, with the new value and then the old one.
				// Setting an out-of-range value does not fire it if clamping leaves the value
				// unchanged.
				if (Math.Abs(oldValue - sliderValue) > float.Epsilon)
				{
					if (Changed != null)
					{
						Changed(this, sliderValue, oldValue);
					}
				}
			}
		}

		/// <summary>
		/// Slider size
		/// </summary>
		public Size SliderSize { get; set; }

		/// <summary>
		/// Orientation of the slider
		/// </summary>
		[Browsable(true)]
		[DisplayName("Orientation")]
		[Description("Slider orientation.")]
		[Category("Slider")]
		public OrientationType Orientation
		{
			get { return orientation; }

			set
			{
				if (orientation != value)
				{
					// The width and height are swapped so a horizontal bar becomes an equally long
					// vertical one. For example, 0.2 by 0.02 becomes 0.02 by 0.2.
					orientation = value;
					
					// swap size
					Size = new Size(Size.Height, Size.Width);

					// set material
					if (orientation == OrientationType.Horizontal)
					{
						DefaultMaterial = HorizontalMaterial;
					}
					else
					{
						DefaultMaterial = VerticalMaterial;
					}
				}
			}
		}
		
		#endregion
		
		
		
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public Slider()
			:this(false)
		{
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="constructFromContent">Construct from content</param>
		public Slider(bool constructFromContent)
			: base(constructFromContent)
		{
			HorizontalMaterial = new Material("DefaultSliderBackground");
			VerticalMaterial = new Material("DefaultVerticalSliderBackground");
			DefaultMaterial = HorizontalMaterial;
			SliderMaterial = new Material("DefaultSlider");
			// This bypasses Value, so Changed is not raised on construction.
			sliderValue = DefaultValue;
			
			// specific size for slider
			Size = DefaultSliderControlSize;
			SliderSize = DefaultSliderSize;

			// Set through the field after sizing, so the default size is not swapped.
			orientation = OrientationType.Horizontal;

			KeepFocus = true;
		}

		#endregion
		
	
		
		#region Methods

		/// <summary>
		/// Sets the slider value
		/// </summary>
		/// <param name="value">Slider value</param>
		public void SetValue(float value)
		{
			// Clamps silently without raising Changed; use Value to notify listeners.
			sliderValue = MathHelper.Clamp(value, 0, 1);
		}

		/// <summary>
		/// Draws the control
		/// </summary>
		protected override void DrawControl()
		{
			base.DrawControl();

			if (SliderMaterial != null)
			{
				// The knob starts centred on both axes; only the axis along the track is then
				// positioned by Value.
				float offsetX = DrawArea.Size.WidthHalf - SliderSize.WidthHalf;
				float offsetY = DrawArea.Size.HeightHalf - SliderSize.HeightHalf; 

				if (Orientation == OrientationType.Horizontal)
				{
					// The knob travels the track length minus its own width, so at Value 1 it ends
					// flush with the right edge.
					offsetX = (DrawArea.Size.Width - SliderSize.Width)*Value;
					SliderMaterial.Rotation = 0.0f;
				}
				else if (Orientation == OrientationType.Vertical)
				{
					offsetY = (DrawArea.Size.Height - SliderSize.Height)*Value;
					// The vertical knob reuses the horizontal knob image, rotated.
					SliderMaterial.Rotation = 270.0f;
				}

				SliderMaterial.Draw(new Rectangle(DrawArea.TopLeft + new Point(offsetX, offsetY), new Size(SliderSize.Width, SliderSize.Height)), ClipArea);
			}
		}

		/// <summary>
		/// Gets the preload data
		/// </summary>
		/// <param name="data">Data</param>
		public override void GetPreloadData(BasePreloadData data)
		{
			base.GetPreloadData(data);

			if (HorizontalMaterial != null)
			{
				data.AddUIMaterial(HorizontalMaterial.Name);
			}
			if (VerticalMaterial != null)
			{
				data.AddUIMaterial(VerticalMaterial.Name);
			}
			if (SliderMaterial != null)
			{
				data.AddUIMaterial(SliderMaterial.Name);
			}
		}

		/// <summary>
		/// OnPressed
		/// </summary>
		/// <param name="screenPosition">Screen position</param>
		protected override void OnPressed(Point screenPosition)
		{
			base.OnPressed(screenPosition);

			Point localScreenPosition = (screenPosition - DrawArea.TopLeft);

			if (Orientation == OrientationType.Horizontal)
			{
				float xPos = localScreenPosition.X;
				// The press point is taken as the knob centre and clamped so the knob stays inside
				// the track. For example, a width of 0.2 and a knob of 0.02 map a press at x 0.1
				// to (0.1 - 0.01) / 0.18 = 0.5.
				if (xPos < SliderSize.WidthHalf)
				{
					xPos = SliderSize.WidthHalf;
				}
				else if (xPos > DrawArea.Size.Width - SliderSize.WidthHalf)
				{
					xPos = DrawArea.Size.Width - SliderSize.WidthHalf;
				}
				// Divides by zero when the knob is as wide as the track; the Value clamp does not
				// catch the NaN.
				Value = (xPos - SliderSize.WidthHalf)/(DrawArea.Size.Width - SliderSize.Width);
			}
			else if (Orientation == OrientationType.Vertical)
			{
				float yPos = localScreenPosition.Y;
				if (yPos < SliderSize.HeightHalf)
				{
					yPos = SliderSize.HeightHalf;
				}
				else if (yPos > DrawArea.Size.Height - SliderSize.HeightHalf)
				{
					yPos = DrawArea.Size.Height - SliderSize.HeightHalf;
				}
				Value = (yPos - SliderSize.HeightHalf)/(DrawArea.Size.Height - SliderSize.Height);
			}
		}

		/// <summary>
		/// Handles the input command
		/// </summary>
		/// <param name="childControl">Child control</param>
		/// <param name="command">Command</param>
		/// <param name="handledChild">The child that is handled explicitly, e.g. the focused child</param>
		/// <returns>Success</returns>
		protected override bool OnHandleInputCommand(BaseControl childControl, InputCommand command, BaseControl handledChild = null)
		{
			// handle drag as moving
			bool hack = false;
			InputState backupState = InputState.Drag;
			// Drags are handled as moves so dragging the knob keeps updating the value.
			if (command.State == InputState.Drag || command.State == InputState.DragStart)
			{
				backupState = command.State;
				command.State = InputState.Move;
				hack = true;
			}
			bool success = base.OnHandleInputCommand(childControl, command, handledChild);

			// restore state to allow correct scrolling for content panels
			if (hack && !success)
			{
				// When the slider does not consume the drag, the original state is restored so
				// parent panels such as ScrollPanel can still scroll.
				command.State = backupState;
			}

			return success;
		}

		/// <summary>
		/// Saves this instance to xml
		/// </summary>
		/// <param name="parentNode">Parent node</param>
		/// <param name="info">Info</param>
		/// <returns>Xml node</returns>
		public override XmlNode SaveToXml(XmlNode parentNode, XmlInfo info)
		{
			XmlNode node = base.SaveToXml(parentNode, info);

			// Materials and knob size are written only in Architect mode; other modes store just
			// the base data.
			if (info.Mode == LoadSaveMode.Architect)
			{
				IList<Material> horizontalMaterialList = new List<Material>();
				if (HorizontalMaterial != null)
				{
					horizontalMaterialList.Add(HorizontalMaterial);
				}
				// Each material is written as a list of zero or one item; an empty list means null
				// on load.
				info.ListToXml(node, HorizontalMaterialProperty, horizontalMaterialList);

				IList<Material> verticalMaterialList = new List<Material>();
				if (VerticalMaterial != null)
				{
					verticalMaterialList.Add(VerticalMaterial);
				}
				info.ListToXml(node, VerticalMaterialProperty, verticalMaterialList);

				node.AddAttribute(SliderSizeProperty, SliderSize.ToString());
				
				IList<Material> sliderMaterialList = new List<Material>();
				if (SliderMaterial != null)
				{
					sliderMaterialList.Add(SliderMaterial);
				}
				info.ListToXml(node, SliderMaterialProperty, sliderMaterialList);
			}

			return node;
		}

		/// <summary>
		/// Loads this instance from xml
		/// </summary>
		/// <param name="node">Node to load from</param>
		/// <param name="info">Info</param>
		public override void LoadFromXml(XmlNode node, XmlInfo info)
		{
			base.LoadFromXml(node, info);

			if (info.Mode == LoadSaveMode.Architect)
			{
				IList<Material> horizontalMaterialList = info.ListFromXml<Material>(node, HorizontalMaterialProperty);
				if (horizontalMaterialList.Count > 0)
				{
					HorizontalMaterial = horizontalMaterialList[0];
				}
				else
				{
					HorizontalMaterial = null;
				}

				IList<Material> verticalMaterialList = info.ListFromXml<Material>(node, VerticalMaterialProperty);
				if (verticalMaterialList.Count > 0)
				{
					VerticalMaterial = verticalMaterialList[0];
				}
				else
				{
					VerticalMaterial = null;
				}

				// The size attribute is read without a fallback, so it must be present in
				// Architect-mode data.
				SliderSize = Size.FromString(node.GetAttribute(SliderSizeProperty, false));
				
				IList<Material> sliderMaterialList = info.ListFromXml<Material>(node, SliderMaterialProperty);
				if (sliderMaterialList.Count > 0)
				{
					SliderMaterial = sliderMaterialList[0];
				}
				else
				{
					SliderMaterial = null;
				}
			}
		}
		
		#endregion
	}
}
