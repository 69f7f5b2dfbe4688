#region Using Directives

using System;
using System.ComponentModel;
using BralaVan;
using Delta.InputSystem;
using Delta.InputSystem.Data;
using Delta.InputSystem.Devices;
using Delta.UserInterface.Base;
using Delta.UserInterface.LayoutProperties;
using Delta.Utilities.Helpers;
using Delta.Utilities.Datatypes;

#endregion

namespace Delta.UserInterface.Controls
{
	/// <summary>
	/// Stack panel that can be scrolled.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[DisplayName("ScrollPanel")]
	public class ScrollPanel : StackPanel
	{
		#region Constants

		/// <summary>
		/// Scrollable content panel name
		/// </summary>
		private const string ScrollableContentPanelName = "ScrollableContentPanel";

		/// <summary>
		/// Scrollable content slider name
		/// </summary>
		private const string ScrollableContentSliderName = "ScrollableContentSlider";

		/// <summary>
		/// Friction
		/// </summary>
		private const float Friction = 2.0f;

		#endregion



		#region Variables

		/// <summary>
		/// Scroll value
		/// </summary>
		private float scrollValue;

		/// <summary>
		/// Min scroll value
		/// </summary>
		private float minScrollValue;

		/// <summary>
		/// Max scroll value
		/// </summary>
		private float maxScrollValue;

		/// <summary>
		/// Min velocity
		/// </summary>
		private float minVelocity;

		/// <summary>
		/// Max velocity
		/// </summary>
		private float maxVelocity;
		
		/// <summary>
		/// Content panel
		/// </summary>
		private StackPanel contentPanel;

		/// <summary>
		/// Slider
		/// </summary>
		private Slider slider;


		/// <summary>
		/// Ignore Child DirtyFlag
		/// </summary>
		private bool ignoreChildDirtyFlag;

		/// <summary>
		/// Is swiping
		/// </summary>
		private bool isSwiping;

		/// <summary>
		/// Drag start position
		/// </summary>
		private Point dragStartPosition;

		/// <summary>
		/// Scroll value where the drag started
		/// </summary>
		private float dragStartScrollValue;

		/// <summary>
		/// Velocity
		/// </summary>
		private float velocity;
		
		#endregion
		
		
		
		#region Properties

		/// <summary>
		/// Scroll value of the content
		/// </summary>
		[Category("Testing")]
		[DisplayName("Scroll Value")]
		[Description("Scroll value of the content.")]
		[Browsable(true)]
		public float ScrollValue
		{
			// Negative values move content up or left; HandleDirtyFlag clamps the applied offset,
			// but the stored value is clamped only in DrawControl.
			get { return scrollValue; }
			set
			{
				if (scrollValue != value)
				{
					scrollValue = value;
					dirtyFlag = true;
				}
			}
		}

		/// <summary>
		/// Content length
		/// </summary>
		[Browsable(false)]
		public float ContentLength
		{
			// Zero when no content panel has been created or assigned, as for a panel built from
			// content before AssignReferences runs.
			get { return contentPanel != null ? contentPanel.ChildLength : 0.0f; }
		}

		/// <summary>
		/// Min scroll value of the content
		/// </summary>
		[Browsable(true)]
		[DisplayName("Min Scroll Value")]
		[Category("Testing")]
		[Description("Min scroll value of the content.")]
		public float MinScrollValue
		{
			// Zero is a sentinel: DrawControl and HandleDirtyFlag then derive the minimum from the
			// content length instead of using this value.
			get { return minScrollValue; }
			set
			{
				if (minScrollValue != value)
				{
					minScrollValue = value;
					dirtyFlag = true;
				}
			}
		}

		/// <summary>
		/// Max scroll value of the content
		/// </summary>
		[DisplayName("Max Scroll Value")]
		[Category("Testing")]
		[Description("Max scroll value of the content.")]
		[Browsable(true)]
		public float MaxScrollValue
		{
			// Scroll values run from a negative minimum up to this maximum, so the default of 0
			// keeps the first child at the top or left edge.
			get { return maxScrollValue; }
			set
			{
				if (maxScrollValue != value)
				{
					maxScrollValue = value;
					dirtyFlag = true;
				}
			}
		}

		/// <summary>
		/// Orientation of the stack panel
		/// </summary>
		public override OrientationType Orientation
		{
			// Reports the content panel's orientation, which is the scroll direction, not the
			// orientation of this outer panel.
			get
			{
				if (contentPanel != null)
				{
					return contentPanel.Orientation;
				}

				return base.Orientation;
			}

			set
			{
				// by "rotating" the value we get the opposite behaviour, so scrolling down scrolls to the side etc..
				OrientationType rotatedValue = (value == OrientationType.Horizontal ? OrientationType.Vertical : OrientationType.Horizontal);

				if (base.Orientation != rotatedValue)
				{
					base.Orientation = rotatedValue;

					if (contentPanel != null)
					{
						// The content panel and slider get the unrotated value; only the outer
						// stack is rotated.
						contentPanel.Orientation = value;
					}

					if (slider != null)
					{
						slider.Orientation = value;

						// The slider stretches along the scroll direction and centres across it.
						if (value == OrientationType.Horizontal)
						{
							slider.HorizontalAlignment = HorizontalAlignmentType.Stretch;
							slider.VerticalAlignment = VerticalAlignmentType.Center;
						}
						else if (value == OrientationType.Vertical)
						{
							slider.HorizontalAlignment = HorizontalAlignmentType.Center;
							slider.VerticalAlignment = VerticalAlignmentType.Stretch;
						}
					}

					// Runs only when the rotated value differs, so setting the same orientation
					// twice does no layout work.
					NotifyDirty(true);
				}
			}
		}

		/// <summary>
		/// Alignment of the children behind the orientation
		/// </summary>
		public override StackPanelChildAlignment ChildAlignment
		{
			get
			{
				if (contentPanel != null)
				{
					return contentPanel.ChildAlignment;
				}

				return base.ChildAlignment;
			}

			set
			{
				// by "rotating" the value we get the opposite behaviour, so stacking vertically stacks to the side etc..
				StackPanelChildAlignment rotatedValue = value;

				// Swaps the horizontal and vertical alignments to match the rotated outer stack;
				// for example Top becomes Left, and Center stays as it is.
				switch (value)
				{
					case StackPanelChildAlignment.Left:
						rotatedValue = StackPanelChildAlignment.Top;
						break;
					case StackPanelChildAlignment.Right:
						rotatedValue = StackPanelChildAlignment.Bottom;
						break;
					case StackPanelChildAlignment.Top:
						rotatedValue = StackPanelChildAlignment.Left;
						break;
					case StackPanelChildAlignment.Bottom:
						rotatedValue = StackPanelChildAlignment.Right;
						break;
					case StackPanelChildAlignment.Center:
						rotatedValue = StackPanelChildAlignment.Center;
						break;
				}

				if (base.ChildAlignment != rotatedValue)
				{
					base.ChildAlignment = rotatedValue;

					if (contentPanel != null)
					{
						contentPanel.ChildAlignment = value;
					}

					NotifyDirty(true);
				}
			}
		}

		/// <summary>
		/// Margin of the children behind the orientation
		/// </summary>
		public override float ChildMargin
		{
			// With no content panel, setting this only marks the panel dirty and the value is
			// lost.
			get { return contentPanel != null ? contentPanel.ChildMargin : 0.0f; }
			
			set
			{
				if (contentPanel != null)
				{
					contentPanel.ChildMargin = value;
				}
				
				NotifyDirty(true);
			}
		}

		/// <summary>
		/// Content count
		/// </summary>
		[Browsable(false)]
		public int ContentCount
		{
			get { return contentPanel != null ? contentPanel.ChildrenCount : 0; }
		}
		
		/// <summary>
		/// Velocity
		/// </summary>
		[Browsable(false)]
		public float Velocity
		{
			get { return velocity; }

			set
			{
				if (value == 0.0f)
				{
					velocity = value;
				}
				else
				{
					// A nonzero velocity keeps its sign and is clamped to [MinVelocity,
					// MaxVelocity] by magnitude. For example, with the defaults 0.0002 and 0.02, a
					// value of 5 becomes 0.02 and -0.00001 becomes -0.0002. Exactly zero passes
					// through unchanged.
					velocity = MathHelper.Clamp(value, value > 0 ? MinVelocity : -MaxVelocity, value > 0 ? MaxVelocity : -MinVelocity);
				}
			}
		}

		/// <summary>
		/// Min velocity
		/// </summary>
		[Browsable(false)]
		public float MinVelocity
		{
			get { return minVelocity; }
			// Negative limits are stored as 0 so the signed clamp range in Velocity stays well
			// ordered.
			set { minVelocity = Math.Max(value, 0.0f); }
		}

		/// <summary>
		/// Max velocity
		/// </summary>
		[Browsable(false)]
		public float MaxVelocity
		{
			get { return maxVelocity; }
			set { maxVelocity = Math.Max(value, 0.0f); }
		}

		#endregion
		
		
		
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public ScrollPanel()
			: this(false)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public ScrollPanel(bool constructFromContent)
			: base(constructFromContent)
		{
			scrollValue = 0.0f;
			minScrollValue = 0.0f;
			maxScrollValue = 0.0f;

			velocity = 0.0f;
			minVelocity = 0.0002f;
			maxVelocity = 0.02f;

			isSwiping = false;

			ignoreChildDirtyFlag = false;
			
			// The outer panel takes the input so drags anywhere over it scroll; the content panel
			// below ignores input.
			HandleInput = true;
			IgnoreInput = false;
			
			// When built from content, the content panel and slider come from the loaded children
			// in AssignReferences instead.
			if (!constructFromContent)
			{
				contentPanel = new StackPanel();
				contentPanel.HandleInput = false;
				contentPanel.IgnoreInput = true;
				contentPanel.Identifier = ScrollableContentPanelName;
				contentPanel.HorizontalAlignment = HorizontalAlignmentType.Stretch;
				contentPanel.VerticalAlignment = VerticalAlignmentType.Stretch;
				contentPanel.Orientation = OrientationType.Vertical;

				slider = new Slider();
				slider.Identifier = ScrollableContentSliderName;
				slider.PixelSize = new Size(20.0f, 20.0f);
				slider.HorizontalAlignment = HorizontalAlignmentType.Center;
				slider.VerticalAlignment = VerticalAlignmentType.Stretch;
				slider.Orientation = OrientationType.Vertical;
				// The slider is created but hidden; nothing here updates its value from the scroll
				// position.
				slider.Visible = false;
			}

			// Runs after the children exist, so the rotated values also reach the content panel
			// and the slider.
			Orientation = OrientationType.Vertical;
			ChildAlignment = StackPanelChildAlignment.Top;
			ChildMargin = 0.0f;
		}

		#endregion



		#region Methods

		/// <summary>
		/// Adds content to this panel
		/// </summary>
		/// <param name="element">Content to add</param>
		/// <param name="checkIdentifier">Check identifier</param>
		/// <param name="checkDuplicates">Check duplicates</param>
		public override void Add(BaseElement element, bool checkIdentifier, bool checkDuplicates)
		{
			int childrenBefore = ChildrenCount;

			base.Add(element, checkIdentifier, checkDuplicates);

			// The child count is compared because base.Add may reject the element, for example a
			// duplicate; only a real addition subscribes and marks the panel dirty.
			if (childrenBefore < ChildrenCount)
			{
				// Only the internal content panel and slider are watched, so changes inside them
				// relayout this panel.
				if (element.Identifier == ScrollableContentPanelName ||
				    element.Identifier == ScrollableContentSliderName)
				{
					element.DirtyFlagChanged += OnChildDirtyFlagChanged;
				}

				dirtyFlag = true;
			}
		}

		/// <summary>
		/// Removes a element from the content panel
		/// </summary>
		/// <param name="element">Element</param>
		/// <returns>Success</returns>
		public override bool Remove(BaseElement element)
		{
			bool success = base.Remove(element);
			
			if (success)
			{
				if (element.Identifier == ScrollableContentPanelName ||
				    element.Identifier == ScrollableContentSliderName)
				{
					element.DirtyFlagChanged -= OnChildDirtyFlagChanged;
				}

				dirtyFlag = true;
			}

			return success;
		}
		
		/// <summary>
		/// Adds content to content panel
		/// </summary>
		/// <param name="content">Content to add</param>
		public virtual void AddContent(BaseElement content)
		{
			if (content != null && contentPanel != null)
			{
				contentPanel.Add(content);
				NotifyDirty(true);
			}
		}

		/// <summary>
		/// Removes content from the content panel
		/// </summary>
		/// <param name="content">Content to remove</param>
		/// <returns>Success</returns>
		public virtual bool RemoveContent(BaseElement content)
		{
			// Short-circuits, so nothing is removed and false is returned when there is no content
			// panel.
			if (contentPanel != null && contentPanel.Remove(content))
			{
				NotifyDirty(true);
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Removes all content
		/// </summary>
		public override void RemoveAll()
		{
			// backup content panel and slider
			Slider backupSlider = slider;
			// Clears the user content, then re-adds the internal content panel and slider, which
			// base.RemoveAll also removed. These fields are assumed non-null here.
			StackPanel backupContentPanel = contentPanel;
			
			// remove all
			backupContentPanel.RemoveAll();
			base.RemoveAll();
			Add(backupContentPanel);
			Add(backupSlider);
		}

		/// <summary>
		/// Draws the control
		/// </summary>
		protected override void DrawControl()
		{
			base.DrawControl();

			if (isSwiping)
			{
				Point position = dragStartPosition;
				// Without a fresh pointer position the drag start is used, which moves the content
				// back to the scroll value at drag start.
				if (Input.ActiveDevice == DeviceType.Mouse)
				{
					position = Input.Mouse.Position;
				}
				else if (Input.ActiveDevice == DeviceType.Touch)
				{
					TouchData touchData = Input.Touch.GetActiveTouch(0);
					if (touchData != null)
					{
						position = touchData.Position;
					}
				}

				// The target follows the finger one to one. For example, a drag start at Y 100,
				// current Y 80 and start value 0 give a target of -20.
				float targetScrollValue = dragStartScrollValue - (Orientation == OrientationType.Horizontal ? dragStartPosition.X - position.X: dragStartPosition.Y - position.Y);
				float delta = targetScrollValue - ScrollValue;
				// Velocity is set directly, bypassing the Velocity clamp, and is half the
				// remaining distance. Subtracting it from the scroll value below moves the content
				// halfway toward the target each frame.
				velocity = -delta * 0.5f;

				// finish drag if point is outside
				if (!DrawArea.Intersects(position))
				{
					// Leaving the draw area ends the swipe, so the remaining velocity carries on
					// as a fling.
					OnReleased(position);
				}
			}
			else
			{
                // handle mouse scrolling
			    if (Input.Mouse.ScrollWheelDelta != 0)
			    {
			        // This goes through the Velocity setter, so a wheel step is clamped to
			        // MaxVelocity and never falls below MinVelocity.
			        Velocity = -Input.Mouse.ScrollWheelDelta*0.5f;
			    }
			}

			// friction				
			velocity -= velocity*Friction*Time.RenderDelta;
			if (Math.Abs(velocity) < float.Epsilon)
			{
				velocity = 0.0f;
			}

			// set scroll value by velocity and constrain it
			float min = MinScrollValue;
			float max = MaxScrollValue;
			// A minimum of 0 means the content's own length sets the minimum. For example,
			// children 500 long in a 300-long panel give a minimum of -200; content that fits
			// gives 0, so no scrolling happens.
			if (min == 0.0f)
			{
				float contentPanelLength = Orientation == OrientationType.Horizontal ? DrawArea.Width : DrawArea.Height;

				// calculate min scroll value according to how big the content panel actually is
				if (contentPanel != null)
				{
					contentPanelLength = (Orientation == OrientationType.Horizontal ? contentPanel.DrawArea.Width : contentPanel.DrawArea.Height);

					min = (contentPanel.ChildLength - contentPanelLength < 0 ? 0 : -(contentPanel.ChildLength-contentPanelLength));
				}
			}
			
			// The property setter marks the panel dirty only if the clamped value actually
			// changes.
			ScrollValue = MathHelper.Clamp(ScrollValue - velocity, min, max);
		}

		/// <summary>
		/// Called when an child dirtyflag is changed
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="args">Args</param>
		private void OnChildDirtyFlagChanged(object sender, PropertyChangedEventArgs args)
		{
			if (!ignoreChildDirtyFlag)
			{
				NotifyDirty(true);
			}
		}

		/// <summary>
		/// Handles the dirtyflag
		/// </summary>
		protected internal override void HandleDirtyFlag()
		{
			base.HandleDirtyFlag();

			// Restoring the identifiers raises the children's dirty events; this guard stops those
			// events from re-dirtying this panel during its own layout.
			ignoreChildDirtyFlag = true;
			if (contentPanel != null && contentPanel.Identifier != ScrollableContentPanelName)
			{
				contentPanel.Identifier = ScrollableContentPanelName;
			}
			if (slider != null && slider.Identifier != ScrollableContentSliderName)
			{
				slider.Identifier = ScrollableContentSliderName;
			}
			ignoreChildDirtyFlag = false;
			
			if (contentPanel != null)
			{
				// Content layout must be final before its DrawArea and ChildLength are read for
				// the scroll bounds.
				if (contentPanel.dirtyFlag)
				{
					contentPanel.HandleDirtyFlag();
				}

                float contentPanelLength = Orientation == OrientationType.Horizontal ? contentPanel.DrawArea.Width : contentPanel.DrawArea.Height;
				
				// constrain scroll position
                float min = MinScrollValue;
                float max = MaxScrollValue;
                if (min == 0.0f)
                {
                    min = (contentPanel.ChildLength - contentPanelLength < 0 ? 0 : -(contentPanel.ChildLength-contentPanelLength));
                }
				float scrollPosition = MathHelper.Clamp(ScrollValue, min, max);
				Point offset = new Point(Orientation == OrientationType.Horizontal ? scrollPosition : 0, Orientation == OrientationType.Vertical ? scrollPosition : 0);
				// The offset is added on top of each child's DynamicOffset, which relies on the
				// base layout having reset it earlier in this pass. Otherwise the scroll offset
				// would accumulate.
				contentPanel.ForEachElement(content =>
				                                 {
				                                 	content.DynamicOffset += offset;
				                                 	return true;
				                                 });
			}
		}

		/// <summary>
		/// Assigns the references
		/// </summary>
		public override void AssignReferences()
		{
			base.AssignReferences();

			// add content panel or use existing one
			StackPanel contentPanelOnRoot = this.GetChild<StackPanel>(ScrollableContentPanelName);
			// For a panel built in code, the fields created in the constructor are attached now.
			// For a loaded one, the children found by identifier replace the fields.
			if (contentPanelOnRoot == null)
			{
                Add(contentPanel);
			}
			else
			{
				contentPanel = contentPanelOnRoot;
			}

			// add slider or use existing one
			Slider sliderOnRoot = this.GetChild<Slider>(ScrollableContentSliderName);
			if (sliderOnRoot == null)
			{
                Add(slider);
			}
			else
			{
				slider = sliderOnRoot;
			}
		}

		/// <summary>
		/// Called when this control was pressed
		/// </summary>
		/// <param name="screenPosition">Screen position</param>
		protected override void OnPressed(Point screenPosition)
		{
			base.OnPressed(screenPosition);

			// A repeated press during a swipe keeps the original anchor, so the drag does not
			// jump.
			if (!isSwiping)
			{
				dragStartPosition = screenPosition;
				dragStartScrollValue = ScrollValue;
			}

			isSwiping = true;
		}

		/// <summary>
		/// Called when this control was released
		/// </summary>
		/// <param name="screenPosition">Screen position</param>
		protected override void OnReleased(Point screenPosition)
		{
			base.OnReleased(screenPosition);

			isSwiping = false;
			// Re-anchors at the release point so the next press starts from the current scroll
			// value.
			dragStartPosition = screenPosition;
			dragStartScrollValue = ScrollValue;
		}
		
		#endregion
	}
}
