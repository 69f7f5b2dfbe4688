namespace Delta.Utilities.Datatypes.Graphics
{
	/// <summary>
	/// How a texture is sampled between its pixels when it is drawn larger or smaller.
	/// </summary>
	public enum TextureFilterMode
	{
		/// <summary>
		/// The nearest pixel: sharp edges, no blending.
		/// </summary>
		Nearest,
		/// <summary>
		/// Linear interpolation of the four nearest pixels.
		/// </summary>
		Linear,
	}
}
