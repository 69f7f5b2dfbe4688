using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Delta.Utilities.Datatypes
{
	/// <summary>
	/// A colour kept as four floats (red, green, blue, alpha, 0 to 1) but set through R, G and B
	/// as whole numbers 0 to 255, as image decoders produce them: R = 255 gives a RedFloat of 1.
	/// The float getters are what a shader uniform takes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[DebuggerDisplay("PreciseColor=({RedFloat}, {GreenFloat}, {BlueFloat}, {AlphaFloat})")]
	public struct PreciseColor
	{
		#region Fields
		private float red;
		private float green;
		private float blue;
		private float alpha;

		/// <summary>
		/// Marks a blend or emissive colour as "not given": every component is -1, which no
		/// real colour has, so the drawing code can tell it apart from black.
		/// </summary>
		public static readonly PreciseColor Unused = new PreciseColor(-1, -1, -1, -1);
		#endregion

		#region Properties
		/// <summary>
		/// Red 0 to 255; reading rounds to the nearest whole number.
		/// </summary>
		public int R
		{
			get { return (int)Math.Round(red * 255); }
			set { red = value / 255f; }
		}

		public int G
		{
			get { return (int)Math.Round(green * 255); }
			set { green = value / 255f; }
		}

		public int B
		{
			get { return (int)Math.Round(blue * 255); }
			set { blue = value / 255f; }
		}

		public float RedFloat
		{
			get { return red; }
		}

		public float GreenFloat
		{
			get { return green; }
		}

		public float BlueFloat
		{
			get { return blue; }
		}

		public float AlphaFloat
		{
			get { return alpha; }
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Opaque black; set R, G and B afterwards. (default(PreciseColor), as in a new array,
		/// is black with alpha 0.)
		/// </summary>
		public PreciseColor()
		{
			red = 0;
			green = 0;
			blue = 0;
			alpha = 1;
		}

		private PreciseColor(float setRed, float setGreen, float setBlue, float setAlpha)
		{
			red = setRed;
			green = setGreen;
			blue = setBlue;
			alpha = setAlpha;
		}
		#endregion
	}
}
