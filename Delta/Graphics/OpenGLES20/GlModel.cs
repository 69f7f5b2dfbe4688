/*
 * Gathers OpenGL ES extension token values into uint-backed enums whose members only name numbers;
 * nothing here holds state, calls GL or needs a call order. A member reaches GL by casting it to
 * the integer a raw call takes, and every value shown is below 2^31, so a conversion to int keeps
 * it unchanged. Several numbers repeat across enums, and one repeats inside a single enum.
 */
using OpenTK;
using OpenTK.Graphics.ES20;

namespace Delta.Graphics.OpenGLES20
{
	/// <summary>
	///   Defines the different alpha test functions
	/// </summary>
	public enum AmdAlphaTest : uint
	{
		AlphaTestAmd = 0x0BC0,
		AlphaTestFuncAmd = 0x0BC1,
		AlphaTestRefAmd = 0x0BC2
	}
	/// <summary>
	///   Defines the saturated fog mode.
	/// </summary>
	public enum AmdFogBlend : uint
	{
		FogColorAmd = 0x0B66
	}
	/// <summary>
	///   Defines the different logical operations.
	/// </summary>
	public enum AmdLogicOp : uint
	{
		/// <summary>
		/// Members are listed by name, not value: the sixteen operations fill 0x1500 (ClearAmd) to
		/// 0x150F (SetAmd) with no gaps, while ColorLogicOpAmd, LogicOpModeAmd and
		/// TextureCompressionHint sit outside that run.
		/// </summary>
		AndAmd = 0x1501,
		AndInvertedAmd = 0x1504,
		AndReverseAmd = 0x1502,
		ClearAmd = 0x1500,
		ColorLogicOpAmd = 0x0BF2,
		CopyAmd = 0x1503,
		CopyInvertedAmd = 0x150C,
		EquivAmd = 0x1509,
		InvertAmd = 0x150A,
		LogicOpModeAmd = 0x0BF0,
		NandAmd = 0x150E,
		NoopAmd = 0x1505,
		NorAmd = 0x1508,
		OrAmd = 0x1507,
		OrInvertedAmd = 0x150D,
		OrReverseAmd = 0x150B,
		SetAmd = 0x150F,
		TextureCompressionHint = 0x84EF,
		XorAmd = 0x1506
	}
	/// <summary>
	///   Defines the different kinds of hardware counters provided by the AMD performance monitor.
	/// </summary>
	public enum AmdPerformanceMonitor : uint
	{
		/// <summary>
		/// Seven members fill 0x8BC0 to 0x8BC6 with no gaps.
		/// </summary>
		CounterRangeAmd = 0x8BC1,
		CounterTypeAmd = 0x8BC0,
		PercentageAmd = 0x8BC3,
		PerfmonResultAmd = 0x8BC6,
		PerfmonResultAvailableAmd = 0x8BC4,
		PerfmonResultSizeAmd = 0x8BC5,
		UnsignedInt64Amd = 0x8BC2
	}
    /// <summary>
    ///   [GLES1.0] Framebuffer operations for GL_ANGLE_framebuffer_blit. 
    /// </summary>
	public enum AngleFramebufferBlit : uint
	{
		/// <summary>
		/// These match the Apple members of the same name stem, for example DrawFramebufferAngle
		/// and DrawFramebufferApple are both 0x8CA9, so casting either gives the same GL integer.
		/// </summary>
		DrawFramebufferAngle = 0x8CA9,
		DrawFramebufferBindingAngle = 0x8CA6,
		ReadFramebufferAngle = 0x8CA8,
		ReadFramebufferBindingAngle = 0x8CAA
	}
    /// <summary>
    ///   [GLES1.0] Enums for GL_ANGLE_framebuffer_multisample.
    /// </summary>
	public enum AngleFramebufferMultisample : uint
	{
		/// <summary>
		/// Written in decimal: 36182U is 0x8D56 and 36183U is 0x8D57, the same numbers as
		/// FramebufferIncompleteMultisampleApple and MaxSamplesApple.
		/// </summary>
		FramebufferIncompleteMultisampleAngle = 36182U,
		MaxSamplesAngle = 36183U,
		RenderbufferSamplesAngle = 0x8CAB
	}
    /// <summary>
    ///   [GLES1.0] Special token to enable query GL_NVIDIA_platform_binary.
    /// </summary>
	public enum Apientryp : uint
	{
		Multisample = 0x809D,
		NvidiaPlatformBinaryNv = 0x890B
	}
    /// <summary>
    ///   [GLES1.0] Enums for the APPLE_framebuffer_multisample GL extension.
    /// </summary>
	public enum AppleFramebufferMultisample : uint
	{
		DrawFramebufferApple = 0x8CA9,
		DrawFramebufferBindingApple = 0x8CA6,
		FramebufferIncompleteMultisampleApple = 0x8D56u,
		MaxSamplesApple = 0x8D57u,
		ReadFramebufferApple = 0x8CA8,
		ReadFramebufferBindingApple = 0x8CAA,
		RenderbufferSamplesApple = 0x8CAB
	}
    /// <summary>
    ///   Provided by EXT_discard_framebuffer.
    /// </summary>
	public enum ExtDiscardFramebuffer : uint
	{
		ColorExt = 0x1800,
		DepthExt = 0x1801,
		StencilExt = 0x1802
	}
    /// <summary>
    ///   Provided by GL_EXT_texture_array.
    /// </summary>
	public enum ExtTextureArray : uint
	{
		/// <summary>
		/// Shares 0x8CD4 with FramebufferAttachmentTexture3dZoffsetOes; as members of different
		/// enum types they compare equal only after a cast.
		/// </summary>
		FramebufferAttachmentTextureLayerExt = 0x8CD4,
		MaxArrayTextureLayersExt = 0x88FF,
		Sampler2dArrayExt = 0x8DC1,
		Texture2dArrayExt = 0x8C1A,
		TextureBinding2dArrayExt = 0x8C1D
	}
    /// <summary>
    ///   Provided by GL_IMG_multisampled_render_to_texture.
    /// </summary>
	public enum ImgMultisampledRenderToTexture : uint
	{
		/// <summary>
		/// Hex and decimal mix here: 37171U is 0x9133 and 37174U is 0x9136, so the four members run
		/// 0x9133 to 0x9136 with RenderbufferSamplesImg lowest.
		/// </summary>
		FramebufferIncompleteMultisampleImg = 0x9134,
		MaxSamplesImg = 0x9135,
		RenderbufferSamplesImg = 37171U,
		TextureSamplesImg = 37174U
	}
    /// <summary>
    ///   Provided by GL_NV_coverage_sample.
    /// </summary>
	public enum NvCoverageSample : uint
	{
		/// <summary>
		/// Apart from CoverageBufferBitNv, the decimals 36560U to 36567U are 0x8ED0 to 0x8ED7, one
		/// per member; CoverageComponentNv is 0x8ED0 and CoverageAutomaticNv 0x8ED7.
		/// </summary>
		CoverageAllFragmentsNv = 36565U,
		CoverageAttachmentNv = 36562U,
		CoverageAutomaticNv = 36567U,
		/// <summary>
		/// 32768U is 0x8000, a single bit (1 &lt;&lt; 15) rather than a token in the run, so it
		/// combines with other mask bits by OR instead of standing alone.
		/// </summary>
		CoverageBufferBitNv = 32768U,
		CoverageBuffersNv = 36563U,
		CoverageComponent4Nv = 36561U,
		CoverageComponentNv = 36560U,
        /// <summary>
        ///   [GL_NV_coverage_sample] Original was GL_COVERAGE_EDGE_FRAGMENTS_NV = 0x8ED6
        /// </summary>
		CoverageEdgeFragmentsNv = 36566U,
		CoverageSamplesNv = 36564U
	}
    /// <summary>
    ///   Provided by GL_NV_path_rendering.
    /// </summary>
	public enum NvDrawPath : uint
	{
		CapButtNv = 0x8EF4,
		CapRoundNv = 0x8EF5,
		CapSquareNv = 0x8EF6,
		CapTriangleNv = 0x8EF7,
		CloseFillNv = 0x22,
		CloseNv = 0x21,
		CubicBezierToNv = 0x03,
		EvenOddNv = 0x8EF0,
		FillPathNv = 0x8F18,
		FillRuleNv = 0x8ED9,
		JoinBevelNv = 0x8EFE,
		JoinClippedMiterNv = 0x8EFF,
		JoinMiterNv = 0x8EFC,
		JoinRoundNv = 0x8EFD,
		LineToNv = 0x01,
		MatrixPathCoord0Nv = 0x8F08,
		MatrixPathCoord1Nv = 0x8F09,
		MatrixPathCoord2Nv = 0x8F0A,
		MatrixPathCoord3Nv = 0x8F0B,
		MatrixPathToClipNv = 0x8F04,
		MatrixStrokeToPathNv = 0x8F05,
		/// <summary>
		/// At 0, MoveToNv is default(NvDrawPath), so an unset field of this type reads as MoveToNv;
		/// MoveToNv, LineToNv, QuadraticBezierToNv and CubicBezierToNv take 0 to 3, far below the
		/// 0x8Exx and 0x8Fxx tokens.
		/// </summary>
		MoveToNv = 0x00,
		NonZeroNv = 0x8EF1,
		PathQualityNv = 0x8ED8,
		QuadraticBezierToNv = 0x02,
		StartMarkerNv = 0x0020,
		/// <summary>
		/// Each cap index N appears twice: StrokeCapNNv is 0x40 + N and StrokeCapNStyleNv is 0x8EE0
		/// + N, so index 2 gives 0x42 and 0x8EE2.
		/// </summary>
		StrokeCap0Nv = 0x0040,
		StrokeCap0StyleNv = 0x8EE0,
		StrokeCap1Nv = 0x0041,
		StrokeCap1StyleNv = 0x8EE1,
		StrokeCap2Nv = 0x0042,
		StrokeCap2StyleNv = 0x8EE2,
		StrokeCap3Nv = 0x0043,
		StrokeCap3StyleNv = 0x8EE3,
		StrokeJoinStyleNv = 0x8EE8,
		StrokeMiterLimitNv = 0x8EE9,
		StrokePathNv = 0x8F19
	}
    /// <summary>
    ///   Provided by GL_NV_fence.
    /// </summary>
	public enum NvFence : uint
	{
		AllCompletedNv = 0x84F2,
		FenceConditionNv = 0x84F4,
		FenceStatusNv = 0x84F3
	}
    /// <summary>
    ///   Provided by GL_NV_framebuffer_vertex_attrib_array.
    /// </summary>
	public enum NvFramebufferVertexAttribArray : uint
	{
		FramebufferAttachableNv = 0x852A,
		FramebufferAttachmentVertexAttribArrayHeightNv = 0x8532,
		FramebufferAttachmentVertexAttribArrayNormalizedNv = 0x852E,
		FramebufferAttachmentVertexAttribArrayOffsetNv = 0x852F,
		FramebufferAttachmentVertexAttribArraySizeNv = 0x852C,
		FramebufferAttachmentVertexAttribArrayStrideNv = 0x8531,
		FramebufferAttachmentVertexAttribArrayTypeNv = 0x852D,
		FramebufferAttachmentVertexAttribArrayWidthNv = 0x8530,
		VertexAttribArrayNv = 0x852B
	}
    /// <summary>
    ///   Provided by GL_NV_get_tex_image.
    /// </summary>
	public enum NvGetTexImage : uint
	{
		TextureAlphaSizeNv = 0x805F,
		TextureBlueSizeNv = 0x805E,
		TextureBorderNv = 0x1005,
		TextureComponentsNv = 0x1003,
		TextureCompressedImageSizeNv = 0x86A0,
		TextureCompressedNv = 0x86A1,
		TextureDepthNv = 0x8071,
		TextureDepthSizeNv = 0x884A,
		TextureGreenSizeNv = 0x805D,
		TextureHeightNv = 0x1001,
		TextureIntensitySizeNv = 0x8061,
		/// <summary>
		/// Shares 0x1003 with TextureComponentsNv; with two names on one value, Enum.ToString may
		/// return either name, so compare values, not names.
		/// </summary>
		TextureInternalFormatNv = 0x1003,
		TextureLuminanceSizeNv = 0x8060,
		TextureRedSizeNv = 0x805C,
		TextureWidthNv = 0x1000
	}
    /// <summary>
    ///   Provided by GL_NV_read_buffer.
    /// </summary>
	public enum NvReadBuffer : uint
	{
		FramebufferIncompleteReadBufferNv = 0x8CDC,
		ReadBufferNv = 0x0C02
	}
    /// <summary>
    ///   Provided by GL_OES_get_program_binary.
    /// </summary>
	public enum OesGetProgramBinary : uint
	{
		NumProgramBinaryFormatsOes = 0x87FE,
		ProgramBinaryFormatsOes = 0x87FF,
		ProgramBinaryLengthOes = 0x8741
	}
    /// <summary>
    ///   Provided by GL_OES_mapbuffer.
    /// </summary>
	public enum OesMapbuffer : uint
	{
		BufferAccessOes = 0x88BB,
		BufferMappedOes = 0x88BC,
		BufferMapPointerOes = 0x88BD,
        /// <summary>
        ///   [GL_OES_mapbuffer] Original was GL_WRITE_ONLY = 0x88B9
        /// </summary>
		WriteOnlyOes = 0x88B9
	}
    /// <summary>
    ///   Provided by GL_OES_texture_3D.
    /// </summary>
	public enum OesTexture3d : uint
	{
		FramebufferAttachmentTexture3dZoffsetOes = 0x8CD4,
		Max3dTextureSizeOes = 0x8073,
		Sampler3dOes = 0x8B5F,
		Texture3dOes = 0x806F,
		TextureBinding3dOes = 0x806A,
		TextureWrapROes = 0x8072
	}
    /// <summary>
    ///   Provided by GL_QCOM_extended_get.
    /// </summary>
	public enum QcomExtendedGet : uint
	{
		/// <summary>
		/// The eleven members fill 0x8BD2 (TextureWidthQcom) to 0x8BDC (StateRestore) with no gaps;
		/// AllQcom at 0x8BDA sits between texture tokens by value.
		/// </summary>
		StateRestore = 0x8BDC,
		TextureDepthQcom = 0x8BD4,
		TextureFormatQcom = 0x8BD6,
		TextureHeightQcom = 0x8BD3,
		TextureImageValidQcom = 0x8BD8,
		TextureInternalFormatQcom = 0x8BD5,
		TextureNumLevelsQcom = 0x8BD9,
		TextureObjectValidQcom = 0x8BDB,
		AllQcom = 0x8BDA,
		TextureTypeQcom = 0x8BD7,
		TextureWidthQcom = 0x8BD2
	}
    /// <summary>
    ///   Provided by GL_QCOM_memory_extension.
    /// </summary>
	public enum QcomMemoryExtension : uint
	{
		/// <summary>
		/// The twelve members fill 0x8FA4 to 0x8FAF with no gaps, listed by name rather than value.
		/// </summary>
		AllUsageQcom = 0x8FAF,
		ClientVertexArrayQcom = 0x8FAA,
		EglUsageQcom = 0x8FAC,
		G2dUsageQcom = 0x8FAD,
		HeapmemTotalAvailableQcom = 0x8FA8,
		HeapmemUsedThisProcessQcom = 0x8FA9,
		OtherGlUsageQcom = 0x8FAB,
		OtherUsageQcom = 0x8FAE,
		VmemLargestContiguousBlockRemainingQcom = 0x8FA7,
		VmemTotalAvailableQcom = 0x8FA4,
		VmemUsedAllProcessesQcom = 0x8FA6,
		VmemUsedThisProcessQcom = 0x8FA5
	}
}
