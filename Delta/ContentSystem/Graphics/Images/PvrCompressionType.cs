namespace Delta.ContentSystem.Graphics.Images
{
	/// <summary>
	/// Compression of a PowerVR container's image: PVRTC at 4 or 2 bits a pixel, uncompressed
	/// RGBA 4444, or Ericsson texture compression.
	/// </summary>
	public enum PvrCompressionType
	{
		PVRTC4,
		PVRTC2,
		RGBA4444,
		ETC1,
		ETC2,
	}
}
