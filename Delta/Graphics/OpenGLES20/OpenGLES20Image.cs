using System;
using System.Runtime.InteropServices;
using Delta.ContentSystem.Graphics.Images;
using Delta.Utilities.Datatypes;
using OpenTK.Graphics.ES20;

namespace Delta.Graphics.OpenGLES20
{
	/// <summary>
	/// An image in an OpenGL ES 2.0 texture. PNG (and JPG) files are decoded to RGB or RGBA,
	/// DDS files are uploaded uncompressed or as DXT/ATC data, PVR files as PVRTC or RGBA4444
	/// and ETC files as ETC1, each with the mip levels the file has. The rows go in as the file
	/// holds them, top row first, so texture coordinate (0, 0) is the top left corner.
	/// </summary>
	internal class OpenGLES20Image : BaseOpenGLImage
	{
		#region Constructor
		public OpenGLES20Image(string setContentName)
			: base(setContentName)
		{
		}
		#endregion

		#region Methods
		/// <summary>
		/// Sets wrapping and filtering of the texture that is bound.
		/// </summary>
		protected override void SetTextureParameters(int wrapMode, int magFilterMode, int minFilterMode)
		{
			GL.TexParameter(All.Texture2D, All.TextureWrapS, wrapMode);
			GL.TexParameter(All.Texture2D, All.TextureWrapT, wrapMode);
			GL.TexParameter(All.Texture2D, All.TextureMagFilter, magFilterMode);
			GL.TexParameter(All.Texture2D, All.TextureMinFilter, minFilterMode);
		}

		/// <summary>
		/// A texture of RGB or RGBA bytes (the length tells), rows packed without padding.
		/// </summary>
		protected override void CreateTexture2D(byte[] rgbData, Size size, ref int textureHandle, bool useLinearFiltering)
		{
			int width = (int)size.Width;
			int height = (int)size.Height;
			All format = rgbData.Length == width * height * 4 ? All.Rgba : All.Rgb;
			GL.GenTextures(1, ref textureHandle);
			GL.BindTexture(All.Texture2D, textureHandle);
			GL.PixelStore(All.UnpackAlignment, 1);
			GL.TexImage2D(All.Texture2D, 0, (int)format, width, height, 0, format, All.UnsignedByte, rgbData);
			int filter = (int)(useLinearFiltering ? All.Linear : All.Nearest);
			SetTextureParameters((int)All.ClampToEdge, filter, filter);
		}

		protected override void DisposeTexture()
		{
			GL.DeleteTextures(1, ref imageHandle);
		}

		/// <summary>
		/// Loads the file into a new texture and returns its handle; the image takes the size of
		/// the file unless its data gives one. Throws when the file is missing or its format
		/// unknown.
		/// </summary>
		protected override object LoadNativeData(string filename, bool hasAlpha, ref Size totalImageSize,
			out string pixelFormatUsed)
		{
			int textureHandle = 0;
			if (IsPngTexture)
			{
				bool fileHasAlpha;
				byte[] pixels = null;
				PngFile.GetUnCompressedData(filename, out totalImageSize, out fileHasAlpha, ref pixels, 0, false, false);
				CreateTexture2D(pixels, totalImageSize, ref textureHandle, Graphic.TextureFiltering);
				pixelFormatUsed = fileHasAlpha ? "RGBA" : "RGB";
			}
			else if (IsDdsTexture)
				pixelFormatUsed = LoadDds(filename, ref totalImageSize, ref textureHandle);
			else if (IsPvrTexture || IsEtcTexture || IsRgba4Texture)
				pixelFormatUsed = LoadPvr(filename, ref totalImageSize, ref textureHandle);
			else
				throw new NotSupportedException("Unable to load image " + filename + ": unknown file format");

			if (data.PixelSize == Size.Zero)
				data.SetImageMetaData(totalImageSize, data.BlendMode, data.UseInnerDrawArea, data.UV,
					data.InnerDrawArea, data.AnimationFrames, data.AnimationSpeed, data.AtlasName);
			return textureHandle;
		}

		private string LoadDds(string filename, ref Size totalImageSize, ref int textureHandle)
		{
			DdsFile.DdsInfo info;
			byte[] pixels = null;
			DxtCompressionType compression = DdsFile.GetCompressedData(filename, out info, ref pixels);
			totalImageSize = new Size(info.Width, info.Height);
			All format = compression == DxtCompressionType.Dxt1 ?
				(info.HasAlpha ? All.CompressedRgbaS3tcDxt1Ext : All.CompressedRgbS3tcDxt1Ext) :
				compression == DxtCompressionType.Dxt3 ? All.CompressedRgbaS3tcDxt3Angle :
				compression == DxtCompressionType.Dxt5 ? All.CompressedRgbaS3tcDxt5Angle :
				compression == DxtCompressionType.Atc ? All.AtcRgbAmd :
				compression == DxtCompressionType.AtcA ? All.AtcRgbaExplicitAlphaAmd :
				compression == DxtCompressionType.AtcI ? All.AtcRgbaInterpolatedAlphaAmd :
				info.HasAlpha ? All.Rgba : All.Rgb;
			int levels = Math.Max(1, info.NumberOfMipmaps);
			GL.GenTextures(1, ref textureHandle);
			GL.BindTexture(All.Texture2D, textureHandle);
			GL.PixelStore(All.UnpackAlignment, 1);
			bool isCompressed = compression != DxtCompressionType.None;
			Upload(0, format, isCompressed, info.Width, info.Height, pixels, 0, info.DataLength);
			// mipmapInfo holds the levels below the top one.
			for (int level = 1; level < levels; level++)
			{
				DdsFile.MipInfo mip = info.mipmapInfo[level - 1];
				Upload(level, format, isCompressed, mip.Width, mip.Height, pixels, mip.Offset, mip.DataLength);
			}
			SetFiltering(levels > 1);
			return format.ToString();
		}

		private string LoadPvr(string filename, ref Size totalImageSize, ref int textureHandle)
		{
			PvrFile.PvrInfo info;
			byte[] pixels;
			PvrFile.GetCompressedData(filename, out info, out pixels, 0, true);
			totalImageSize = new Size(info.Width, info.Height);
			bool isRgba4 = info.CompressionType == PvrCompressionType.RGBA4444;
			All format = isRgba4 ? All.Rgba :
				info.CompressionType == PvrCompressionType.ETC1 ? All.Etc1Rgb8Oes :
				info.CompressionType == PvrCompressionType.PVRTC4 ?
				(info.HasAlpha ? All.CompressedRgbaPvrtc4Bppv1Img : All.CompressedRgbPvrtc4Bppv1Img) :
				(info.HasAlpha ? All.CompressedRgbaPvrtc2Bppv1Img : All.CompressedRgbPvrtc2Bppv1Img);
			GL.GenTextures(1, ref textureHandle);
			GL.BindTexture(All.Texture2D, textureHandle);
			GL.PixelStore(All.UnpackAlignment, 1);
			int width = info.Width, height = info.Height, offset = 0;
			int levels = isRgba4 ? 1 : Math.Max(1, info.NumberOfMipmaps);
			for (int level = 0; level < levels; level++)
			{
				int length = isRgba4 ? info.DataLength : Math.Max(info.MinBlockWidth, width / info.BlockWidthInPixel) *
					Math.Max(info.MinBlockHeight, height / info.BlockHeightInPixel) * info.BlockSizeInByte;
				if (offset + length > pixels.Length)
					break;
				Upload(level, format, !isRgba4, width, height, pixels, offset, length);
				offset += length;
				width = Math.Max(1, width / 2);
				height = Math.Max(1, height / 2);
			}
			SetFiltering(levels > 1);
			return isRgba4 ? "RGBA4444" : format.ToString();
		}

		/// <summary>
		/// Uploads one level of the texture from length bytes at offset: compressed data as it is,
		/// RGB/RGBA as bytes and RGBA4444 as 16 bit pixels.
		/// </summary>
		private void Upload(int level, All format, bool isCompressed, int width, int height, byte[] pixels,
			int offset, int length)
		{
			GCHandle handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
			try
			{
				IntPtr levelData = handle.AddrOfPinnedObject() + offset;
				if (isCompressed)
					GL.CompressedTexImage2D(All.Texture2D, level, format, width, height, 0, length, levelData);
				else
					GL.TexImage2D(All.Texture2D, level, (int)format, width, height, 0, format,
						IsRgba4Texture ? All.UnsignedShort4444 : All.UnsignedByte, levelData);
			}
			finally
			{
				handle.Free();
			}
		}

		/// <summary>
		/// Clamps the bound texture and filters it as the graphic says, between its mip levels
		/// when it has them.
		/// </summary>
		private void SetFiltering(bool hasMipmaps)
		{
			bool linear = Graphic.TextureFiltering;
			int filter = (int)(linear ? All.Linear : All.Nearest);
			SetTextureParameters((int)All.ClampToEdge, filter,
				hasMipmaps && linear ? (int)All.LinearMipmapLinear : filter);
		}
		#endregion
	}
}
