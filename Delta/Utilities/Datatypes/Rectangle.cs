using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Delta.Utilities.Datatypes
{
	/// <summary>
	/// An axis-aligned rectangle in screen space, where y grows downwards: Top is the smaller y
	/// and Bottom = Top + Height. Left at byte 0, Top at 4, Width at 8, Height at 12.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	[DebuggerDisplay("Rectangle=({Left}, {Top}, {Width}, {Height})")]
	public struct Rectangle
	{
		#region Fields
		[FieldOffset(0)] public float Left;
		[FieldOffset(4)] public float Top;
		[FieldOffset(8)] public float Width;
		[FieldOffset(12)] public float Height;

		/// <summary>
		/// (0, 0, 1, 1): the whole screen in quadratic space and the whole image in UVs.
		/// </summary>
		public static readonly Rectangle One = new Rectangle(0, 0, 1, 1);
		#endregion

		#region Properties
		/// <summary>
		/// The same as Left.
		/// </summary>
		public float X
		{
			get { return Left; }
		}

		/// <summary>
		/// The same as Top.
		/// </summary>
		public float Y
		{
			get { return Top; }
		}

		public float Right
		{
			get { return Left + Width; }
		}

		public float Bottom
		{
			get { return Top + Height; }
		}

		/// <summary>
		/// The top left corner (Left, Top).
		/// </summary>
		public Point Position
		{
			get { return new Point(Left, Top); }
		}

		/// <summary>
		/// Setting the size keeps the top left corner where it is.
		/// </summary>
		public Size Size
		{
			get { return new Size(Width, Height); }
			set
			{
				Width = value.Width;
				Height = value.Height;
			}
		}

		/// <summary>
		/// Setting the center moves the rectangle and keeps its size.
		/// </summary>
		public Point Center
		{
			get { return new Point(Left + Width * 0.5f, Top + Height * 0.5f); }
			set
			{
				Left = value.X - Width * 0.5f;
				Top = value.Y - Height * 0.5f;
			}
		}

		public Point TopLeft
		{
			get { return new Point(Left, Top); }
		}

		public Point TopRight
		{
			get { return new Point(Left + Width, Top); }
		}

		public Point BottomLeft
		{
			get { return new Point(Left, Top + Height); }
		}

		public Point BottomRight
		{
			get { return new Point(Left + Width, Top + Height); }
		}
		#endregion

		#region Constructors
		public Rectangle(float setLeft, float setTop, float setWidth, float setHeight)
			: this()
		{
			Left = setLeft;
			Top = setTop;
			Width = setWidth;
			Height = setHeight;
		}

		/// <summary>
		/// position is the top left corner.
		/// </summary>
		public Rectangle(Point position, Size size)
			: this(position.X, position.Y, size.Width, size.Height)
		{
		}
		#endregion

		#region Static methods
		/// <summary>
		/// The rectangle of the given size whose center is at center.
		/// </summary>
		public static Rectangle FromCenter(Point center, Size size)
		{
			return new Rectangle(center.X - size.Width * 0.5f, center.Y - size.Height * 0.5f,
				size.Width, size.Height);
		}

		/// <summary>
		/// Reads "left top width height" (Collada style, as the font glyph uv attribute stores
		/// pixels), separated by spaces or commas: "10 20 8 12". A null or empty string, or one
		/// with another number of values, gives an empty rectangle at (0, 0). A value that is
		/// no number throws FormatException.
		/// </summary>
		public static Rectangle FromColladaString(string rectangleString)
		{
			if (string.IsNullOrEmpty(rectangleString))
				return new Rectangle();

			string[] values = rectangleString.Split(new[] { ' ', ',' },
				StringSplitOptions.RemoveEmptyEntries);
			if (values.Length != 4)
				return new Rectangle();

			return new Rectangle(
				Convert.ToSingle(values[0], CultureInfo.InvariantCulture),
				Convert.ToSingle(values[1], CultureInfo.InvariantCulture),
				Convert.ToSingle(values[2], CultureInfo.InvariantCulture),
				Convert.ToSingle(values[3], CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Turns a pixel rectangle within a bitmap into UVs (0 to 1) by dividing by the bitmap
		/// size: (10, 20, 8, 12) in a 100x200 bitmap gives (0.1, 0.1, 0.08, 0.06).
		/// </summary>
		public static Rectangle BuildUVRectangle(Rectangle pixelRectangle, Size bitmapSize)
		{
			return new Rectangle(pixelRectangle.Left / bitmapSize.Width,
				pixelRectangle.Top / bitmapSize.Height,
				pixelRectangle.Width / bitmapSize.Width,
				pixelRectangle.Height / bitmapSize.Height);
		}
		#endregion

		#region Methods
		/// <summary>
		/// The part of this rectangle that innerArea describes relative to it, where (0, 0, 1, 1)
		/// is the whole rectangle: (0.25, 0, 0.5, 1) is its middle half horizontally.
		/// </summary>
		public Rectangle GetInnerRectangle(Rectangle innerArea)
		{
			return new Rectangle(Left + innerArea.Left * Width, Top + innerArea.Top * Height,
				innerArea.Width * Width, innerArea.Height * Height);
		}

		/// <summary>
		/// True if the point lies inside or on the border.
		/// </summary>
		public bool Intersects(Point position)
		{
			return Intersects(position, 0);
		}

		/// <summary>
		/// True if the point lies inside the rectangle grown by offset on every side, so a touch
		/// just beside a small control still hits it. A negative offset shrinks it.
		/// </summary>
		public bool Intersects(Point position, float offset)
		{
			return position.X >= Left - offset && position.X <= Right + offset &&
				position.Y >= Top - offset && position.Y <= Bottom + offset;
		}

		/// <summary>
		/// Fills corners with the four corners rotated by angle DEGREES about the center, in
		/// outline order: top left, top right, bottom right, bottom left. The rotation turns the
		/// same way Point.Rotate does (with y down, positive angles turn clockwise on screen).
		/// </summary>
		public void Rotate(float angle, Point[] corners)
		{
			Rotate(angle, corners, Center);
		}

		/// <summary>
		/// As above, about the given center instead of the rectangle's own.
		/// </summary>
		public void Rotate(float angle, Point[] corners, Point center)
		{
			corners[0] = TopLeft;
			corners[1] = TopRight;
			corners[2] = BottomRight;
			corners[3] = BottomLeft;
			if (angle == 0)
				return;

			for (int index = 0; index < 4; index++)
				corners[index] = (corners[index] - center).Rotate(angle) + center;
		}
		#endregion
	}
}
