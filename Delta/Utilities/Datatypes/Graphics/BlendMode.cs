namespace Delta.Utilities.Datatypes.Graphics
{
	/// <summary>
	/// How drawn pixels are combined with what the screen already shows. The first six are the
	/// material blend modes in the order of the material layer table (slot = layer * 6 + mode), so
	/// their values must not change; the image modes follow.
	/// </summary>
	public enum BlendMode
	{
		/// <summary>
		/// Alpha blending: the source is mixed in by its alpha.
		/// </summary>
		Mix = 0,
		/// <summary>
		/// No blending: the source replaces what is there.
		/// </summary>
		Solid = 1,
		/// <summary>
		/// The larger of source and destination.
		/// </summary>
		Max = 2,
		/// <summary>
		/// Source added to the destination (additive, for glows).
		/// </summary>
		Add = 3,
		/// <summary>
		/// Source subtracted from the destination.
		/// </summary>
		Subtract = 4,
		/// <summary>
		/// Source multiplied with the destination.
		/// </summary>
		Multiply = 5,
		/// <summary>
		/// An image without a blend mode of its own; loaded without alpha.
		/// </summary>
		Default = 6,
		/// <summary>
		/// Opaque and not lit.
		/// </summary>
		OpaqueUnLit = 7,
		/// <summary>
		/// Older name of Solid.
		/// </summary>
		Opaque = Solid,
		/// <summary>
		/// Older name of Multiply.
		/// </summary>
		Multiplicative = Multiply,
	}
}
