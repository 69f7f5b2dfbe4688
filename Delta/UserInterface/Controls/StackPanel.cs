/*
 * Arranges a panel's children one after another along a horizontal or vertical axis. Add and
 * Remove keep a private list in insertion order and subscribe to each accepted child's
 * DirtyFlagChanged event, so any child change marks the panel for a new layout. HandleDirtyFlag
 * measures the visible children, shares the leftover space among stretched ones, picks a start
 * offset from ChildAlignment, then places each child by setting its DynamicOffset and, when
 * stretched, its DynamicMaxSize, summing the used length into ChildLength. Alignment, margin and
 * orientation are written and read as invariant-culture numbers, and only in BasicUi mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Delta.Rendering;
using Delta.UserInterface.Base;
using Delta.UserInterface.LayoutProperties;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Xml;

namespace Delta.UserInterface.Controls
{
    /// <summary>
    /// This panels childs will be aligned horizontally or vertically.
    /// </summary>
    public class StackPanel : Panel
    {
        #region Constants

        // XML stuff
        private const string ChildAlignmentProperty = "ChildAlignment";
        /// <summary>
        /// These strings are the XML attribute names; changing one means files saved with the old
        /// name no longer load that value.
        /// </summary>
        private const string ChildDistributionProperty = "ChildDistribution";
        private const string ChildMarginProperty = "ChildMargin";

        private const string OrientationProperty = "Orientation";

        #endregion

        #region Fields

        /// <summary>
        /// Orientation mode for the panel's children.
        /// </summary>
        protected OrientationType orientation;

        /// <summary>
        /// Alignment for the children.
        /// </summary>
        protected StackPanelChildAlignment childAlignment;

        /// <summary>
        /// Margin between the arranged elements.
        /// </summary>
        protected float childMargin;

        /// <summary>
        /// List of child elements.
        /// </summary>
        private List<BaseElement> childList;

        #endregion

        #region Properties

        /// <summary>
        /// The orientatin for the panel's children.
        /// </summary>
        [Category("Design")]
        [Browsable(true)]
        [Description("Panel orientation.")]
        [DisplayName("Orientation")]
        public virtual OrientationType Orientation
        {
            get
            {
                return orientation;
            }
            set
            {
                // Equal values return early, so assigning the current orientation never queues a
                // relayout.
                if (orientation != value)
                {
                    orientation = value;
                    NotifyDirty(true);
                }
            }
        }

        /// <summary>
        /// The alignment for the children.
        /// </summary>
        [Category("Design")]
        [Description("Alingment for the added children.")]
        [Browsable(true)]
        [DisplayName("Child Alignment")]
        public virtual StackPanelChildAlignment ChildAlignment
        {
            get
            {
                return childAlignment;
            }
            set
            {
                // As with Orientation, only a real change marks the panel dirty.
                if (childAlignment != value)
                {
                    childAlignment = value;
                    NotifyDirty(true);
                }
            }
        }

        /// <summary>
        /// The margin between the arranged elements.
        /// </summary>
        [Browsable(false)]
        public virtual float ChildMargin
        {
            get
            {
                return childMargin;
            }
            set
            {
                // Stored as a fraction of the design width; the pixel form is PixelChildMargin.
                if (childMargin != value)
                {
                    childMargin = value;
                    NotifyDirty(true);
                }
            }
        }

        /// <summary>
        /// The relative space between an arranged element and the next one.
        /// </summary>
        [Browsable(true)]
        [Description("The margin between the arranged elements.")]
        [DisplayName("Child Margin")]
        [Category("Stack Panel")]
        public float PixelChildMargin
        {
            get
            {
                // Converts the stored fraction to pixels, e.g. with a DesignWidth of 1000 a
                // ChildMargin of 0.01 reads as 10.
                return ChildMargin * BaseElement.DesignWidth;
            }
            set
            {
                // Goes through ChildMargin so the change check and dirty notification still apply.
                ChildMargin = value / BaseElement.DesignWidth;
            }
        }

        /// <summary>
        /// Margin scaled between children.
        /// </summary>
        [Browsable(false)]
        public float ChildMarginScaled { get { return ChildMargin * ScaleOrientationFactor; } }

        /// <summary>
        /// Length of the child region.
        /// </summary>
        [Browsable(false)]
        public float ChildLength { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Empty constructor for engine.
        /// </summary>
        public StackPanel()
            : this(false)
        {
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="constructFromContent">Do we use this instance for loading the UI component from an UI file or not</param>
        public StackPanel(bool constructFromContent)
            : base(constructFromContent)
        {
            // Defaults give a left-aligned horizontal row with no gap between children.
            orientation = OrientationType.Horizontal;
            childAlignment = StackPanelChildAlignment.Left;

            PixelSize = new Size(500f, 500f);
            Margin = new Margin(0f, 0f, 0f, 0f);

            // Default child properties
            ChildMargin = 0f;

            // To keep up order
            childList = new List<BaseElement>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Add child to stack panel.
        /// </summary>
        /// <param name="element">Child to add</param>
        /// <param name="checkIdentifier">Check does parent already contain child with same identifier</param>
        /// <param name="checkDuplicates">Check does the element contain already exists</param>
        public override void Add(BaseElement element, bool checkIdentifier, bool checkDuplicates)
        {
            // Base Add may reject the element (identifier or duplicate checks), so the count
            // before and after tells whether it was really added.
            int oldCount = ChildrenCount;
            base.Add(element, checkIdentifier, checkDuplicates);
            if (oldCount < ChildrenCount)
            {
                // Subscribing and listing only on a real add keeps each child in childList once
                // and subscribed once.
                element.DirtyFlagChanged += OnChildDirtyFlagChanged;
                childList.Add(element);
                // The list order is the layout order, so the next layout pass must run to place
                // the new child.
                dirtyFlag = true;
            }
        }

        /// <summary>
        /// Remove child from stack panel.
        /// </summary>
        /// <param name="element">Element to remove.</param>
        /// <returns>
        /// True if element removed;
        /// false if the element was not found from the list
        /// </returns>
        public override bool Remove(BaseElement element)
        {
            bool removed = base.Remove(element);
            // Unsubscribing only when base removal succeeded mirrors Add, so a failed remove
            // leaves the child's subscription intact.
            if (removed)
            {
                // Remove child
                element.DirtyFlagChanged -= OnChildDirtyFlagChanged;
                childList.Remove(element);
                dirtyFlag = true;
            }
            return removed;
        }

        /// <summary>
        /// Handle child dirty flag changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnChildDirtyFlagChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Any child change can alter the sizes the layout depends on, so the whole stack is
            // marked for relayout.
            NotifyDirty(true);
        }

        #endregion

        #region Interface implementations

        #region Control

        /// <summary>
        /// Recomputes child positions: measures, distributes stretch space, picks a start offset,
        /// then advances through childList placing each visible child.
        /// </summary>
        protected internal override void HandleDirtyFlag()
        {
            // Base handling runs before drawArea is read for the layout below.
            base.HandleDirtyFlag();

            // Stays zero when there are no children or none are visible, because of the early
            // exits below.
            ChildLength = 0f;

            if (childList.Count > 0)
            {
                #region Calculate the area available for each child

                // Fixed-size totals and stretched counts are gathered separately per axis, since a
                // child may stretch on one axis only.
                int visibleChilds = 0;
                int horizontallyStretchedCount = 0;
                int verticallyStretchedCount = 0;
                float totalFixedHorizontalMargin = 0f;
                float totalFixedVerticalMargin = 0f;
                float totalFixedWidthChildArea = 0f;
                float totalFixedHeightChildArea = 0f;

                // Invalidate children
                foreach (BaseElement child in childList)
                {
                    // Previous layout results are cleared before the child is measured; fixed-size
                    // children keep Size.Zero as their max size.
                    child.DynamicOffset = Point.Zero;
                    child.DynamicMaxSize = Size.Zero;

                    // Pending child changes are handled first so the DrawArea read below reflects
                    // them.
                    if (child.dirtyFlag)
                    {
                        child.HandleDirtyFlag();
                    }

                    if (child.Visible)
                    {
                        // Non-stretched children consume their own width plus side margins;
                        // stretched ones are only counted and share the remainder later.
                        if (child.HorizontalAlignment != HorizontalAlignmentType.Stretch)
                        {
                            totalFixedWidthChildArea += child.DrawArea.Width;
                            totalFixedHorizontalMargin += child.MarginScaled.Left + child.MarginScaled.Right;
                        }
                        else
                        {
                            horizontallyStretchedCount++;
                        }

                        if (child.VerticalAlignment != VerticalAlignmentType.Stretch)
                        {
                            totalFixedHeightChildArea += child.DrawArea.Height;
                            totalFixedVerticalMargin += child.MarginScaled.Top + child.MarginScaled.Bottom;
                        }
                        else
                        {
                            verticallyStretchedCount++;
                        }

                        visibleChilds++;
                    }
                }
                // With every child hidden there is nothing to place, and ChildLength remains zero.
                if (visibleChilds == 0)
                {
                    return;
                }

                // Stretching variables
                float totalPanelChildrenMargin = Math.Min(ChildMarginScaled * (visibleChilds - 1), drawArea.Width);
                // On the stacking axis the leftover is width minus fixed widths, fixed margins and
                // gaps, clamped at zero; e.g. width 1.0, two fixed children of 0.2, three visible
                // children and a scaled gap of 0.05 give gaps 0.1 and a leftover of 0.5. On the
                // cross axis it is simply width minus the gap total.
                float remainingHorizontalAreaForStretchingChild = (orientation == OrientationType.Horizontal) ? Math.Max(drawArea.Width - totalFixedWidthChildArea - totalFixedHorizontalMargin - totalPanelChildrenMargin, 0f) : drawArea.Width - totalPanelChildrenMargin;
                float remainingVerticalAreaForStretchingChild = (orientation == OrientationType.Vertical) ? Math.Max(drawArea.Height - totalFixedHeightChildArea - totalFixedVerticalMargin - totalPanelChildrenMargin, 0f) : drawArea.Height - totalPanelChildrenMargin;
                // Math.Max(1, ...) avoids a division by zero when nothing stretches; on the cross
                // axis each stretched child gets the whole remainder rather than a share.
                float oneHorizontallyStretchedChildArea = (orientation == OrientationType.Horizontal) ? remainingHorizontalAreaForStretchingChild / Math.Max(1, horizontallyStretchedCount) : remainingHorizontalAreaForStretchingChild;
                float oneVerticallyStretchedChildArea = (orientation == OrientationType.Vertical) ? remainingVerticalAreaForStretchingChild / Math.Max(1, verticallyStretchedCount) : remainingVerticalAreaForStretchingChild;

                #endregion

                #region Calculate initial area based on the alignment for pos x / pos y

                // Only the stacking-axis offset set here matters; the cross-axis offset is
                // replaced by each child's own position in the loop.
                float xOffset = 0f;
                float yOffset = 0f;
                // Handle children based on the arrangement
                if (orientation == OrientationType.Horizontal)
                {
                    switch (ChildAlignment)
                    {
                        // E.g. right edge 1.0, fixed widths 0.4, no margins, gap total 0.1 and no
                        // stretched child gives a start of 0.5. With a stretched child the
                        // remainder is also subtracted, so the row fills from the left.
                        case StackPanelChildAlignment.Right:
                            // The children are pushed against the right edge by subtracting their
                            // total length from it, including their own margins.
                            xOffset = drawArea.Right - totalFixedWidthChildArea - totalFixedHorizontalMargin - totalPanelChildrenMargin - ((horizontallyStretchedCount > 0) ? remainingHorizontalAreaForStretchingChild : 0f);
                            break;

                        case StackPanelChildAlignment.Center:
                            // Half of the combined length is subtracted from the centre, e.g.
                            // centre 0.5, fixed widths 0.4 and gaps 0.1 give 0.5 - 0.2 - 0.05 =
                            // 0.25.
                            xOffset = drawArea.Center.X - totalFixedWidthChildArea * 0.5f - totalPanelChildrenMargin * 0.5f - ((horizontallyStretchedCount > 0) ? remainingHorizontalAreaForStretchingChild : 0f) * 0.5f;
                            break;

                        case StackPanelChildAlignment.Left:
                        // Left and any alignment value not handled above, such as Top or Bottom in
                        // a horizontal stack, start at the left edge.
                        default:
                            xOffset = drawArea.Left;
                            break;
                    }
                }
                else if (orientation == OrientationType.Vertical)
                {
                    switch (ChildAlignment)
                    {
                        case StackPanelChildAlignment.Bottom:
                            // Mirrors the Right case on the vertical axis, subtracting fixed
                            // heights, gaps and any stretch remainder from the bottom edge.
                            yOffset = drawArea.Bottom - totalFixedHeightChildArea - totalPanelChildrenMargin - ((verticallyStretchedCount > 0) ? remainingVerticalAreaForStretchingChild : 0f);
                            break;

                        case StackPanelChildAlignment.Center:
                            yOffset = drawArea.Center.Y - totalFixedHeightChildArea * 0.5f - totalPanelChildrenMargin * 0.5f - ((verticallyStretchedCount > 0) ? remainingVerticalAreaForStretchingChild : 0f) * 0.5f;
                            break;

                        case StackPanelChildAlignment.Top:
                        // Top and values such as Left or Right in a vertical stack start at the
                        // top edge.
                        default:
                            yOffset = drawArea.Top;
                            break;
                    }
                }

                #endregion

                #region Start arrangement

                // Children are visited in childList order, which is the order they were added.
                foreach (BaseElement child in childList)
                {
                    // Hidden children take no space and receive no offset, keeping the zero values
                    // set above.
                    if (child.Visible)
                    {
                        // Compute child area
                        float childWidth = child.HorizontalAlignment == HorizontalAlignmentType.Stretch ? Math.Max(oneHorizontallyStretchedChildArea, 0f) : child.DrawArea.Width;
                        // Stretched children take the share computed earlier, clamped to zero;
                        // others keep their measured size.
                        float childHeight = child.VerticalAlignment == VerticalAlignmentType.Stretch ? Math.Max(oneVerticallyStretchedChildArea, 0f) : child.DrawArea.Height;

                        // Move with left & top margin
                        xOffset += child.MarginScaled.Left;
                        // The cross-axis offset advanced here is overwritten just below, so only
                        // the stacking axis keeps the leading margin.
                        yOffset += child.MarginScaled.Top;

                        if (orientation == OrientationType.Horizontal)
                        {
                            // In a horizontal stack the child keeps its own vertical position, so
                            // its DynamicOffset Y works out to zero.
                            yOffset = child.DrawArea.Y;
                        }
                        else if (orientation == OrientationType.Vertical)
                        {
                            xOffset = child.DrawArea.X;
                        }

                        // Only stretched children get a max size; it carries both axes, with the
                        // cross-axis value being the full remainder.
                        if (child.HorizontalAlignment == HorizontalAlignmentType.Stretch || child.VerticalAlignment == VerticalAlignmentType.Stretch)
                        {
                            child.DynamicMaxSize = new Size(childWidth, childHeight);
                        }

                        // Move to new position
                        child.DynamicOffset = new Point(xOffset - child.DrawArea.X, yOffset - child.DrawArea.Y);

                        // Move with down & right margin
                        xOffset += childWidth + child.MarginScaled.Right + ChildMarginScaled;
                        // Both offsets advance, but the cross-axis one is reset for the next
                        // child, so only the stacking axis accumulates.
                        yOffset += childHeight + child.MarginScaled.Bottom + ChildMarginScaled;

                        // Each child adds its size, trailing margin and one gap, so the total
                        // includes a gap after the last child; e.g. two 0.2-wide children with a
                        // 0.05 gap give 0.5.
                        if (orientation == OrientationType.Horizontal)
                        {
                            ChildLength += childWidth + child.MarginScaled.Right + ChildMarginScaled;
                        }
                        else if (orientation == OrientationType.Vertical)
                        {
                            ChildLength += childHeight + child.MarginScaled.Bottom + ChildMarginScaled;
                        }
                    }
                }

                #endregion
            }
        }
        #endregion

        #region IXmlSerializable

        /// <summary>
        /// Writes custom xml attributes for the stack panel.
        /// </summary>
        /// <param name="parentNode">Parent node where the child nodes are added.</param>
        /// <param name="info">Load and save behaviour settings.</param>
        /// <returns>Control node under the parent node.</returns>
        public override XmlNode SaveToXml(XmlNode parentNode, XmlInfo info)
        {
            XmlNode node = base.SaveToXml(parentNode, info);

            // Stack settings are only written in BasicUi mode; other modes save just what the base
            // writes.
            if (info.Mode == LoadSaveMode.BasicUi)
            {
                // Enums are stored as their integer values, and the invariant culture keeps a '.'
                // decimal separator in the margin whatever the locale.
                node.AddAttribute(ChildAlignmentProperty, ((int)ChildAlignment).ToString(CultureInfo.InvariantCulture.NumberFormat));
                node.AddAttribute(ChildMarginProperty, ChildMargin.ToString(CultureInfo.InvariantCulture.NumberFormat));
                node.AddAttribute(OrientationProperty, ((int)Orientation).ToString(CultureInfo.InvariantCulture.NumberFormat));
            }

            return node;
        }

        /// <summary>
        /// Reads the custom xml attributes for the stack panel.
        /// </summary>
        /// <param name="node">Current node where data is read.</param>
        /// <param name="info">Load and save behaviour settings.</param>
        public override void LoadFromXml(XmlNode node, XmlInfo info)
        {
            base.LoadFromXml(node, info);

            if (info.Mode == LoadSaveMode.BasicUi)
            {
                // Assigning through the properties means a loaded value that differs from the
                // current one marks the panel dirty.
                ChildAlignment = (StackPanelChildAlignment)int.Parse(node.GetAttribute(ChildAlignmentProperty), CultureInfo.InvariantCulture.NumberFormat);
                // ChildMargin is read only when info.CheckVersion(6) succeeds, otherwise the
                // current margin is kept.
                if (info.CheckVersion(6))
                {
                    ChildMargin = float.Parse(node.GetAttribute(ChildMarginProperty), CultureInfo.InvariantCulture);
                }
                // Orientation is read only when info.CheckVersion(8) succeeds; otherwise the
                // existing orientation, horizontal by default, remains.
                if (info.CheckVersion(8))
                {
                    Orientation = (OrientationType)int.Parse(node.GetAttribute(OrientationProperty), CultureInfo.InvariantCulture.NumberFormat);
                }
            }
        }

        #endregion


        #endregion
    }
}
