/*
 * Wraps a scroll panel and a slider in a stack panel and turns drags and mouse-wheel input into a
 * decaying scroll velocity. Input commands only record drag state; each UpdateControl call turns
 * that state into velocity, applies friction and clamping, moves the inner panel's ScrollValue,
 * and eases toward any target set by ScrollTo. HandleDirtyFlag recomputes the overscroll indicator
 * rectangle and the cached scroll limit that UpdateControl and ScrollTo read, so content changes
 * set dirtyFlag. An optional overscroll indicator past the last child raises MaxValueReached when
 * dragged far enough. Card animations grow or shrink ChildMargin over frames, then restore the
 * resting margin and the overscroll setting.
 */
using BralaVan;
using Delta.InputSystem;
using Delta.UserInterface.Base;
using Delta.UserInterface.Commands;
using Delta.UserInterface.LayoutProperties;
using Delta.UserInterface.Materials;
using Delta.UserInterface.Xml;
using Delta.Utilities.Attributes;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using Delta.Utilities.Xml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


namespace Delta.UserInterface.Controls
{
    [DisplayName("ScrollablePanel")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ScrollablePanel : StackPanel
    {
        /// <summary>
        /// Shared by the DisplayName attribute and the XML attribute name, so the editor label and
        /// the saved attribute match.
        /// </summary>
        private const string ShowScrollbarProperty = "ShowScrollbar";

        /// <summary>
        /// Friction to reduce user swiping
        /// </summary>
        private const float Friction = 2f;

        /// <summary>
        /// Userinput is multilied with this factor
        /// </summary>
        private const float VelocityFactor = 4f;

        /// <summary>
        /// Scales the per-frame ChildMargin step in both card animations; the step is also capped
        /// at 0.1 per frame.
        /// </summary>
        protected const float CardAcceleration = 7f;



        /// <summary>
        /// Invoke this event if slider is settled at max value.
        /// </summary>
        public event MaxScrollValueReached MaxValueReached;
        /// <summary>
        /// Invoke this event after card animation has finished.
        /// </summary>
        public event CardAnimationHasFinished OnCardAnimationFinished;

        /// <summary>
        /// Resting margin between children; card animations and Dispose return ChildMargin to this
        /// value.
        /// </summary>
        protected float minChildMargin;
        /// <summary>
        /// While true, UpdateControl skips all scrolling and UpdateScrollValue returns at once;
        /// card animations still run.
        /// </summary>
        public bool LockScrolling = false;
        Material OverScrollMaterial;
        Rectangle OverScrollDrawArea;

        /// <summary>
        /// Panel, that provides scrolling
        /// </summary>
        ScrollPanel panel;
        Rectangle visibleDrawArea;
        /// <summary>
        /// Do we swipe ATM?
        /// </summary>
        bool isSwiping;
        /// <summary>
        /// Scrolling velocity
        /// </summary>
        float velocity;
        /// <summary>
        /// Velocity toward the start of the content; UpdateControl subtracts it from velocity, and
        /// it is used to push the view back from the overscroll indicator.
        /// </summary>
        float negativeVelocity;
        Point dragStartPosition;
        Point currentSwipePosition;
        /// <summary>
        /// ScrollValue at drag start; UpdateScrollValue adds the drag distance to it to get the
        /// finger's target position.
        /// </summary>
        float dragStartScrollValue;
        bool useOverScrolling;

        /// <summary>
        /// Position that UpdateControl eases toward at 3.5 units per second; when within 0.1 it is
        /// reset to the current value so it does not fight velocity scrolling.
        /// </summary>
        float scrollTargetPosition = 0f;

        /// <summary>
        /// Overscroll setting restored when a card animation stops or finishes, because
        /// StartCardAnimation turns overscrolling off.
        /// </summary>
        protected bool cacheUseCardOverscrolling = false;
        protected CardAnimationState cardAnimationState = CardAnimationState.None;
        /// <summary>
        /// Ensures the FadeIn animation raises its finished callback only once.
        /// </summary>
        bool cardAnimationFinishedCalled = false;


        [Description("Enables fade in/out of scrolling elements")]
        [DisplayName("FadeIn/Out")]
        [Category("Scrollbar")]
        [Browsable(true)]
        public bool FadeInOut { get; set; }

        [Description("Orientation of the scrollbar")]
        [Category("Scrollbar")]
        [Browsable(true)]
        [DisplayName("ScrollbarOrientation")]
        public OrientationType ScrollbarOrientation
        {
            // Reads and writes through Scrollbar, so Scrollbar must exist before use.
            get
            {
                return Scrollbar.Orientation;
            }
            set
            {
                Scrollbar.Orientation = value;
                panel.scrollingOrientation = value;
                // The inner panel centres children across the scroll direction: Center for
                // vertical, Middle for horizontal.
                panel.ChildAlignment = value == OrientationType.Vertical ?
                    StackPanelChildAlignment.Center :
                    StackPanelChildAlignment.Middle;

                // Places the scrollbar along the left edge for vertical scrolling or along the top
                // for horizontal, and aligns the outer stack to match.
                switch (Scrollbar.Orientation)
                {
                    case OrientationType.Vertical:
                        ChildAlignment = StackPanelChildAlignment.Left;
                        Scrollbar.HorizontalAlignment = HorizontalAlignmentType.Left;
                        Scrollbar.VerticalAlignment = VerticalAlignmentType.Strech;
                        break;
                    case OrientationType.Horizontal:
                        ChildAlignment = StackPanelChildAlignment.Top;
                        Scrollbar.HorizontalAlignment = HorizontalAlignmentType.Strech;
                        Scrollbar.VerticalAlignment = VerticalAlignmentType.Top;
                        break;
                }
                // Forces a relayout so HandleDirtyFlag rebuilds the overscroll area and the scroll
                // limit.
                dirtyFlag = true;
            }
        }
        [Browsable(false)]
        public float ChildMargin
        {
            get
            {
                return panel.ChildMargin;
            }
            set
            {
                panel.ChildMargin = value;
            }
        }
        public float MinChildMargin
        {
            get
            {
                return minChildMargin;
            }
            set
            {
                minChildMargin = value;
            }
        }


        public Slider Scrollbar { get; set; }

        [DisplayName(ShowScrollbarProperty)]
        [Category("Scrollbar")]
        [Browsable(true)]
        [Description("Is the scrollbar visible?")]
        public bool ShowScrollbar
        {
            get
            {
                return Scrollbar.Visible;
            }
            set
            {
                Scrollbar.Visible = value;
            }
        }

        /// <summary>
        /// Current scrolling position
        /// </summary>
        public float ScrollPosition
        {
            get
            {
                return panel.ScrollValue;
            }
            set
            {
                panel.ScrollValue = value;
                scrollTargetPosition = value;
            }
        }

        /// <summary>
        /// Without overscrolling this is MaxElementPosition; with it, ChildMargin and
        /// MaxElementPosition are added again, e.g. 2 and 0.05 give 4.05.
        /// </summary>
        public float MaxScrollValue
        {
            get
            {
                float result = panel.MaxElementPosition;
                if (UseOverscrolling)
                {
                    result += ChildMargin + panel.MaxElementPosition;
                }
                return result;
            }
        }

        [Browsable(false)]
        public bool UseOverscrolling
        {
            get { return useOverScrolling; }
            // Also stores the value in cacheUseCardOverscrolling so the choice survives card
            // animations; ClampedScrollValue is only set once the inner panel exists.
            set
            {
                useOverScrolling = value;
                cacheUseCardOverscrolling = value;

                if (panel == null)
                    return;
                if (value)
                    panel.ClampedScrollValue = 0f;
                else
                    panel.ClampedScrollValue = 1f;
            }
        }

        public bool AutoSelectNewElement
        {
            get
            {
                return panel.AutoSelectNewElement;
            }

            set
            {
                panel.AutoSelectNewElement = value;
            }
        }

        /// <summary>
        /// Builds the child controls in code; passing true leaves them to be found by
        /// AssignReferences after XML loading.
        /// </summary>
        public ScrollablePanel() : this(false) { }
        public ScrollablePanel(bool constructFromContent)
            : base(constructFromContent)
        {
            Size = new Size(0.3f, 0.15f);
            isSwiping = false;
            ChildAlignment = StackPanelChildAlignment.Left;
            ChildDistribution = StackPanelChildDistribution.Compact;


            // Content-based construction skips this block, so panel and Scrollbar stay null until
            // AssignReferences runs.
            if (!constructFromContent)
            {
                panel = new ScrollPanel()
                {
                    HorizontalAlignment = HorizontalAlignmentType.Strech,
                    VerticalAlignment = VerticalAlignmentType.Strech,
                    Identifier = "ScrollPanel",
                    Dynamic = true
                };

                Add(panel);

                Scrollbar = new Slider()
                {
                    HorizontalAlignment = HorizontalAlignmentType.Left,
                    VerticalAlignment = VerticalAlignmentType.Strech,
                    Orientation = OrientationType.Horizontal,
                    Dynamic = true
                };
                Scrollbar.SetValue(0f);

                Add(Scrollbar);

                // Re-applies the orientation through the property so both panels' alignments and
                // the scrollbar placement are set consistently.
                ScrollbarOrientation = Scrollbar.Orientation;

                visibleDrawArea = panel.DrawArea;
            }




            OverScrollMaterial = new Material("TileNext");
            OverScrollMaterial.KeepAspectRatio = KeepAspectRatioType.Height;

            dirtyFlag = true;
            HandleInput = true;

            velocity = 0;
            // Goes through the property so the cache and the panel's ClampedScrollValue are set
            // too.
            UseOverscrolling = false;

            LockScrolling = false;
        }

        public override void Dispose()
        {
            base.Dispose();
            // Restores the resting margin in case Dispose is called during a card animation.
            ChildMargin = minChildMargin;
        }

        public void AddContentAtPosition(BaseElement element, int position)
        {
            panel.AddAtPosition(element, position);
        }

        /// <summary>
        /// Sets dirtyFlag so the scroll limit cached in HandleDirtyFlag includes the new element.
        /// </summary>
        public void AddContent(BaseElement element)
        {
            panel.Add(element);
            dirtyFlag = true;
        }

        /// <summary>
        /// Stops a drag and all momentum but keeps the current position and target.
        /// </summary>
        public void ResetScrolling()
        {
            isSwiping = false;
            velocity = 0;
            negativeVelocity = 0;
        }

        /// <summary>
        /// Under specific circumstances, panel won't be recalculated,
        /// so you can force panel update.
        /// </summary>
        public void ForcePanelUpdate()
        {
            panel.ForcePanelUpdate = true;
            dirtyFlag = true;
        }

        public void RemoveContent(BaseElement element)
        {
            panel.Remove(element);
            panel.dirtyFlag = true;
            dirtyFlag = true;
        }

        /// <summary>
        /// Clears momentum and sets the position and target to 0 before removing children, so the
        /// next update does not scroll past the emptied content.
        /// </summary>
        public void RemoveAllContent()
        {
            Scrollbar.SetValue(0f);
            velocity = 0f;
            negativeVelocity = 0f;
            ScrollPosition = 0f;
            panel.RemoveAll();
        }

        public T GetContent<T>(string name) where T : BaseElement
        {
            return panel.GetChild<T>(name);
        }

        /// <summary>
        /// Collects every element of type T; the delegate returns true for each element.
        /// </summary>
        public List<T> GetContent<T>() where T : BaseElement
        {
            List<T> contentList = new List<T>();
            panel.ForEachElement((element) =>
            {
                if (element is T)
                {
                    contentList.Add((T)element);
                }

                return true;
            });

            return contentList;
        }


        /// <summary>
        /// Logic for Content scrolling - swipe, arrows...
        /// </summary>
        protected override void UpdateControl()
        {
            base.UpdateControl();

            // A swipe drives velocity from the finger position; otherwise the wheel adds 0.3 per
            // unit of delta, positive delta into negativeVelocity and negative delta into
            // velocity.
            if (panel != null && !LockScrolling)
            {
                if (isSwiping)
                {
                    UpdateScrollValue(currentSwipePosition);
                }
                else
                {
                    if (Input.Mouse.ScrollWheelDelta > 0)
                        negativeVelocity += Input.Mouse.ScrollWheelDelta * 0.3f;
                    else if (Input.Mouse.ScrollWheelDelta < 0)
                        velocity += Input.Mouse.ScrollWheelDelta * -0.3f;
                }

                // Exponential decay: at Time.Delta 0.016 each velocity loses 3.2 percent per
                // frame, then is clamped to plus or minus Friction.
                velocity -= velocity * Friction * Time.Delta;
                velocity = MathHelper.Clamp(velocity, -Friction, Friction);

                negativeVelocity -= negativeVelocity * Friction * Time.Delta;
                negativeVelocity = MathHelper.Clamp(negativeVelocity, -Friction, Friction);

                // Cached by HandleDirtyFlag as MaxElementPosition plus ChildMargin plus the last
                // child's width.
                float maxChildValue = maxScrollChildValue;

                // With overscrolling, the limit is widened past the last child by the margin and
                // indicator width, and the indicator is placed relative to the scroll position.
                if (UseOverscrolling)
                {
                    float min = 0f;
                    float max = 1f;
                    if (maxChildValue > 0f)
                    {
                        min = Math.Max(panel.ScrollValue - maxChildValue, 0f);
                        max = panel.MaxElementPosition + ChildMargin;
                    }
                    else
                    {
                        maxChildValue = 0f;
                        min = panel.ScrollValue;
                        max = ChildMargin;
                    }

                    maxChildValue += ChildMargin + OverScrollMaterial.Size.Width;

                    // Screen-space left edge of the indicator; it moves left as ScrollValue grows
                    // and comes into view once below 1.
                    OverScrollDrawArea.Left = 1f + max - panel.ScrollValue - ChildMargin + OverScrollMaterial.Size.Width * 0.5f;



                    // Once the indicator is on screen, a push-back of at least 0.2, growing with
                    // how far it entered, pulls the view back toward the content.
                    if (OverScrollDrawArea.Left < 1f)
                    {
                        negativeVelocity = Math.Max(0.2f, 1f - OverScrollDrawArea.Left);
                    }
                    else
                    {
                        maxChildValue += min;
                    }
                }

                float oldScrollValue = panel.ScrollValue;

                // Applies the net velocity and clamps the result to between 0 and the limit
                // computed above.
                panel.ScrollValue = Math.Max(0, Math.Min(panel.ScrollValue + (velocity - negativeVelocity) * Time.Delta, maxChildValue));


                // Moves toward scrollTargetPosition at a fixed 3.5 units per second, e.g. 0.056
                // per frame at Time.Delta 0.016, until within 0.1.
                if (scrollTargetPosition - panel.ScrollValue > 0.1f)
                {
                    panel.ScrollValue += 3.5f * Time.Delta;
                }
                else if (panel.ScrollValue - scrollTargetPosition > 0.1f)
                {
                    panel.ScrollValue -= 3.5f * Time.Delta;
                }
                else
                {
                    scrollTargetPosition = panel.ScrollValue;
                }

                // When the limit is reached on this frame, momentum is cleared and a small
                // push-back of 0.06 starts so the view settles back.
                if (oldScrollValue != maxChildValue && panel.ScrollValue == maxChildValue)
                {
                    panel.ForcePanelUpdate = true;
                    negativeVelocity = 0.06f;
                    velocity = 0f;
                }
            }


            // FadeIn shrinks ChildMargin toward minChildMargin by a step proportional to the gap:
            // a gap of 0.5 is capped to 0.4, giving 0.016 × 7 × 0.4 = 0.0448.
            if (cardAnimationState == CardAnimationState.FadeIn)
            {
                float difference = ChildMargin - minChildMargin;
                if (difference > 0.0005f)
                {
                    difference = MathHelper.Min(Math.Abs(difference), 0.4f);

                    float value = Time.Delta * CardAcceleration * difference;
                    ChildMargin -= Math.Min(value, 0.1f);
                    dirtyFlag = true;

                }
                // Uses the gap measured before this frame's step, so the finish callback fires on
                // the frame after the gap drops under 0.0005.
                if (difference < 0.0005f && !cardAnimationFinishedCalled)
                {
                    cardAnimationFinishedCalled = true;
                    CardAnimationFinished();
                }
            }
            else if (cardAnimationState == CardAnimationState.MoveOut)
            {
                // MoveOut grows ChildMargin toward ScrollPosition plus 1.2, overshooting the
                // finish threshold of ScrollPosition plus 1 so it is always reached.
                if (ChildMargin < ScrollPosition + 1f)
                {
                    float difference = ScrollPosition + 1.2f - ChildMargin;
                    difference = MathHelper.Min(Math.Abs(difference), 0.4f);

                    float value = Time.Delta * CardAcceleration * difference;
                    ChildMargin += Math.Min(value, 0.1f);
                    dirtyFlag = true;
                }

                if (ChildMargin >= ScrollPosition + 1f)
                {
                    // CardAnimationFinished sets the state to None, so this callback fires only
                    // once.
                    CardAnimationFinished();
                }
            }
            else
            {
                // With no animation the margin is pinned to the resting value every frame.
                ChildMargin = minChildMargin;
            }
        }

        public float ScreenToScrollValue(Point position)
        {
            return panel.ScreenToScrollValue(position);
        }

        public void ScrollTo(float target)
        {
            // Only caps the target at the cached scroll limit; UpdateControl does the movement.
            // Negative targets are clamped to 0 by UpdateControl.
            scrollTargetPosition = Math.Min(target, maxScrollChildValue);
        }

        /// <summary>
        /// Update scroll value with a finger swipe
        /// </summary>
        /// <param name="position"></param>
        public void UpdateScrollValue(Point position)
        {
            if (LockScrolling)
                return;


            // Drag distance converted to scroll units; dragging toward the start of the content
            // increases the target.
            float dragDiff = panel.ScreenToScrollValue(dragStartPosition) -
                     panel.ScreenToScrollValue(position);

            float targetPosition = dragStartScrollValue + dragDiff;

             

            // Velocity is eight times the gap to the finger, e.g. a gap of 0.1 gives 0.8;
            // UpdateControl then clamps it to plus or minus 2.
            float diff = (targetPosition - panel.ScrollValue) * Friction;

            velocity = diff * VelocityFactor;
        }

        /// <summary>
        /// Set the selected element of the panel
        /// </summary>
        /// <param name="control"></param>
        public void SetSelectedElement(BaseControl control)
        {
            if (panel != null)
                panel.SetSelectedElement(control);
        }

        /// <summary>
        /// Assign child controls from XML
        /// </summary>
        public override void AssignReferences()
        {
            base.AssignReferences();

            // Finds the inner panel built from XML; when missing, UpdateControl skips scrolling.
            // Scrollbar is not set here.
            panel = GetChild<ScrollPanel>("ScrollPanel", true);
            if (panel != null)
                panel.HandleInput = true;
            
            // A loaded margin of 1, the FadeIn start value, is not taken as the resting margin.
            if (ChildMargin != 1)
                minChildMargin = ChildMargin;

            UseOverscrolling = false;
            // Overscrolling starts off, but the cache is set so it turns on after the first card
            // animation stops or finishes.
            cacheUseCardOverscrolling = true;
        }

        /// <summary>
        /// Only records drag state; scrolling itself happens in UpdateControl. Returns false for
        /// every command.
        /// </summary>
        protected override bool OnHandleInputCommand(BaseControl childControl, InputCommand command, BaseControl handledChild = null)
        {
            if (command.State == InputState.DragStart)
            {
                isSwiping = true;
                dragStartPosition = command.Position;
                currentSwipePosition = command.Position;

                // Momentum is cleared so the finger takes over at once.
                dragStartScrollValue = panel.ScrollValue;
                negativeVelocity = 0;
                velocity = 0;
            }
            else if (command.State == InputState.Drag)
            {
                currentSwipePosition = command.Position;
            }
            else if (command.State == InputState.DragReleased)
            {
                isSwiping = false;
                if (UseOverscrolling)
                {
                    // Dragged far past the indicator: jumps to the last element and raises
                    // MaxValueReached. Partly past it: pushes back toward the content at 0.1.
                    if (OverScrollDrawArea.Left + ChildMargin < 1f)
                    {
                        ScrollPosition = panel.MaxElementPosition;
                        if (MaxValueReached != null)
                        {
                            MaxValueReached(this);
                        }
                    }
                    else if (OverScrollDrawArea.Left - ChildMargin < 1f)
                    {
                        negativeVelocity = 0.1f;
                    }
                }
            }

            return false;
        }

        protected internal override void HandleDirtyFlag()
        {
            base.HandleDirtyFlag();

            if (panel != null)
            {
                // Indicator is 75 percent of the panel height, centred vertically by the 12.5
                // percent top offset, and starts just off screen at Left 1.
                OverScrollDrawArea = new Rectangle()
                {
                    Height = panel.DrawArea.Height * 0.75f,
                    Width = 0.1f,
                    Left = 1f,
                    Top = panel.DrawArea.Top + panel.DrawArea.Height * 0.125f
                };
            }

            var list = panel.GetChildren(0);
            float lastChildWidth = 0f;
            if (list != null && list.Count > 0)
                lastChildWidth = list.Last().Size.Width;

            // Limit lets the last child scroll fully past, e.g. MaxElementPosition 2, margin 0.05
            // and last width 0.3 give 2.35.
            maxScrollChildValue = panel.MaxElementPosition + ChildMargin + lastChildWidth;
        }

        protected override void DrawControl()
        {
            base.DrawControl();
            // Drawn after the base so the indicator appears on top, clipped to ClipArea.
            if (UseOverscrolling && OverScrollMaterial != null)
            {
                OverScrollMaterial.Draw(OverScrollDrawArea, ClipArea);
            }
        }

        public bool ForEachContentElement(ElementDelegate elementDelegate)
        {
            // Returns false when the inner panel does not exist.
            if (panel != null)
                return panel.ForEachElement(elementDelegate, false, false);
            else
                return false;
        }
        #region Card Animation 3D

        public delegate void CardAnimationHasFinished(CardAnimationState oldState);
        /// <summary>
        /// Non-None states first restore the resting margin, so the new minChildMargin is
        /// unchanged; None keeps the current margin as the new resting value.
        /// </summary>
        public void StartCardAnimation(CardAnimationState state)
        {
            if (state != CardAnimationState.None)
            {
                ChildMargin = minChildMargin;
            }

            // Sets the field directly, so the cache and ClampedScrollValue keep their values for
            // the restore on finish.
            useOverScrolling = false;
            minChildMargin = ChildMargin;

            cardAnimationState = state;
            cardAnimationFinishedCalled = false;

            if (state == CardAnimationState.FadeIn)
            {
                // FadeIn starts at a margin of 1 and shrinks; other states start at the scroll
                // position and grow.
                ChildMargin = 1f;
            }
            else
            {
                ChildMargin = ScrollPosition;
            }
        }

        /// <summary>
        /// Ends the animation without raising OnCardAnimationFinished, and forces a panel update
        /// when overscrolling comes back on.
        /// </summary>
        public void StopCardAnimation()
        {
            cardAnimationState = CardAnimationState.None;
            UseOverscrolling = cacheUseCardOverscrolling;
            
            ChildMargin = minChildMargin;

            if (cacheUseCardOverscrolling)
                ForcePanelUpdate();
        }

        public CardAnimationState GetAnimationState()
        {
            return cardAnimationState;
        }

        /// <summary>
        /// Resets the state before raising the event so handlers see None and may start a new
        /// animation.
        /// </summary>
        protected virtual void CardAnimationFinished()
        {
            CardAnimationState oldState = cardAnimationState;
            cardAnimationState = CardAnimationState.None;
            UseOverscrolling = cacheUseCardOverscrolling;

            if (OnCardAnimationFinished != null)
            {
                OnCardAnimationFinished(oldState);
            }
        }

        #endregion





        public delegate void MaxScrollValueReached(ScrollablePanel sender);

        public override XmlNode SaveToXml(XmlNode parentNode, XmlInfo info)
        {
            XmlNode node = base.SaveToXml(parentNode, info);

            node.AddAttribute(ShowScrollbarProperty, ShowScrollbar.ToString());

            return node;
        }

        public override void LoadFromXml(XmlNode node, XmlInfo info)
        {
            base.LoadFromXml(node, info);

            // bool.Parse accepts only true or false text, case-insensitively, and throws on
            // anything else.
            ShowScrollbar = bool.Parse(node.GetAttribute(ShowScrollbarProperty, false));
        }

        /// <summary>
        /// Scroll limit cached by HandleDirtyFlag and read by UpdateControl and ScrollTo.
        /// </summary>
        private float maxScrollChildValue;
    }
}
