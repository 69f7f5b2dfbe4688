/*
 * Draws a named 2D material into an element's area, tinted by BlendColor, fitted by
 * KeepAspectRatio, inset by Margin, rotated and clipped. The underlying Material2DColored is
 * looked up through UI.GetMaterial on the first Draw and cached. A new Name drops the cache, so
 * the next Draw looks it up again. Until a lookup succeeds, the size, animation and frame
 * properties give their defaults and the animation calls do nothing. SaveToXml and LoadFromXml
 * write and read the same five attributes.
 */
using Delta.InputSystem;
using Delta.Rendering;
using Delta.Rendering.Basics;
using Delta.Rendering.Basics.Materials;
using Delta.UserInterface;
using Delta.UserInterface.Base;
using Delta.UserInterface.Controls;
using Delta.UserInterface.LayoutProperties;
using Delta.UserInterface.Manager;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Xml;
using System;
using System.ComponentModel;
using System.Globalization;

namespace Delta.UserInterface.Materials
{
	/// <summary>
	/// Material that used as background on scenes.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter)), DisplayName("Material")]
	public class Material : IXmlSavable
	{
		public const string Keyword = "Material";

		private const string NameProperty = "Name";
		private const string BlendColorProperty = "BlendColor";
		private const string MarginProperty = "Margin";
		private const string KeepAspectRatioPropterty = "KeepAspectRatio";
		private const string RotationProperty = "Rotation";

		private string name;
		private KeepAspectRatioType keepAspectRatio;
		/// <summary>
		/// Cached rendering material; it is only set by Draw and cleared by a change of Name.
		/// </summary>
		private Material2DColored material;

		#region Properties

		[Browsable(true)]
		[DisplayName("Name")]
		[Description("Name of the colored material.")]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				// The first assignment in the constructor finds name still null and skips this;
				// any later different value, null included, forces a new lookup.
				if (name != null && !name.Equals(value))
				{
					material = null;
				}
				name = value;
			}
		}
		[Browsable(true)]
		[DisplayName("Blend color")]
		[Description("Blending color of the material.")]
		public Color BlendColor
		{
			get;
			set;
		}
		[Browsable(false)]
		public Size PixelSize
		{
			get
			{
				if (material != null)
				{
					return material.PixelSize;
				}
				return Size.Zero;
			}
		}
		[Browsable(false)]
		public Size Size
		{
			get
			{
				// In design units: a 200x100 pixel material with DesignWidth 1000 gives 0.2x0.1.
				return PixelSize / BaseElement.DesignWidth;
			}
		}
		[Browsable(true)]
		[DisplayName("KeepAspectRatio")]
		[Description("Keep material aspect ratio.")]
		public KeepAspectRatioType KeepAspectRatio
		{
			get
			{
				return keepAspectRatio;
			}
			set
			{
				if (keepAspectRatio != value)
				{
					keepAspectRatio = value;
				}
			}
		}
		[Browsable(true)]
		[DisplayName("Rotation")]
		[Description("Rotation of the material.")]
		public float Rotation
		{
			get;
			set;
		}
		[Browsable(false)]
		public Margin Margin
		{
			get;
			set;
		}
		[Browsable(true)]
		[DisplayName("Margin")]
		[Description("Material margin.")]
		public Margin PixelMargin
		{
			get
			{
				// A Margin.Left of 0.01 shows as 10 pixels with DesignWidth 1000, and setting 10
				// stores 0.01 again.
				return Margin * BaseElement.DesignWidth;
			}
			set
			{
				Margin = value / BaseElement.DesignWidth;
			}
		}
		[Browsable(false)]
		public float AnimationSpeed
		{
			get
			{
				if (material != null)
				{
					return material.AnimationSpeed;
				}
				return 0;
			}
			set
			{
				if (material != null)
				{
					material.AnimationSpeed = value;
				}
			}
		}
		[Browsable(false)]
		public int AnimationFrameCount
		{
			get
			{
				if (material == null)
				{
					// One frame is reported while no material is cached.
					return 1;
				}
				return material.AnimationFrameCount;
			}
		}

		public int CustomAnimationIndex
		{
			get
			{
				if (material != null)
				{
					return material.CustomIndex;
				}
				return 0;
			}
			set
			{
				if (material != null)
				{
					material.CustomIndex = value;
				}
			}

		}
		#endregion
		#region Constructor

		/// <summary>
		/// An empty name is never looked up, so this material draws nothing.
		/// </summary>
		public Material()
			: this("", Color.White)
		{
		}
		/// <summary>
		/// A fixed small material name, tinted entirely by the given color.
		/// </summary>
		public Material(Color color)
			: this("White4x4", color)
		{
		}
		public Material(string name)
			: this(name, Color.White)
		{
		}
		public Material(string name, Color blendColor)
		{
			material = null;

			Name = name;
			keepAspectRatio = KeepAspectRatioType.None;
			BlendColor = blendColor;
			Rotation = 0;
			Margin = new Margin();
		}

		#endregion

		public void Draw(Rectangle drawArea, Rectangle clipArea)
		{
			// The lookup is retried on each Draw while it has not succeeded.
			if (material == null && Name != "")
			{
				material = UI.GetMaterial(Name);
			}
			if (material != null && PixelSize != Size.Zero)
			{
				material.BlendColor = BlendColor;
				Rectangle drawRectangle = drawArea;
				// Height keeps the area's height and derives the width from the material's ratio:
				// a 200x100 material in an area 0.1 high is drawn 0.2 wide, centred on the area.
				if (KeepAspectRatio == KeepAspectRatioType.Height)
				{
					float divider = PixelSize.Width / PixelSize.Height;
					drawRectangle = new Rectangle(0f, 0f, drawArea.Height * divider, drawArea.Height);
					drawRectangle.Center = drawArea.Center;
				}
				else if (KeepAspectRatio == KeepAspectRatioType.Width)
				{
					float divider = PixelSize.Height / PixelSize.Width;
					drawRectangle = new Rectangle(0f, 0f, drawArea.Width, drawArea.Width * divider);
					drawRectangle.Center = drawArea.Center;
				}
				else if (KeepAspectRatio == KeepAspectRatioType.Origin)
				{
					// Origin ignores the area's size and uses the material's own size in design
					// units, centred on the area.
					drawRectangle = new Rectangle(0f, 0f, PixelSize.Width / BaseElement.DesignWidth,
						PixelSize.Height / BaseElement.DesignWidth);
					drawRectangle.Center = drawArea.Center;
				}
				else if (KeepAspectRatio == KeepAspectRatioType.Auto)
				{
					// Auto fits the whole material inside the area. On a taller-than-wide area it
					// fits the width first, otherwise the height, and if the other side then
					// overflows, both sides are shrunk by the overflow factor.
					float heightPerWidthArea = drawArea.Height / drawArea.Width;

					if (heightPerWidthArea > 1)
					{
						//width scaled drawing area
						float heightPerWidthMaterial = Size.Height / Size.Width;
						drawRectangle = new Rectangle(0, 0, drawArea.Width, drawArea.Width * heightPerWidthMaterial);
						if (drawRectangle.Height > drawArea.Height)
						{
							// For example, a 0.4 high result in a 0.2 high area gives a scale of
							// 2, halving both sides.
							float scale = drawRectangle.Height / drawArea.Height;
							drawRectangle = new Rectangle(0, 0, drawRectangle.Width / scale, drawRectangle.Height / scale);
						}
					}
					else
					{
						//height scaled drawing area
						float widthPerHeightMaterial = Size.Width / Size.Height;
						drawRectangle = new Rectangle(0, 0, drawArea.Height * widthPerHeightMaterial, drawArea.Height);
						if (drawRectangle.Width > drawArea.Width)
						{
							float scale = drawRectangle.Width / drawArea.Width;
							drawRectangle = new Rectangle(0, 0, drawRectangle.Width / scale, drawRectangle.Height / scale);
						}
					}
					drawRectangle.Center = drawArea.Center;
				}
				// The margin shifts the top-left corner, then width and height lose both margins
				// of their axis: a 0.2 wide rectangle with left and right margins of 0.01 ends
				// 0.18 wide.
				drawRectangle.Left += Margin.Left;
				drawRectangle.Top += Margin.Top;
				drawRectangle.Size = new Size(drawRectangle.Size.Width - Margin.Right - Margin.Left,
					drawRectangle.Height - Margin.Bottom - Margin.Top);
				material.Draw(drawRectangle, clipArea, Rotation);
			}
		}

		public void StartAnimation()
		{
			// Defaults to looping, forward, with no start delay.
			StartAnimation(true, false, 0);
		}
		public void StartAnimation(bool looped)
		{
			StartAnimation(looped, false, 0);
		}
		public void StartAnimation(bool looped, bool backward)
		{
			StartAnimation(looped, backward, 0);
		}
		/// <summary>
		/// Has no effect until a Draw has fetched the material.
		/// </summary>
		public void StartAnimation(bool looped, bool backward, float startDelay)
		{
			if (material != null)
			{
				material.StartAnimation(looped, backward, startDelay);
			}
		}
		public void StopAnimation()
		{
			if (material != null)
			{
				material.StopAnimation();
			}
		}
		public void SetIdentifier(int identifier)
		{

		}

		public int GetIdentifier(bool tellIfIdentifierNeeded)
		{
			return -1;
		}


		/// <summary>
		/// The attributes are written in every mode, as LoadFromXml reads them in every mode.
		/// </summary>
		public XmlNode SaveToXml(XmlNode parentNode, XmlInfo info)
		{
			XmlNode possibleNode = info.SaveToXml<Material>(parentNode, Keyword, this);

			{
				possibleNode.AddAttribute(NameProperty, Name);
				possibleNode.AddAttribute(BlendColorProperty, BlendColor.ToString());
				possibleNode.AddAttribute(MarginProperty, Margin.ToString(CultureInfo.InvariantCulture.NumberFormat));
				// KeepAspectRatio is stored as the enum's number, so the order of
				// KeepAspectRatioType's members is part of the saved format.
				possibleNode.AddAttribute(KeepAspectRatioPropterty, ((int)KeepAspectRatio).ToString(CultureInfo.InvariantCulture.NumberFormat));
				possibleNode.AddAttribute(RotationProperty, Rotation.ToString(CultureInfo.InvariantCulture.NumberFormat));
			}

			return possibleNode;
		}

		/// <summary>
		/// Expects all five attributes as SaveToXml writes them: int.Parse and float.Parse throw a
		/// FormatException on an empty or malformed text, and the culture-invariant format must
		/// match the saved one.
		/// </summary>
		public void LoadFromXml(XmlNode node, XmlInfo info)
		{
			Name = node.GetAttribute(NameProperty, false);
			BlendColor = Color.FromString(node.GetAttribute(BlendColorProperty, false));
			Margin = Margin.Parse(node.GetAttribute(MarginProperty, false), CultureInfo.InvariantCulture.NumberFormat);
			KeepAspectRatio = (KeepAspectRatioType)int.Parse(node.GetAttribute(KeepAspectRatioPropterty, false), CultureInfo.InvariantCulture.NumberFormat);
			Rotation = float.Parse(node.GetAttribute(RotationProperty, false), CultureInfo.InvariantCulture.NumberFormat);
		}
	}
}
