using System.Collections.Generic;
using BralaVan.Dynamic;
using Delta.ContentSystem;
using Delta.ContentSystem.Graphics;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Graphics;

namespace Delta.Graphics
{
	/// <summary>
	/// An image on the graphics device, loaded from its file in the content list (PNG, DDS, PVR,
	/// ETC) into a texture; an image whose file is missing or broken shows the fallback texture.
	/// Images of one file share one texture. Each platform implements it (OpenGLES20Image);
	/// Create picks the platform's class and keeps one image per name.
	/// </summary>
	public abstract class Image : Content
	{
		#region Variables
		/// <summary>
		/// The native texture of each loaded file, by file name, shared by the images of a file.
		/// </summary>
		public static readonly Dictionary<string, object> AllImageHandles = new Dictionary<string, object>();

		/// <summary>
		/// The images Create made, by name.
		/// </summary>
		public static readonly Dictionary<string, Image> AllImages = new Dictionary<string, Image>();

		/// <summary>
		/// Size, blend mode and texture area of the image.
		/// </summary>
		protected new ImageData data = new ImageData();

		/// <summary>
		/// The part of the texture the image shows and the part of the image that holds pixels,
		/// taken from its data when it is loaded.
		/// </summary>
		public Rectangle uv = Rectangle.One;
		public bool useInnerDrawArea;
		public Rectangle innerDrawArea = Rectangle.One;
		#endregion

		#region Properties
		/// <summary>
		/// Size of the image in pixels, known once it is loaded.
		/// </summary>
		public Size PixelSize
		{
			get { return data.PixelSize; }
		}

		/// <summary>
		/// How the image is blended, from its data (Default when it says nothing).
		/// </summary>
		public BlendMode BlendMode
		{
			get { return data.BlendMode; }
		}

		/// <summary>
		/// Frames of the image's animation (0 for a still image) and their speed in frames per
		/// second.
		/// </summary>
		public int AnimationFrameCount
		{
			get { return data.AnimationFrames; }
		}

		public float AnimationSpeed
		{
			get { return data.AnimationSpeed; }
		}
		#endregion

		#region Constructor
		protected Image(string setContentName)
			: base(setContentName, ContentType.Image, false)
		{
		}
		#endregion

		#region Methods
		/// <summary>
		/// The image of this content name: the one made before, or else the platform's image,
		/// which loads when it is first used.
		/// </summary>
		public static Image Create(string contentName)
		{
			Image image;
			if (AllImages.TryGetValue(contentName, out image))
				return image;
			image = Factory.Create<Image>(contentName);
			if (image != null)
				AllImages.Add(contentName, image);
			return image;
		}

		/// <summary>
		/// Takes over the loaded data: the image failed to load when it has no content entry or
		/// its entry could not be loaded (the fallback is shown then).
		/// </summary>
		protected override void UpdateData(object nativeData)
		{
			data.FailedToLoad = base.data == null || base.data.FailedToLoad;
			uv = data.UV;
			useInnerDrawArea = data.UseInnerDrawArea;
			innerDrawArea = data.InnerDrawArea;
		}

		/// <summary>
		/// Whether both images are drawn from the same texture (so they can be drawn together).
		/// </summary>
		public abstract bool HasSameAtlasImage(Image other);

		/// <summary>
		/// Loads the image now unless it is loaded or failed to load.
		/// </summary>
		public abstract void MakeSureIsLoaded();
		#endregion
	}
}
