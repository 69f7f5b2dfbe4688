using System;
using System.Linq;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Graphics;

namespace Delta.Graphics
{
    /// <summary>
    /// Loaded data of an image (atlas image handle).
    /// </summary>
    internal abstract class BaseOpenGLImage : Image
    {
        /// <summary>
        /// Width and height of fallback texture. (Good to use 4 because then anisotropic filtering doesn't change width/height.)
        /// </summary>
        private const int DefaultTextureDimension = 4;
        /// <summary>
        /// Whether this image is a skybox cubemap Image. Only then we use more optimized shaders.
        /// </summary>
        protected bool IsSkyCubeMap = false;
        /// <summary>
        /// Whether we should optimize for PVR image data.
        /// </summary>
        protected bool IsPvrTexture = false;
        /// <summary>
        /// Whether we should optimize for Rgba4 image data.
        /// </summary>
        protected bool IsRgba4Texture = false;
        /// <summary>
        /// Whether we should optimize for PNG image data.
        /// </summary>
        protected bool IsPngTexture = false;
        /// <summary>
        /// Whether we should optimize for DDS image data.
        /// </summary>
        protected bool IsDdsTexture = false;
        /// <summary>
        /// Whether we should optimize for ETC image data.
        /// </summary>
        protected bool IsEtcTexture = false;

        /// <summary>
        /// OpenGL handle for this Image.
        /// </summary>
        public int ImageHandle { get { if (imageHandle == -1) Load(); return imageHandle; } }
        protected int imageHandle = -1;

        public BaseOpenGLImage(string setContentName) : base(setContentName)
        {
        }

        /// <summary>
        /// Set current texture/image parameters/states. (eg. Filtering mode, wrapping mode, etc.)
        /// </summary>
        protected abstract void SetTextureParameters(int wrapMode, int magFilterMode, int minFilterMode);

        /// <summary>
        /// Create a texture with the specified color data (when decoding an image).
        /// </summary>
        /// <param name="rgbData"> data in the form used as parameter to Color class (multiplied by 255 as byte) </param>
        /// <param name="size"> size of the texture (width, height) </param>
        /// The lower left color at bottom, and upper right of image at the end of the array.
        protected abstract void CreateTexture2D(byte[] rgbData, Size size, ref int textureHandle, bool useLinearFiltering);

        /// <summary>
        /// The virtual way of disposing a texture.
        /// </summary>
        protected abstract void DisposeTexture();

        /// <summary>
        /// Platform specific loading of the image file, returns the texture handle.
        /// </summary>
        protected abstract object LoadNativeData(string filename, bool hasAlpha, ref Size totalImageSize, out string pixelFormatUsed);

        /// <summary>
        /// When the load function was called, but no platform specific LoadNativeData, and Load* functions were called.
        /// </summary>
        protected override object LoadFallbackData()
        {
            // If we want to use the fallback checkerboard texture.
            byte lightGray = 192;
            // Two grey levels alternate every pixel in each row and every two rows, so a missing
            // image is easy to spot on screen.
            byte darkGray = 90;
            // Three bytes per pixel in 4 rows of 4 pixels, 4 * 4 * 3 = 48 bytes; the length must
            // match DefaultTextureDimension squared times 3.
            byte[] rgbData = {
                    lightGray, lightGray, lightGray, darkGray, darkGray, darkGray,
                    lightGray, lightGray, lightGray, darkGray, darkGray, darkGray,
                    darkGray, darkGray, darkGray, lightGray, lightGray, lightGray,
                    darkGray, darkGray, darkGray, lightGray, lightGray, lightGray,
                    lightGray, lightGray, lightGray, darkGray, darkGray, darkGray,
                    lightGray, lightGray, lightGray, darkGray, darkGray, darkGray,
                    darkGray, darkGray, darkGray, lightGray, lightGray, lightGray,
                    darkGray, darkGray, darkGray, lightGray, lightGray, lightGray,
                };
            int newTextureHandle = 0;
            // Linear filtering is off so the checker squares stay sharp instead of blending into
            // one grey.
            CreateTexture2D(rgbData, new Size(DefaultTextureDimension), ref newTextureHandle, false);
            return newTextureHandle;
        }

        /// <summary>
        /// When data was loaded.
        /// </summary>
        protected override void UpdateData(object nativeData)
        {
            base.UpdateData(nativeData);
            // The handle is taken before the failure check, so a failed load still keeps the
            // fallback texture's handle.
            imageHandle = (int)nativeData;
            // A failed image reports the fallback size of 4x4 with full UV rectangles, so it lines
            // up with the checkerboard texture.
            if (data.FailedToLoad)
                data.SetImageMetaData(new Size(DefaultTextureDimension), BlendMode.Default, false,
                    Rectangle.One, Rectangle.One, 0, 0f, null);
        }

        /// <summary>
        /// The virtual way to dispose an image.
        /// </summary>
        protected override void DisposeData(object nativeData)
        {
            // Both checks are needed: a -1 handle means nothing was created, and a null nativeData
            // means there is no texture data to free.
            if (imageHandle != -1 && nativeData != null)
            {
                DisposeTexture();
                // The file's entry goes with its texture, so the next read loads the file again.
                foreach (var entry in AllImageHandles.Where(pair => (int)pair.Value == imageHandle).ToList())
                    AllImageHandles.Remove(entry.Key);
            }
            // Resetting to -1 makes the next ImageHandle read load the image again.
            imageHandle = -1;
        }

        /// <summary>
        /// Loads an image from file, can be used for any Image type (e.g. Texture or Sprite).
        /// The returned value will be the data that the loaded image gets assigned to.
        /// </summary>
        protected override object LoadData(string filename)
        {
            // Get sometimes existing texture OpenGL handle.
            object textureHandle = -1;
            // Handles are shared per filename, so a second image of the same file reuses the
            // texture instead of uploading it again.
            if (AllImageHandles.TryGetValue(filename, out textureHandle))
            {
                // Return existing texture OpenGL handle.
                return textureHandle;
            }
            // Only blend modes other than Default, Opaque and OpaqueUnLit need an alpha channel
            // when loading.
            bool hasAlpha =
                data.BlendMode != BlendMode.Default && data.BlendMode != BlendMode.Opaque && data.BlendMode != BlendMode.OpaqueUnLit;
            // Passed by ref, so LoadNativeData may replace it with the real total image size.
            Size set = PixelSize;
            // The format flags are reset from the extension on every uncached load; .atc is
            // handled like .dds, .jpg like .png and .etc2 like .etc.
            IsPvrTexture = filename.EndsWith(".pvr");
            IsRgba4Texture = filename.EndsWith(".rgba4");
            IsDdsTexture = filename.EndsWith(".dds") || filename.EndsWith(".atc");
            IsPngTexture = filename.EndsWith(".png") || filename.EndsWith(".jpg");
            IsEtcTexture = filename.EndsWith(".etc") || filename.EndsWith(".etc2");
            string pixelFormatUsed = "";
            textureHandle = LoadNativeData(filename, hasAlpha, ref set, out pixelFormatUsed);
            // Add throws if the filename is already present; the TryGetValue check above keeps
            // entries unique per filename.
            AllImageHandles.Add(filename, (int)textureHandle);
            return textureHandle;
        }

        /// <summary>
        /// See BaseGfx base class.
        /// </summary>
        public override bool HasSameAtlasImage(Image other)
        {
            // Two images share an atlas only if they resolve to the same texture handle; reading
            // ImageHandle loads both images if needed.
            return other is BaseOpenGLImage && ImageHandle == (other as BaseOpenGLImage).ImageHandle;
        }

        /// <summary>
        /// Loads native data internally if not yet loaded by the atlas system. (Blocking the background loading until that is done.)
        /// </summary>
        public override void MakeSureIsLoaded()
        {
            // Failed images are skipped, so a missing file does not trigger repeated load attempts
            // here.
            if (imageHandle == -1 && !data.FailedToLoad)
            {
                Load();
            }
        }
    }
}
