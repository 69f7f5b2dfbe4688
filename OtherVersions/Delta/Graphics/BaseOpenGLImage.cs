/*
 * Turns image files into OpenGL textures through abstract native calls that subclasses supply.
 * LoadData caches each texture handle by filename, flags the file type from its extension and
 * derives the premultiply request from the blend mode before calling LoadNativeData; UpdateData
 * then stores the handle. Failed loads fall back to a 4x4 checkerboard and dummy metadata, and -1
 * marks an image with no handle yet.
 */
using System;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using Color = Delta.Utilities.Datatypes.Color;
using Delta.Utilities.Datatypes.Graphics;

namespace Delta.Graphics
{
	internal abstract class BaseOpenGLImage : Image
	{
		#region Variables

		/// <summary>
		/// Side length in pixels of the fallback checkerboard and of the dummy size given to failed
		/// loads.
		/// </summary>
		private const Int32 DefaultTextureDimension = 4;

		protected Boolean IsSkyCubeMap;
		protected Boolean IsPvrTexture;
		protected Boolean IsRgba4Texture;
		protected Boolean IsPngTexture;
		protected Boolean IsDdsTexture;
		protected Boolean IsEtcTexture;
		#endregion

		protected abstract void SetTextureParameters(Int32 wrapMode, Int32 magFilterMode, Int32 minFilterMode);
		protected abstract void CreateTexture2D(
			Byte[] rgbData, Size size, ref Int32 textureHandle, Boolean useLinearFiltering);
		protected abstract void DisposeTexture();

	#region Texture image loading

      public Int32 ImageHandle { get { if (imageHandle == -1) Load(); 
      return imageHandle; } }
      protected Int32 imageHandle = -1;

      public BaseOpenGLImage(string setContentName) : base(setContentName) { }

		/// <summary>
		/// Creates a visible checkerboard texture used when the actual texture is missing. 
		/// This should never happen for final game levels, but is useful during development.
		/// </summary>
		protected override Object LoadFallbackData()
		{
			Int32 textureId = 0;
			// Light (192) and dark (90) RGB pixels alternate, with each row shifted by one, giving
			// 4*4*3 = 48 bytes.
			Byte[] rgbData = new Byte[DefaultTextureDimension * DefaultTextureDimension * 3]
			{
				192, 192, 192, 
				90, 90, 90, 
				192, 192, 192, 
				90, 90, 90,

				90, 90, 90, 
				192, 192, 192, 
				90, 90, 90, 
				192, 192, 192,

				192, 192, 192,
				90, 90, 90, 
				192, 192, 192, 
				90, 90, 90,

				90, 90, 90, 
				192, 192, 192, 
				90, 90, 90, 
				192, 192, 192
			};

			CreateTexture2D(rgbData, new Size(DefaultTextureDimension), ref textureId, false);

			return textureId;
		}
		protected override void UpdateData(Object nativeData)
		{
			base.UpdateData(nativeData);

			imageHandle = (Int32)nativeData;

			// GL not loading any data? (called SetImageMetadata with some dummy data
			if (data.FailedToLoad)
				data.SetImageMetaData(new Size(DefaultTextureDimension), BlendMode.Default, false, Rectangle.One,
										Rectangle.One, 0, 0f, null);
		}

		protected override void DisposeData(Object nativeData)
		{
			// Skips the texture release when nothing was loaded, but the handle is reset to -1
			// either way.
			if (imageHandle != -1 && nativeData != null)
				DisposeTexture();

			imageHandle = -1;
		}
		
      protected override Object LoadData(string filename)
      {
         Object TextureId = -1;

         // A cache hit on the exact filename returns the shared handle without reloading, so
         // several images can use one texture.
         if (AllImageHandles.TryGetValue(filename, out TextureId))
            return TextureId;

         // Premultiplied colors are requested for every blend mode except Default, Opaque and
         // Multiplicative, and this flag is passed to LoadNativeData as hasAlpha.
         Boolean loadPreMultipliedColors = data.BlendMode != BlendMode.Default &&
                                              data.BlendMode != BlendMode.Opaque &&
                                              data.BlendMode !=
                                              BlendMode.Multiplicative;

         Size size = PixelSize;
         IsPvrTexture = filename.EndsWith(".pvr");
         IsRgba4Texture = filename.EndsWith(".rgba4");
         IsDdsTexture = filename.EndsWith(".dds") || filename.EndsWith(".atc");
         IsPngTexture = filename.EndsWith(".png") || filename.EndsWith(".jpg");
         IsEtcTexture = filename.EndsWith(".etc");
         
         String pixelFormatUsed = "";

         // OpenGl specific texture data loading.
         TextureId = LoadNativeData(filename, loadPreMultipliedColors, ref size, out pixelFormatUsed);

         AllImageHandles.Add(filename, (Int32)TextureId);

         return TextureId;
      }

      protected abstract object LoadNativeData(string filename, bool hasAlpha, ref Size totalImageSize, out string pixelFormatUsed);

	   #endregion

		public override bool HasSameAtlasImage(Image other)
		{
			if (other == null || !(other is BaseOpenGLImage))
				return false;

			// Two images share an atlas when their GL handles match; reading ImageHandle may load
			// either image first.
			return ImageHandle == (other as BaseOpenGLImage).ImageHandle;
		}

		public override void MakeSureIsLoaded()
		{
			// Failed loads are not retried here, unlike the ImageHandle getter, which calls Load
			// whenever the handle is -1.
			if (imageHandle == -1 && !data.FailedToLoad)
				Load();
		}
	}
}
