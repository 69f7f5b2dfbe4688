/*
 * Checks the 2D and 3D maths value types: arithmetic, rotation in degrees, string and binary round
 * trips, and that Matrix transforms agree with Point.Rotate. Each expected value follows from a
 * small hand calculation.
 */
using System.IO;
using Delta.Utilities.Datatypes;
using Xunit;

namespace Delta.Tests
{
	/// <summary>
	/// The 2D value types Point and Size, and the maths types they rest on.
	/// </summary>
	public class DatatypesTests
	{
		[Fact]
		public void PointAndSizeArithmeticRotationStringsAndBinary()
		{
			Assert.Equal(new Point(9, 8.8f), new Point(5, 3) + new Point(4, 5.8f));
			Assert.Equal(new Size(1, 2), new Size(2, 4) * 0.5f);
			// The distance from (3, 4) to the origin is 5, compared to four decimals.
			Assert.Equal(5, Point.Distance(new Point(3, 4), Point.Zero), 4);
			Assert.Equal(new Point(2.5f, 5), Point.Lerp(Point.Zero, new Point(10, 20), 0.25f));
			// Degrees: a quarter turn takes (10, 20) to (-20, 10); (-1, 0) lies at 270.
			Assert.Equal(new Point(-20, 10), new Point(10, 20).Rotate(90));
			Assert.Equal(270, Point.GetRotation(new Point(-1, 0)), 3);

			var point = new Point(5, -3.25f);
			var size = new Size(1.5f, 2);
			Assert.Equal(point, Point.FromString(point.ToString()));
			Assert.Equal(point, Point.FromString(point.ToString("{", "}")));
			Assert.Equal(size, Size.FromString(size.ToString()));

			var stream = new MemoryStream();
			var writer = new BinaryWriter(stream);
			point.Save(writer);
			size.Save(writer);
			// Rewinds so the reader starts at the Point; the values must be read back in the order
			// they were written.
			stream.Position = 0;
			var reader = new BinaryReader(stream);
			Assert.Equal(point, new Point(reader));
			Assert.Equal(size, new Size(reader));
		}

		[Fact]
		public void MatrixMultiplyAndInvertMatchPointRotate()
		{
			// Point.Transform must turn the same way as Point.Rotate, then translate.
			var rotate = Matrix.CreateRotationZ(90);
			var move = Matrix.CreateTranslation(new Vector(5, 7, 0));
			var both = Matrix.Identity;
			Matrix.Multiply(ref rotate, ref move, ref both);
			// Rotate comes first in Multiply's arguments and is applied first: (10, 20) turns to
			// (-20, 10), then moves by (5, 7) to (-15, 17).
			Assert.Equal(new Point(10, 20).Rotate(90) + new Point(5, 7),
				Point.Transform(new Point(10, 20), both));

			// Inverting a matrix with no zero element and multiplying back gives Identity, also
			// with result aliasing an input.
			var matrix = new Matrix(2, 1, 3, 1, 1, 3, 1, 2, 3, 1, 4, 2, 1, 2, 2, 5);
			var inverse = Matrix.Identity;
			Matrix.Invert(ref matrix, ref inverse);
			Matrix.Multiply(ref matrix, ref inverse, ref inverse);
			float[] expected = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
			float[] actual = { inverse.M11, inverse.M12, inverse.M13, inverse.M14,
				inverse.M21, inverse.M22, inverse.M23, inverse.M24, inverse.M31, inverse.M32,
				inverse.M33, inverse.M34, inverse.M41, inverse.M42, inverse.M43, inverse.M44 };
			// Each element must match Identity to four decimals, since inversion leaves float
			// rounding.
			for (int index = 0; index < 16; index++)
				Assert.Equal(expected[index], actual[index], 4);
		}

		[Fact]
		public void VectorTransformTranslatesButTransformNormalDoesNot()
		{
			var matrix = Matrix.CreateRotationZ(90);
			matrix.Translation = new Vector(5, 0, 0);
			// UnitX turns to UnitY and then moves by the translation (5, 0, 0), giving (5, 1, 0);
			// TransformNormal leaves the translation out.
			Assert.Equal(new Vector(5, 1, 0), Vector.Transform(Vector.UnitX, matrix));
			Assert.Equal(Vector.UnitY, Vector.TransformNormal(Vector.UnitX, matrix));
		}

		[Fact]
		public void ColorStringAndBinaryRoundTrip()
		{
			// One third has no exact decimal form, and the parsed colour must still compare equal
			// with ==.
			var color = new Color(1f / 3, 0.2f, 0.6f, 0.4f);
			Assert.True(color == Color.FromString(color.ToString()));
			Assert.True(new Color(1, 0.5f, 0) == Color.FromString("1, 0.5, 0"));

			var stream = new MemoryStream();
			color.Save(new BinaryWriter(stream));
			stream.Position = 0;
			var loaded = new Color();
			loaded.Load(new BinaryReader(stream));
			Assert.True(color == loaded);
		}

		[Fact]
		public void RectangleCornersAndRotationAboutCenter()
		{
			// Position (1, 2) with width 4 and height 2 puts the bottom right at (5, 4) and the
			// centre at (3, 3).
			var rectangle = new Rectangle(1, 2, 4, 2);
			Assert.Equal(new Point(5, 4), rectangle.BottomRight);
			Assert.Equal(new Point(3, 3), rectangle.Center);

			// Corners come in outline order; a quarter turn about (3, 3) moves the top left
			// corner (1, 2) to (4, 1).
			var corners = new Point[4];
			rectangle.Rotate(90, corners);
			Assert.Equal(new Point(4, 1), corners[0]);
			// The bottom right corner (5, 4) lies (2, 1) from the centre; a quarter turn makes
			// that (-1, 2), so the corner lands at (2, 5).
			Assert.Equal(new Point(2, 5), corners[2]);
		}
	}
}
