using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using BralaVan;
using BralaVan.Dynamic;
using Delta.UserInterface.Hooks;
using Delta.UserInterface.LayoutProperties;
using Delta.UserInterface.Materials;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using Delta.Utilities.Helpers.Preloading;
using Delta.Utilities.Xml;

namespace Delta.UserInterface.Base
{
	/// <summary>
	/// Delegate with the BaseElement as parameter.
	/// </summary>
	/// <param name="element">Element to act with.</param>
	/// <returns>True for further process, false for stop.</returns>
	public delegate bool ElementDelegate(BaseElement element);

	/// <summary>
	/// Explicit values, so the numbers stay fixed if members are reordered.
	/// </summary>
	public enum DrawState
	{
		Default = 0,
		Hovered = 1,
		Pressed = 2,
	}

	/// <summary>
	/// Base of every user interface element: a tree of children that lays itself out in the
	/// area of its parent (the screen for the root), updates and draws itself and its children
	/// each frame, and saves to and loads from UI XML. Sizes and margins are in design units, a
	/// fraction of DesignWidth, which are quadratic space once Scale and ScaleOrientationFactor
	/// are applied. A change of the layout marks the element dirty; its next update lays it out
	/// again (HandleDirtyFlag), and DirtyFlagChanged tells the containers that watch it.
	/// </summary>
	public abstract class BaseElement : INotifyPropertyChanged, IDisposable
	{
		#region Constants
		private const string TypeProperty = "Type";
		private const string IdentifierProperty = "Identifier";
		private const string SizeProperty = "Size";
		private const string MarginProperty = "Margin";
		private const string HorizontalAlignmentProperty = "HorizontalAlignment";
		private const string VerticalAlignmentProperty = "VerticalAlignment";
		private const string ScaleProperty = "Scale";
		private const string ScaleOrientationProperty = "ScaleOrientation";
		private const string VisibleProperty = "Visible";
		private const string EnableProperty = "Enable";
		private const string HandleInputProperty = "HandleInput";
		private const string IgnoreInputProperty = "IgnoreInput";
		private const string DynamicProperty = "Dynamic";
		private const string DefaultMaterialProperty = "DefaultMaterial";
		private const string HoveredMaterialProperty = "HoveredMaterial";
		private const string PressedMaterialProperty = "PressedMaterial";
		private const string ActiveMaterialProperty = "ActiveMaterial";
		private const string ChildrenKeyword = "Children";
		private const string DirtyFlagName = "DirtyFlag";
		#endregion

		#region Static Properties
		/// <summary>
		/// Width in pixels the user interface is designed for: a design unit is one DesignWidth,
		/// so a PixelSize of 200 is a Size of 0.2.
		/// </summary>
		public static int DesignWidth { get; set; }

		/// <summary>
		/// True while the elements are shown in the UI editor.
		/// </summary>
		public static bool IsInEditor { get; set; }

		/// <summary>
		/// The global hooks every control and scene reports its events to.
		/// </summary>
		public static HookManager HookManager { get; private set; }

		/// <summary>
		/// Extra distance (quadratic space) around each element in which a press or release still
		/// hits it; 0 tests the exact area.
		/// </summary>
		public static float UserInputControlOffset { get; set; }
		#endregion

		#region Variables
		private readonly List<BaseElement> children = new List<BaseElement>();
		private string identifier;
		private Size size;
		private Margin margin;
		private HorizontalAlignmentType horizontalAlignment;
		private VerticalAlignmentType verticalAlignment;
		private float scale;
		private ScaleOrientationType scaleOrientation;
		private Size dynamicMaxSize;
		private bool visible;
		private bool enable;
		private bool active;
		/// <summary>
		/// Set once AssignReferences ran for the element; loading from XML clears it again.
		/// </summary>
		private bool referencesAssigned;

		/// <summary>
		/// The area in quadratic space as last computed (by DrawArea or HandleDirtyFlag).
		/// </summary>
		protected Rectangle drawArea;

		/// <summary>
		/// True when the layout changed and HandleDirtyFlag has to run in the next update.
		/// </summary>
		protected internal bool dirtyFlag;
		#endregion

		#region Events
		/// <summary>
		/// Raised when the element was marked dirty with notification (NotifyDirty(true)), so
		/// containers lay out again.
		/// </summary>
		public event PropertyChangedEventHandler DirtyFlagChanged;

		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region Properties
		/// <summary>
		/// Name of the element among its siblings, for GetChild and the XML.
		/// </summary>
		public string Identifier
		{
			get { return identifier; }
			set
			{
				if (identifier != value)
				{
					identifier = value;
					NotifyDirty(true);
				}
			}
		}

		public BaseElement Parent { get; private set; }

		/// <summary>
		/// The topmost element of the tree, the element itself when it has no parent.
		/// </summary>
		public BaseElement Root
		{
			get
			{
				BaseElement element = this;
				while (element.Parent != null)
					element = element.Parent;
				return element;
			}
		}

		public bool IsRoot
		{
			get { return Parent == null; }
		}

		public int ChildrenCount
		{
			get { return children.Count; }
		}

		/// <summary>
		/// Size in design units; a stretched side takes the parent's length instead.
		/// </summary>
		public Size Size
		{
			get { return size; }
			set
			{
				if (size != value)
				{
					size = value;
					NotifyDirty(true);
				}
			}
		}

		public Size PixelSize
		{
			get { return Size * DesignWidth; }
			set { Size = value / DesignWidth; }
		}

		/// <summary>
		/// Distance to the parent's borders in design units (a centred element is centred in the
		/// parent's area less the margin).
		/// </summary>
		public Margin Margin
		{
			get { return margin; }
			set
			{
				if (margin.Left != value.Left || margin.Top != value.Top || margin.Right != value.Right ||
					margin.Bottom != value.Bottom)
				{
					margin = value;
					NotifyDirty(true);
				}
			}
		}

		/// <summary>
		/// The margin in quadratic space.
		/// </summary>
		public Margin MarginScaled
		{
			get { return Margin * (Scale * ScaleOrientationFactor); }
		}

		public HorizontalAlignmentType HorizontalAlignment
		{
			get { return horizontalAlignment; }
			set
			{
				if (horizontalAlignment != value)
				{
					horizontalAlignment = value;
					NotifyDirty(true);
				}
			}
		}

		public VerticalAlignmentType VerticalAlignment
		{
			get { return verticalAlignment; }
			set
			{
				if (verticalAlignment != value)
				{
					verticalAlignment = value;
					NotifyDirty(true);
				}
			}
		}

		/// <summary>
		/// Factor on Size and Margin, 1 until set.
		/// </summary>
		public float Scale
		{
			get { return scale; }
			set
			{
				if (scale != value)
				{
					scale = value;
					NotifyDirty(true);
				}
			}
		}

		/// <summary>
		/// Which side of the screen design units follow: None keeps them as quadratic space,
		/// Horizontal scales them by the visible width and Vertical by the visible height.
		/// </summary>
		public ScaleOrientationType ScaleOrientation
		{
			get { return scaleOrientation; }
			set
			{
				if (scaleOrientation != value)
				{
					scaleOrientation = value;
					NotifyDirty(true);
				}
			}
		}

		public float ScaleOrientationFactor
		{
			get
			{
				if (ScaleOrientation == ScaleOrientationType.Horizontal)
					return Screen.Area.Width;
				if (ScaleOrientation == ScaleOrientationType.Vertical)
					return Screen.Area.Height;
				return 1.0f;
			}
		}

		/// <summary>
		/// Offset a container's layout puts on the element's own position (quadratic space).
		/// </summary>
		public Point DynamicOffset { get; set; }

		/// <summary>
		/// Longest width and height a container's layout allows (quadratic space), Size.Zero for
		/// no limit. A new limit lays the element's own children out again.
		/// </summary>
		public Size DynamicMaxSize
		{
			get { return dynamicMaxSize; }
			set
			{
				if (dynamicMaxSize != value)
				{
					dynamicMaxSize = value;
					dirtyFlag = true;
				}
			}
		}

		/// <summary>
		/// The element's area in quadratic space, from the parent's area (the screen for the
		/// root), the alignments, size, margin, scale and the layout's dynamic offset and limit.
		/// </summary>
		public Rectangle DrawArea
		{
			get
			{
				drawArea = CalculateDrawArea();
				return drawArea;
			}
		}

		/// <summary>
		/// What of the element may show: the part of its parent's area that the parent may show
		/// (the screen for the root).
		/// </summary>
		public Rectangle ClipArea
		{
			get
			{
				if (Parent == null)
					return Screen.Area;
				Rectangle parentClip = Parent.ClipArea;
				Rectangle parentArea = Parent.DrawArea;
				float left = Math.Max(parentClip.Left, parentArea.Left);
				float top = Math.Max(parentClip.Top, parentArea.Top);
				return new Rectangle(left, top,
					Math.Max(0, Math.Min(parentClip.Right, parentArea.Right) - left),
					Math.Max(0, Math.Min(parentClip.Bottom, parentArea.Bottom) - top));
			}
		}

		/// <summary>
		/// An invisible element and its children are neither drawn nor hit by input.
		/// </summary>
		public virtual bool Visible
		{
			get { return visible; }
			set
			{
				if (visible != value)
				{
					visible = value;
					NotifyDirty(true);
				}
			}
		}

		public virtual bool Enable
		{
			get { return enable; }
			set { enable = value; }
		}

		/// <summary>
		/// The selected element, drawn with its ActiveMaterial under its own material.
		/// </summary>
		public virtual bool Active
		{
			get { return active; }
			set { active = value; }
		}

		/// <summary>
		/// False passes input commands on to the parent.
		/// </summary>
		public bool HandleInput { get; set; }

		/// <summary>
		/// True makes the element itself invisible to hit tests; its children are still hit.
		/// </summary>
		public bool IgnoreInput { get; set; }

		/// <summary>
		/// True for an element its parent's code creates (rather than one placed by the designer).
		/// </summary>
		public bool Dynamic { get; set; }

		public DrawState DrawState { get; set; }

		/// <summary>
		/// Materials drawn for the DrawState (Hovered and Pressed fall back to DefaultMaterial), and
		/// the one under them while Active; null draws nothing.
		/// </summary>
		public Material DefaultMaterial { get; set; }

		public Material HoveredMaterial { get; set; }

		public Material PressedMaterial { get; set; }

		public Material ActiveMaterial { get; set; }
		#endregion

		#region Constructor
		static BaseElement()
		{
			DesignWidth = 1000;
			HookManager = new HookManager();
		}

		/// <summary>
		/// constructFromContent is true when the element is made to be loaded from UI XML, which
		/// brings its children; otherwise subclasses create the children they need.
		/// </summary>
		protected BaseElement(bool constructFromContent)
		{
			identifier = "";
			margin = new Margin();
			scale = 1.0f;
			visible = true;
			enable = true;
			HandleInput = true;
			dirtyFlag = true;
		}
		#endregion

		#region Methods
		#region Children
		public void Add(BaseElement element)
		{
			Add(element, true, true);
		}

		/// <summary>
		/// Adds the element as the last (topmost) child. checkDuplicates leaves out an element that
		/// is a child already, checkIdentifier one whose identifier a child has already.
		/// </summary>
		public virtual void Add(BaseElement element, bool checkIdentifier, bool checkDuplicates)
		{
			if (element == null || element == this || (checkDuplicates && children.Contains(element)))
				return;
			if (checkIdentifier && !string.IsNullOrEmpty(element.Identifier) &&
				GetChild<BaseElement>(element.Identifier) != null)
			{
				Log.Warning("Not adding " + element.GetType().Name + ", " + Identifier + " has a child '" +
					element.Identifier + "' already");
				return;
			}
			children.Add(element);
			element.Parent = this;
			dirtyFlag = true;
		}

		public virtual bool Remove(BaseElement element)
		{
			if (!children.Remove(element))
				return false;
			element.Parent = null;
			dirtyFlag = true;
			return true;
		}

		public virtual void RemoveAll()
		{
			foreach (BaseElement child in children.ToArray())
				Remove(child);
		}

		/// <summary>
		/// The child with this identifier, null when no child of type T has it.
		/// </summary>
		public T GetChild<T>(string childIdentifier) where T : BaseElement
		{
			foreach (BaseElement child in children)
				if (child.Identifier == childIdentifier && child is T)
					return (T)child;
			return null;
		}

		/// <summary>
		/// Calls elementDelegate for each child.
		/// </summary>
		public bool ForEachElement(ElementDelegate elementDelegate)
		{
			return ForEachElement(elementDelegate, false);
		}

		/// <summary>
		/// Calls elementDelegate for each child, and with recursive for all their descendants
		/// too (each element before its children). The walk stops where the delegate returns
		/// false, and then the result is false.
		/// </summary>
		public bool ForEachElement(ElementDelegate elementDelegate, bool recursive)
		{
			foreach (BaseElement child in children.ToArray())
				if (!elementDelegate(child) || (recursive && !child.ForEachElement(elementDelegate, true)))
					return false;
			return true;
		}

		/// <summary>
		/// The topmost visible element at position, with UserInputControlOffset around each.
		/// </summary>
		public BaseElement GetIntersectedElement(Point position)
		{
			return GetIntersectedElement(position, UserInputControlOffset);
		}

		/// <summary>
		/// The topmost visible element at position (the last child drawn, the deepest first), where
		/// it shows within its ClipArea; elements that IgnoreInput are left out but their children
		/// are not. Null when nothing is hit.
		/// </summary>
		public BaseElement GetIntersectedElement(Point position, float offset)
		{
			if (!Visible)
				return null;
			for (int index = children.Count - 1; index >= 0; index--)
			{
				BaseElement hit = children[index].GetIntersectedElement(position, offset);
				if (hit != null)
					return hit;
			}
			return !IgnoreInput && DrawArea.Intersects(position, offset) &&
				ClipArea.Intersects(position, offset) ? this : null;
		}
		#endregion

		#region Layout
		/// <summary>
		/// Marks the element to be laid out in its next update; notifyListeners also raises
		/// DirtyFlagChanged for the containers.
		/// </summary>
		public void NotifyDirty(bool notifyListeners)
		{
			dirtyFlag = true;
			if (notifyListeners && DirtyFlagChanged != null)
				DirtyFlagChanged(this, new PropertyChangedEventArgs(DirtyFlagName));
		}

		public void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Lays the element out: it takes its new area; containers place their children after
		/// calling this.
		/// </summary>
		protected internal virtual void HandleDirtyFlag()
		{
			dirtyFlag = false;
			drawArea = CalculateDrawArea();
		}

		private Rectangle CalculateDrawArea()
		{
			Rectangle parentArea = Parent != null ? Parent.DrawArea : Screen.Area;
			float factor = Scale * ScaleOrientationFactor;
			Margin scaledMargin = MarginScaled;
			float width = HorizontalAlignment == HorizontalAlignmentType.Stretch
				? Math.Max(0, parentArea.Width - scaledMargin.Left - scaledMargin.Right) : Size.Width * factor;
			float height = VerticalAlignment == VerticalAlignmentType.Stretch
				? Math.Max(0, parentArea.Height - scaledMargin.Top - scaledMargin.Bottom) : Size.Height * factor;
			if (DynamicMaxSize.Width > 0 && width > DynamicMaxSize.Width)
				width = DynamicMaxSize.Width;
			if (DynamicMaxSize.Height > 0 && height > DynamicMaxSize.Height)
				height = DynamicMaxSize.Height;

			float left = parentArea.Left + scaledMargin.Left;
			if (HorizontalAlignment == HorizontalAlignmentType.Right)
				left = parentArea.Right - scaledMargin.Right - width;
			else if (HorizontalAlignment == HorizontalAlignmentType.Center)
				left += (parentArea.Width - scaledMargin.Left - scaledMargin.Right - width) / 2;
			float top = parentArea.Top + scaledMargin.Top;
			if (VerticalAlignment == VerticalAlignmentType.Bottom)
				top = parentArea.Bottom - scaledMargin.Bottom - height;
			else if (VerticalAlignment == VerticalAlignmentType.Center)
				top += (parentArea.Height - scaledMargin.Top - scaledMargin.Bottom - height) / 2;
			return new Rectangle(left + DynamicOffset.X, top + DynamicOffset.Y, width, height);
		}
		#endregion

		#region Update and Draw
		/// <summary>
		/// Assigns the references on the first update (and after loading), runs the element's own
		/// update, then updates the children.
		/// </summary>
		public virtual void Update()
		{
			if (!referencesAssigned)
				AssignReferences();
			UpdateControl();
			foreach (BaseElement child in children.ToArray())
				child.Update();
		}

		/// <summary>
		/// The element's own update: it lays itself out when it is dirty.
		/// </summary>
		protected virtual void UpdateControl()
		{
			if (dirtyFlag)
				HandleDirtyFlag();
		}

		/// <summary>
		/// Draws the element and then its children over it, when visible.
		/// </summary>
		public virtual void Draw()
		{
			if (!Visible)
				return;
			DrawControl();
			foreach (BaseElement child in children.ToArray())
				child.Draw();
		}

		/// <summary>
		/// Draws the ActiveMaterial while active, then the material of the DrawState.
		/// </summary>
		protected virtual void DrawControl()
		{
			Rectangle area = DrawArea;
			Rectangle clipArea = ClipArea;
			if (Active && ActiveMaterial != null)
				ActiveMaterial.Draw(area, clipArea);
			Material material = DefaultMaterial;
			if (DrawState == DrawState.Hovered && HoveredMaterial != null)
				material = HoveredMaterial;
			else if (DrawState == DrawState.Pressed && PressedMaterial != null)
				material = PressedMaterial;
			if (material != null)
				material.Draw(area, clipArea);
		}
		#endregion

		#region References, Preloading and Dispose
		/// <summary>
		/// Finds the children subclasses keep references to (by identifier) once the tree is
		/// complete, first for all children.
		/// </summary>
		public virtual void AssignReferences()
		{
			referencesAssigned = true;
			foreach (BaseElement child in children.ToArray())
				child.AssignReferences();
		}

		/// <summary>
		/// Adds the names of the materials of the element and its children.
		/// </summary>
		public virtual void GetPreloadData(BasePreloadData data)
		{
			foreach (Material material in new[] { DefaultMaterial, HoveredMaterial, PressedMaterial, ActiveMaterial })
				if (material != null)
					data.AddUIMaterial(material.Name);
			foreach (BaseElement child in children)
				child.GetPreloadData(data);
		}

		/// <summary>
		/// Disposes the children and takes the element out of its parent.
		/// </summary>
		public virtual void Dispose()
		{
			foreach (BaseElement child in children.ToArray())
				child.Dispose();
			if (Parent != null)
				Parent.Remove(this);
		}
		#endregion

		#region Xml
		/// <summary>
		/// Adds the element's node (named after its type) to parentNode with its layout, state,
		/// materials and children; subclasses add their own attributes to the returned node.
		/// </summary>
		public virtual XmlNode SaveToXml(XmlNode parentNode, XmlInfo info)
		{
			XmlNode node = parentNode.AddChild(GetType().Name);
			node.AddAttribute(TypeProperty, GetType().FullName);
			node.AddAttribute(IdentifierProperty, Identifier);
			node.AddAttribute(SizeProperty, Size.ToString());
			node.AddAttribute(MarginProperty, Margin.ToString(CultureInfo.InvariantCulture));
			node.AddAttribute(HorizontalAlignmentProperty, HorizontalAlignment.ToString());
			node.AddAttribute(VerticalAlignmentProperty, VerticalAlignment.ToString());
			node.AddAttribute(ScaleProperty, Scale.ToString(CultureInfo.InvariantCulture));
			node.AddAttribute(ScaleOrientationProperty, ScaleOrientation.ToString());
			node.AddAttribute(VisibleProperty, Visible.ToString());
			node.AddAttribute(EnableProperty, Enable.ToString());
			node.AddAttribute(HandleInputProperty, HandleInput.ToString());
			node.AddAttribute(IgnoreInputProperty, IgnoreInput.ToString());
			node.AddAttribute(DynamicProperty, Dynamic.ToString());
			SaveMaterial(node, DefaultMaterialProperty, DefaultMaterial, info);
			SaveMaterial(node, HoveredMaterialProperty, HoveredMaterial, info);
			SaveMaterial(node, PressedMaterialProperty, PressedMaterial, info);
			SaveMaterial(node, ActiveMaterialProperty, ActiveMaterial, info);
			XmlNode childrenNode = node.AddChild(ChildrenKeyword);
			foreach (BaseElement child in children)
				child.SaveToXml(childrenNode, info);
			return node;
		}

		/// <summary>
		/// A material goes out as a list of none or one, as the controls save theirs.
		/// </summary>
		private static void SaveMaterial(XmlNode node, string keyword, Material material, XmlInfo info)
		{
			var materials = new List<Material>();
			if (material != null)
				materials.Add(material);
			info.ListToXml(node, keyword, materials);
		}

		private static Material LoadMaterial(XmlNode node, string keyword, XmlInfo info)
		{
			IList<Material> materials = info.ListFromXml<Material>(node, keyword);
			return materials.Count > 0 ? materials[0] : null;
		}

		/// <summary>
		/// Reads what SaveToXml wrote (missing attributes keep their values) and replaces the
		/// children with the saved ones, each made with its constructor for content. The
		/// references are assigned again in the next update.
		/// </summary>
		public virtual void LoadFromXml(XmlNode node, XmlInfo info)
		{
			Identifier = node.GetAttributeAs(IdentifierProperty, Identifier);
			string sizeText = node.GetAttribute(SizeProperty, false);
			if (sizeText != "")
				Size = Size.FromString(sizeText);
			string marginText = node.GetAttribute(MarginProperty, false);
			if (marginText != "")
				Margin = Margin.Parse(marginText, CultureInfo.InvariantCulture);
			HorizontalAlignment = node.GetAttributeAs(HorizontalAlignmentProperty, HorizontalAlignment);
			VerticalAlignment = node.GetAttributeAs(VerticalAlignmentProperty, VerticalAlignment);
			Scale = node.GetAttributeAs(ScaleProperty, Scale);
			ScaleOrientation = node.GetAttributeAs(ScaleOrientationProperty, ScaleOrientation);
			Visible = node.GetAttributeAs(VisibleProperty, Visible);
			Enable = node.GetAttributeAs(EnableProperty, Enable);
			HandleInput = node.GetAttributeAs(HandleInputProperty, HandleInput);
			IgnoreInput = node.GetAttributeAs(IgnoreInputProperty, IgnoreInput);
			Dynamic = node.GetAttributeAs(DynamicProperty, Dynamic);
			DefaultMaterial = LoadMaterial(node, DefaultMaterialProperty, info);
			HoveredMaterial = LoadMaterial(node, HoveredMaterialProperty, info);
			PressedMaterial = LoadMaterial(node, PressedMaterialProperty, info);
			ActiveMaterial = LoadMaterial(node, ActiveMaterialProperty, info);

			foreach (BaseElement child in children.ToArray())
				Remove(child);
			XmlNode childrenNode = node.GetChild(ChildrenKeyword, false);
			if (childrenNode != null)
				foreach (XmlNode childNode in childrenNode.Children)
				{
					Type childType = FindType(childNode.GetAttribute(TypeProperty));
					if (childType == null)
					{
						Log.Warning("Unknown user interface element " + childNode.GetAttribute(TypeProperty, false));
						continue;
					}
					var child = (BaseElement)Factory.CreateInstance(childType, true);
					child.LoadFromXml(childNode, info);
					Add(child);
				}
			referencesAssigned = false;
		}

		private static Type FindType(string fullName)
		{
			if (!string.IsNullOrEmpty(fullName))
				foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type type = assembly.GetType(fullName);
					if (type != null && typeof(BaseElement).IsAssignableFrom(type))
						return type;
				}
			return null;
		}
		#endregion
		#endregion
	}
}
