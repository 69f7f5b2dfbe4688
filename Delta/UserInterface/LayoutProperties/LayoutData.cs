using Delta.UserInterface.Base;
using Delta.Utilities.Datatypes;

namespace Delta.UserInterface.LayoutProperties
{
	/// <summary>
	/// One stored layout of an element: its size, margin, alignments and visibility as they were
	/// when the data was taken, to be put back on it (or another element) by Apply.
	/// </summary>
	public class LayoutData
	{
		#region Variables
		private readonly Size size;
		private readonly Margin margin;
		private readonly HorizontalAlignmentType horizontalAlignment;
		private readonly VerticalAlignmentType verticalAlignment;
		private readonly bool visible;
		#endregion

		#region Constructor
		/// <summary>
		/// Takes the layout the element has now.
		/// </summary>
		public LayoutData(BaseElement fromElement)
		{
			size = fromElement.Size;
			margin = fromElement.Margin;
			horizontalAlignment = fromElement.HorizontalAlignment;
			verticalAlignment = fromElement.VerticalAlignment;
			visible = fromElement.Visible;
		}
		#endregion

		#region Methods
		public void Apply(BaseElement element)
		{
			element.Size = size;
			element.Margin = margin;
			element.HorizontalAlignment = horizontalAlignment;
			element.VerticalAlignment = verticalAlignment;
			element.Visible = visible;
		}
		#endregion
	}
}
