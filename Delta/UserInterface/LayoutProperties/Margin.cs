using System;
using System.Globalization;

namespace Delta.UserInterface.LayoutProperties
{
	/// <summary>
	/// Space kept free on the four sides of an element or material, in design units (a fraction
	/// of BaseElement.DesignWidth) unless a caller scales it.
	/// </summary>
	public struct Margin
	{
		#region Variables
		public float Left;
		public float Top;
		public float Right;
		public float Bottom;
		#endregion

		#region Constructor
		public Margin(float setLeft, float setTop, float setRight, float setBottom)
		{
			Left = setLeft;
			Top = setTop;
			Right = setRight;
			Bottom = setBottom;
		}
		#endregion

		#region Operators
		public static Margin operator *(Margin margin, float factor)
		{
			return new Margin(margin.Left * factor, margin.Top * factor, margin.Right * factor,
				margin.Bottom * factor);
		}

		public static Margin operator /(Margin margin, float divisor)
		{
			return new Margin(margin.Left / divisor, margin.Top / divisor, margin.Right / divisor,
				margin.Bottom / divisor);
		}
		#endregion

		#region Methods
		/// <summary>
		/// "Left Top Right Bottom", separated by spaces, so a provider with a decimal comma still
		/// gives text Parse reads back.
		/// </summary>
		public string ToString(IFormatProvider provider)
		{
			return Left.ToString(provider) + " " + Top.ToString(provider) + " " + Right.ToString(provider) +
				" " + Bottom.ToString(provider);
		}

		public override string ToString()
		{
			return ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Reads what ToString writes; anything but four numbers throws FormatException.
		/// </summary>
		public static Margin Parse(string text, IFormatProvider provider)
		{
			string[] values = (text ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (values.Length != 4)
				throw new FormatException("A margin needs four values: '" + text + "'");
			return new Margin(float.Parse(values[0], provider), float.Parse(values[1], provider),
				float.Parse(values[2], provider), float.Parse(values[3], provider));
		}
		#endregion
	}
}
