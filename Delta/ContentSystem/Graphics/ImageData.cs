using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Graphics;

namespace Delta.ContentSystem.Graphics
{
	/// <summary>
	/// What is known about an image beside its pixels: its size, how it is blended and which part
	/// of its texture (an atlas) it shows. Until an image sets it (from its file, or the fallback
	/// when the file failed to load) it is the whole texture, blended by default.
	/// </summary>
	public class ImageData
	{
		#region Properties
		/// <summary>
		/// Set when the image's file could not be loaded and the fallback texture is shown.
		/// </summary>
		public bool FailedToLoad { get; set; }

		/// <summary>
		/// Size of the image in pixels, zero until known.
		/// </summary>
		public Size PixelSize { get; private set; }

		public BlendMode BlendMode { get; private set; }

		/// <summary>
		/// Whether only InnerDrawArea of the image holds pixels worth drawing.
		/// </summary>
		public bool UseInnerDrawArea { get; private set; }

		/// <summary>
		/// The part of the texture the image shows, 0 to 1.
		/// </summary>
		public Rectangle UV { get; private set; }

		/// <summary>
		/// The part of the image that holds pixels, 0 to 1.
		/// </summary>
		public Rectangle InnerDrawArea { get; private set; }

		/// <summary>
		/// Frames of an animated image (0 for a still image) and their speed in frames per second.
		/// </summary>
		public int AnimationFrames { get; private set; }

		public float AnimationSpeed { get; private set; }

		/// <summary>
		/// Name of the atlas the image lies in, null when the image has its own texture.
		/// </summary>
		public string AtlasName { get; private set; }
		#endregion

		#region Constructor
		public ImageData()
		{
			BlendMode = BlendMode.Default;
			UV = Rectangle.One;
			InnerDrawArea = Rectangle.One;
		}
		#endregion

		#region Methods
		public void SetImageMetaData(Size setPixelSize, BlendMode setBlendMode, bool setUseInnerDrawArea,
			Rectangle setUV, Rectangle setInnerDrawArea, int setAnimationFrames, float setAnimationSpeed,
			string setAtlasName)
		{
			PixelSize = setPixelSize;
			BlendMode = setBlendMode;
			UseInnerDrawArea = setUseInnerDrawArea;
			UV = setUV;
			InnerDrawArea = setInnerDrawArea;
			AnimationFrames = setAnimationFrames;
			AnimationSpeed = setAnimationSpeed;
			AtlasName = setAtlasName;
		}

		public override string ToString()
		{
			return "ImageData(" + PixelSize + ", " + BlendMode + (FailedToLoad ? ", failed to load" : "") + ")";
		}
		#endregion
	}
}
