namespace Delta.ContentSystem.Graphics.Images
{
	/// <summary>
	/// Compression of a DDS image, from the FourCC of its header; None for uncompressed pixels.
	/// </summary>
	public enum DxtCompressionType
	{
		None,
		Dxt1,
		Dxt3,
		Dxt5,
		Atc,
		AtcA,
		AtcI,
	}
}
