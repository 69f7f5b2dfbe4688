using OpenTK.Graphics;

namespace Delta.Platforms.MonoDroid
{
	/// <summary>
	/// A GraphicsMode that also carries the OpenGL ES version and NVidia's coverage sampling
	/// (CSAA), which EGL on Android can ask for.
	/// </summary>
	public class EnhancedGraphicsMode : GraphicsMode
	{
		#region Properties
		public GraphicsContextFlags Flags { get; private set; }

		/// <summary>
		/// Major OpenGL ES version: 1, 2 or 3.
		/// </summary>
		public int ContextVersion { get; private set; }

		public int CoverageSamples { get; private set; }

		public int CoverageBuffers { get; private set; }

		/// <summary>
		/// True for NVidia's non-linear depth encoding.
		/// </summary>
		public bool DepthEncodingNonlinear { get; private set; }
		#endregion

		#region Constructors
		/// <summary>
		/// The wanted mode: multisampling uses one sample buffer and coverage sampling one coverage
		/// buffer when their sample count is above zero.
		/// </summary>
		public EnhancedGraphicsMode(GraphicsContextFlags flags, int contextVersion, ColorFormat color, int depth,
			int stencil, int samples, int coverageSamples, ColorFormat accum, bool depthEncodingNonlinear, bool stereo)
			: this(flags, contextVersion, color, depth, stencil, samples, samples > 0 ? 1 : 0, coverageSamples,
			coverageSamples > 0 ? 1 : 0, accum, depthEncodingNonlinear, stereo)
		{
		}

		/// <summary>
		/// A mode as an EGL config describes it, with its sample and coverage buffers.
		/// </summary>
		public EnhancedGraphicsMode(GraphicsContextFlags flags, int contextVersion, ColorFormat color, int depth,
			int stencil, int samples, int sampleBuffers, int coverageSamples, int coverageBuffers, ColorFormat accum,
			bool depthEncodingNonlinear, bool stereo)
			: base(color, depth, stencil, samples, accum, sampleBuffers, stereo)
		{
			Flags = flags;
			ContextVersion = contextVersion;
			CoverageSamples = coverageSamples;
			CoverageBuffers = coverageBuffers;
			DepthEncodingNonlinear = depthEncodingNonlinear;
		}
		#endregion

		public override string ToString()
		{
			return "EnhancedGraphicsMode(ES " + ContextVersion + ", " + base.ToString() + ", CoverageSamples=" +
				CoverageSamples + ", CoverageBuffers=" + CoverageBuffers + ")";
		}
	}
}
