using System;
using System.Globalization;
using System.ComponentModel;
using System.Collections.Generic;
using Delta.UserInterface.Base;
using Delta.UserInterface.LayoutProperties;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Xml;

namespace Delta.UserInterface.Controls
{

    /// <summary>
    /// UI grid panel.
    /// </summary>
    public class GridPanel : Panel
    {
        #region Fields

        // -----------------------------------------------------
        // XmlNode values
        // -----------------------------------------------------
        private const string RowCountProperty = "RowCount";
        private const string ColumnCountProperty = "ColumnCount";

        /// <summary>
        /// Panels in this grid.
        /// </summary>
        private Panel[][] gridPanels;

        /// <summary>
        /// Number of rows.
        /// </summary>
        private int rowCount;

        /// <summary>
        /// Number of columns.
        /// </summary>
        private int columnCount;

        /// <summary>
        /// Dirty flag
        /// </summary>
        private bool ignoreChildDirtyFlag;

        #endregion


        #region Properties

        /// <summary>
        /// Number of rows.
        /// </summary>
        [Browsable(true)]
        [Category("Design"),
        DisplayName("Rows"),
        Description("Count of rows in the grid.")]
        public int RowCount
        {
            get
            {
                return rowCount;
            }
            set
            {
                // Counts below one are raised to one, so the grid always has at least one cell;
                // for example 0 or -3 becomes 1.
                value = Math.Max(value, 1);

                if (rowCount != value)
                {
                    rowCount = value;
                    // The cell array is rebuilt before listeners are told, so they see the new
                    // layout.
                    Adjust();

                    // Notify
                    NotifyPropertyChanged(RowCountProperty);
                    NotifyDirty(true);
                }
            }
        }

        /// <summary>
        /// Number of columns.
        /// </summary>
        [Category("Design"),
        DisplayName("Colums"),
        Description("Count of colums in the grid."),
        Browsable(true)]
        public int ColumnCount
        {
            get
            {
                return columnCount;
            }
            set
            {
                value = Math.Max(value, 1);

                if (columnCount != value)
                {
                    columnCount = value;
                    Adjust();

                    // Notify
                    NotifyPropertyChanged(ColumnCountProperty);
                    NotifyDirty(true);
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Empty constructor called by engine
        /// </summary>
        public GridPanel()
            : this(false)
        {
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public GridPanel(bool constructFromContent)
            : base(constructFromContent)
        {
            // The start is a single 1 by 1 cell that fills the whole 500 by 500 panel.
            PixelSize = new Size(500, 500);

            columnCount = 1;
            rowCount = 1;
            ignoreChildDirtyFlag = false;

            // The array is indexed column first, then row: gridPanels[col][row].
            gridPanels = new Panel[1][];
            gridPanels[0] = new Panel[1];

            // Adjust creates and adds the first cell, identified as "GridCell1x1".
            Adjust();
        }
        #endregion


        #region Methods

        #region Children

        /// <summary>
        /// Add child to grid panel.
        /// </summary>
        /// <param name="element">Child to add</param>
        /// <param name="checkIdentifier">Check does parent already contain child with same identifier</param>
        /// <param name="checkDuplicates">Check does the element contain already exists</param>
        public override void Add(BaseElement element, bool checkIdentifier, bool checkDuplicates)
        {
            // The child count is compared so the dirty handler is attached only when base.Add
            // really added the element, not when it was rejected as a duplicate.
            int oldCount = ChildrenCount;
            base.Add(element, checkIdentifier, checkDuplicates);
            if (oldCount < ChildrenCount)
            {
                element.DirtyFlagChanged += OnChildDirtyFlagChanged;
            }
        }

        /// <summary>
        /// Remove child from grid panel.
        /// </summary>
        /// <param name="element">Element to remove.</param>
        /// <returns>
        /// True if element removed;
        /// false if the element was not found from the list
        /// </returns>
        public override bool Remove(BaseElement element)
        {
            bool removed = base.Remove(element);
            if (removed)
            {
                // Remove child
                element.DirtyFlagChanged -= OnChildDirtyFlagChanged;
            }
            return removed;
        }

        /// <summary>
        /// Remove all content from the grid panel and its sub panels.
        /// </summary>
        public override void RemoveAll()
        {
            // Remove all content from the choldren and their children recursively
            for (int col = 0; col < gridPanels.Length; col++)
            {
                for (int row = 0; row < gridPanels[col].Length; row++)
                {
                    Panel panel = gridPanels[col][row];
                    if (panel != null)
                    {
                        panel.RemoveAllEventHandlers();
                        panel.RemoveAll();
                    }
                }
            }
        }

        /// <summary>
        /// Add content from top to left of the grid cell
        /// </summary>
        /// <param name="content"></param>
        public virtual void AddContent(BaseElement content)
        {
            // The rows loop on the outside, so cells fill left to right along a row before moving
            // down. Content goes into the first empty cell; if every cell holds something, it is
            // dropped.
            for (int row = 0; row < RowCount; row++)
            {
                for (int col = 0; col < ColumnCount; col++)
                {
                    if (gridPanels != null && col < gridPanels.Length && gridPanels[col] != null && row < gridPanels[col].Length && gridPanels[col][row] != null && gridPanels[col][row].ChildrenCount == 0)
                    {
                        AddContent(col, row, content);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Add content to certain cell
        /// </summary>
        /// <param name="col">Column number</param>
        /// <param name="row">Row number</param>
        /// <param name="content">Content to add</param>
        public virtual void AddContent(int col, int row, BaseElement content)
        {
            if (content == null)
            {
                return;
            }

            Panel target = null;
            // A column or row out of range is ignored and adds nothing.
            if (col >= 0 && col < gridPanels.Length && row >= 0 && row < gridPanels[col].Length)
            {
                target = gridPanels[col][row];
            }

            if (target != null)
            {
                target.Add(content);
            }
        }

        /// <summary>
        /// Remove content from grid panel.
        /// </summary>
        /// <param name="content">Content to remove</param>
        /// <returns></returns>
        public virtual bool RemoveContent(BaseElement content)
        {
            for (int col = 0; col < gridPanels.Length; col++)
            {
                for (int row = 0; row < gridPanels[col].Length; row++)
                {
                    Panel panel = gridPanels[col][row];
                    if (panel != null)
                    {
                        if (panel.Remove(content))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Adjusts the grid when resizing grid.
        /// </summary>
        private void Adjust()
        {
            if (RowCount > 0 && ColumnCount > 0)
            {
                // The new array is built at the new size; cells that exist already are kept, so
                // their content survives a resize.
                Panel[][] tmp = new Panel[ColumnCount][];

                for (int col = 0; col < tmp.Length; col++)
                {
                    Panel[] previousRow = col < gridPanels.Length ? gridPanels[col] : null;

                    tmp[col] = new Panel[RowCount];
                    for (int row = 0; row < tmp[col].Length; row++)
                    {
                        // Identifiers are one-based with the column first: column 0, row 2 gives
                        // "GridCell1x3".
                        string newPanelIdentifier = "GridCell" + (col + 1) + "x" + (row + 1);
                        // A child that already has this identifier, as after loading from a file,
                        // is reused instead of being created again.
                        Panel newPanel = GetChild<Panel>(newPanelIdentifier);

                        if (newPanel == null)
                        {
                            newPanel = (previousRow != null && row < previousRow.Length) ? previousRow[row] : null;
                            if (newPanel == null)
                            {
                                // Create new one
                                newPanel = new Panel();
                            }
                            Add(newPanel);
                        }

                        // Assign identifier for the panel
                        newPanel.Identifier = newPanelIdentifier;

                        // Assign panel
                        tmp[col][row] = newPanel;
                    }
                }

                // Remove sub panels
                for (int col = 0; col < gridPanels.Length; col++)
                {
                    for (int row = 0; row < gridPanels[col].Length; row++)
                    {
                        // Cells outside the new bounds are removed as children, which also
                        // detaches their dirty handler.
                        if (col >= tmp.Length || row >= tmp[col].Length)
                        {
                            Panel panel = gridPanels[col][row];
                            Remove(panel);
                        }
                    }
                }

                gridPanels = tmp;
            }
        }

        private void OnChildDirtyFlagChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // This is suppressed while HandleDirtyFlag resizes the cells; otherwise every cell
            // change would mark the grid dirty again.
            if (!ignoreChildDirtyFlag)
            {
                NotifyDirty(true);
            }
        }

        #endregion

        #region Interface implementations

        #region Control

        /// <summary>
        /// Handle dirty flags
        /// </summary>
        protected internal override void HandleDirtyFlag()
        {
            base.HandleDirtyFlag();

            ignoreChildDirtyFlag = true;

            // The size is taken back out of scale into layout units, then split evenly. For
            // example, a width of 500 with a factor of 1, a scale of 1 and 4 columns gives cells
            // 125 wide.
            float columnsWidth = DrawArea.Width / ScaleOrientationFactor / Scale / ColumnCount;
            float rowsHeight = DrawArea.Height / ScaleOrientationFactor / Scale / RowCount;

            for (int col = 0; col < gridPanels.Length; col++)
            {
                // Computer x pos
                float xOffset = columnsWidth * col;

                for (int row = 0; row < gridPanels[col].Length; row++)
                {
                    // Compute y pos
                    float yOffset = rowsHeight * row;

                    Panel panel = gridPanels[col][row];
                    if (panel != null)
                    {
                        panel.ScaleOrientation = ScaleOrientation;
                        panel.Scale = Scale;
                        panel.Visible = true;
                        panel.Enable = true;
                        // Cells take no input themselves, so clicks reach the content inside them.
                        panel.HandleInput = false;
                        panel.IgnoreInput = true;
                        panel.HorizontalAlignment = HorizontalAlignmentType.Left;
                        panel.VerticalAlignment = VerticalAlignmentType.Top;
                        panel.Active = false;
                        panel.Size = new Size(columnsWidth, rowsHeight);
                        panel.Margin = new Margin(xOffset, yOffset, 0f, 0f);
                    }
                }
            }

            ignoreChildDirtyFlag = false;
        }

        #endregion

        #region IXmlSerializable

        /// <summary>
        /// Write custom xml attributes
        /// </summary>
        /// <param name="parentNode">Parent node where the child nodes are added.</param>
        /// <param name="info">Load and save behaviour settings.</param>
        /// <returns>Control attribute node</returns>
        public override XmlNode SaveToXml(XmlNode parentNode, XmlInfo info)
        {
            XmlNode node = base.SaveToXml(parentNode, info);

            // Data
            node.AddAttribute(RowCountProperty, RowCount.ToString(CultureInfo.InvariantCulture.NumberFormat));
            node.AddAttribute(ColumnCountProperty, ColumnCount.ToString(CultureInfo.InvariantCulture.NumberFormat));

            return node;
        }

        /// <summary>
        /// Read the node custom xml attributes
        /// </summary>
        /// <param name="node">Current node where data is read.</param>
        /// <param name="info">Load and save behaviour settings.</param>
        public override void LoadFromXml(XmlNode node, XmlInfo info)
        {
            // Handlers are detached before the base load, which may replace the children, so old
            // cells are not left wired to the grid.
            for (int col = 0; col < gridPanels.Length; col++)
            {
                for (int row = 0; row < gridPanels[col].Length; row++)
                {
                    Panel panel = gridPanels[col][row];
                    if (panel != null)
                    {
                        panel.DirtyFlagChanged -= OnChildDirtyFlagChanged;
                    }
                }
            }

            base.LoadFromXml(node, info);

            // The counts are set on the fields without the property clamp, so a stored 0 reaches
            // Adjust, whose guard then leaves the cells unchanged.
            if (info.CheckVersion(8))
            {
                rowCount = int.Parse(node.GetAttribute(RowCountProperty), CultureInfo.InvariantCulture.NumberFormat);
                columnCount = int.Parse(node.GetAttribute(ColumnCountProperty), CultureInfo.InvariantCulture.NumberFormat);

                Adjust();
            }
        }

        #endregion


        #endregion
    }
}
