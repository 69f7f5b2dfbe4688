namespace Delta.ContentSystem.Graphics.Vertices
{
	/// <summary>
	/// What one element of a vertex holds. The values are stored in content files (VertexFormat),
	/// so they stay as they are; the second spellings the graphics code uses have the same values.
	/// </summary>
	public enum VertexElementType
	{
		Position2D,
		Position3D,
		Normal,
		Tangent,
		Binormal,
		Color,
		TextureUV,
		LightMapUV,
		ExtraUV,
		/// <summary>
		/// A 3D texture coordinate.
		/// </summary>
		TextureUVW,
		SkinIndices,
		SkinWeights,

		Position = Position3D,
		ColorRGBA = Color,
		UV = TextureUV,
		TextureCoordinates = TextureUVW,
		BlendIndices = SkinIndices,
		BlendWeights = SkinWeights,
	}
}
