using Delta.Utilities.Datatypes;

namespace Delta.UserInterface.LayoutProperties
{
	/// <summary>
	/// Horizontal aligment of a control.
	/// </summary>
	public enum HorizontalAlignmentType
	{
		Left,
		Right,
		Center,
		Stretch
	}
	/// <summary>
	/// Vertical Alignment of a control.
	/// </summary>
	public enum VerticalAlignmentType
	{
		Top,
		Bottom,
		Center,
		Stretch
	}

	public enum KeepAspectRatioType
	{
		/// <summary>
		/// No specific keeping.
		/// </summary>
		None,
		/// <summary>
		/// Keep the width of the material.
		/// </summary>
		Width,
		/// <summary>
		/// Keep the height of the material.
		/// </summary>
		Height,
		/// <summary>
		/// Keep the original size of the material.
		/// </summary>
		Origin,
		/// <summary>
		/// Fits the whole material inside the area at its own ratio, centred, so neither side
		/// overflows.
		/// </summary>
		Auto
	}
	/// <summary>
	/// Orientation type used by e.g. scroll card.
	/// </summary>
	public enum OrientationType
	{
		Horizontal,
		Vertical
	}
	/// <summary>
	/// Child alignment of a stack panel.
	/// </summary>
	public enum StackPanelChildAlignment
	{
		Left,
		Right,
		Top,
		Bottom,
		Center,
	}

	/// <summary>
	/// None is the default value, meaning no axis is scaled.
	/// </summary>
	public enum ScaleOrientationType
	{
		None,
		Horizontal,
		Vertical
	}
}
