using BralaVan.Dynamic;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace BralaVan
{
	/// <summary>
	/// The screen in the engine's quadratic space: the longer side of the resolution goes from 0
	/// to 1 and the shorter side is centred in 0 to 1, so 800x480 pixels show the area from
	/// (0, 0.2) to (1, 0.8). Also holds the matrices the cameras set for 3D rendering.
	/// </summary>
	public static class Screen
	{
		#region Variables
		public static Matrix ViewProjection3D = Matrix.Identity;
		public static Matrix ViewInverse = Matrix.Identity;
		public static Matrix AdditionalProjectionMatrix = Matrix.Identity;
		#endregion

		#region Properties
		/// <summary>
		/// Called when a camera changed the additional projection matrix.
		/// </summary>
		public static RunDelegate OnAdditionalProjectionMatrixChanged { get; set; }

		/// <summary>
		/// Width divided by height, set by CalculateAspectRatio.
		/// </summary>
		public static float AspectRatio { get; private set; }

		/// <summary>
		/// Colour the screen is cleared with each frame.
		/// </summary>
		public static Color BackgroundColor { get; set; }

		/// <summary>
		/// Width of the screen in pixels.
		/// </summary>
		public static float ActualWidth
		{
			get { return Settings.Resolution.Width; }
		}

		/// <summary>
		/// The visible part of quadratic space.
		/// </summary>
		public static Rectangle Area
		{
			get
			{
				float longSide = LongSide;
				if (longSide <= 0)
					return Rectangle.One;
				Size area = Settings.Resolution / longSide;
				return new Rectangle((1 - area.Width) / 2, (1 - area.Height) / 2, area.Width, area.Height);
			}
		}

		/// <summary>
		/// Pixels of the longer side of the resolution, which is 1 in quadratic space.
		/// </summary>
		private static float LongSide
		{
			get { return MathHelper.Max(Settings.Resolution.Width, Settings.Resolution.Height); }
		}
		#endregion

		#region Methods
		public static void CalculateAspectRatio()
		{
			Size resolution = Settings.Resolution;
			AspectRatio = resolution.Height > 0 ? resolution.Width / resolution.Height : 1;
		}

		/// <summary>
		/// Converts a position in pixels into quadratic space.
		/// </summary>
		public static Point ToQuadraticSpace(Point pixelPosition)
		{
			return Area.TopLeft + pixelPosition / LongSide;
		}

		/// <summary>
		/// Converts a size in pixels into quadratic space.
		/// </summary>
		public static Size ToQuadraticSpace(Size pixelSize)
		{
			return pixelSize / LongSide;
		}
		#endregion
	}
}
