/*
 * A two-component float vector used for positions, directions and offsets, held as two 4-byte
 * floats at fixed offsets. Operators build new points component by component. Equals and
 * NearlyEquals compare within a tolerance, while == and != compare exactly. Normalize underlies
 * Resize and the normalizing GetRotation, and GetUnitCirclePosition and GetRotation are inverse to
 * each other, with 0 degrees pointing at negative Y. ToString/FromString and Save/Load convert to
 * text and to an 8-byte binary form, and Size converts to Point implicitly.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Delta.Utilities.Helpers;
using Delta.Utilities.Testing;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace Delta.Utilities.Datatypes
{
    /// <summary>
    /// Explicit layout pins X at byte 0 and Y at byte 4, so the struct is exactly 8 bytes, which
    /// matches DataSize and the SizeOf test.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DebuggerDisplay("Point=({X}, {Y})")]
    public struct Point : ISaveBinary, IEquatable<Point>
    {
        [FieldOffset(0)] public float X;
        [FieldOffset(4)] public float Y;

        /// <summary>
        /// Property grids list only properties, not fields, so these wrappers are what
        /// ExpandableObjectConverter shows and edits.
        /// </summary>
        [DisplayName("X")]
        [Browsable(true)]
        public float XProperty
        {
            get { return X; }
            set { X = value; }
        }

        [DisplayName("Y")]
        [Browsable(true)]
        public float YProperty
        {
            get { return Y; }
            set { Y = value;}
        }

        /// <summary>
        /// Hidden from the grid because it is derived from X and Y and cannot be set.
        /// </summary>
        [Browsable(false)]
        public float Length
        {
            get { return MathHelper.Sqrt((X * X) + (Y * Y)); }
        }

        [Browsable(false)] public float LengthSquared
        {
            get { return (X * X) + (Y * Y); }
        }

        /// <summary>
        /// Invalid is just (-1, -1), and nothing in this struct treats it specially. A real point
        /// at those coordinates compares equal to it.
        /// </summary>
        public static readonly Point Invalid = new Point(-1, -1);
        public static readonly Point Zero = new Point(0);
        public static readonly Point Half = new Point(0.5f);
        public static readonly Point One = new Point(1);
        public static readonly Point UnitX = new Point(1f, 0f);
        public static readonly Point UnitY = new Point(0f, 1f);

        /// <summary>
        /// Two floats of 4 bytes each, the same amount that Save writes and Load reads.
        /// </summary>
        public const int DataSize = 2 * 4;

        #region Constructors

        public Point(float setValue)
            : this(setValue, setValue)
        {
        }

        /// <summary>
        /// Calling this() zero-initialises the struct first, which C# requires before a struct
        /// constructor can assign its fields.
        /// </summary>
        public Point(float setX, float setY)
            : this()
        {
            X = setX;
            Y = setY;
        }

        public Point(Vector fromVector)
            : this()
        {
            X = fromVector.X;
            Y = fromVector.Y;
        }

        /// <summary>
        /// Consumes the next 8 bytes of the stream through Load, so the reader must be positioned
        /// at a saved X.
        /// </summary>
        public Point(BinaryReader reader)
            : this()
        {
            Load(reader);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Keeps X and offsets Y: (1, 2).CloneX(3) gives (1, 5). CloneY does the reverse and
        /// offsets X.
        /// </summary>
        public Point CloneX(float setOffsetOfY)
        {
            return new Point(X, Y + setOffsetOfY);
        }

        public Point CloneY(float setOffsetOfX)
        {
            return new Point(X + setOffsetOfX, Y);
        }


        #endregion
        
        #region Operators & Opertators Methods
        public static Point operator -(Point value)
        {
            return new Point(-value.X, -value.Y);
        }

        /// <summary>
        /// Exact float comparison, unlike Equals. (1, 2) == (1.00005f, 2) is false, yet Equals
        /// returns true for the same pair.
        /// </summary>
        public static bool operator ==(Point value1, Point value2)
        {
            return value1.X == value2.X && value1.Y == value2.Y;
        }

        public static bool operator !=(Point value1, Point value2)
        {
            return value1.X != value2.X || value1.Y != value2.Y;
        }

        public static Point operator +(Point value1, Point value2)
        {
            return new Point(value1.X + value2.X, value1.Y + value2.Y);
        }

        public static Point operator -(Point value1, Point value2)
        {
            return new Point(value1.X - value2.X, value1.Y - value2.Y);
        }

        /// <summary>
        /// Multiplies component by component, not a dot product: (2, 4) * (1, 0.5) = (2, 2).
        /// </summary>
        public static Point operator *(Point value1, Point value2)
        {
            return new Point(value1.X*value2.X, value1.Y*value2.Y);
        }

        public static Point operator *(Point value, float scaleFactor)
        {
            return new Point(value.X * scaleFactor, value.Y * scaleFactor);
        }

        public static Point operator *(float scaleFactor, Point value)
        {
            return new Point(value.X * scaleFactor, value.Y * scaleFactor);
        }

        /// <summary>
        /// Float division never throws, so a zero divisor yields infinities or NaN.
        /// </summary>
        public static Point operator /(Point value, float divisor)
        {
            return new Point(value.X / divisor, value.Y / divisor);
        }

        /// <summary>
        /// Takes the reciprocal per axis, scaled by divisor: 1 / (10, 25) = (0.1, 0.04).
        /// </summary>
        public static Point operator /(float divisor, Point value)
        {
            return new Point(divisor / value.X, divisor / value.Y);
        }

        public static implicit operator Point(Size anySize)
        {
            return new Point(anySize.Width, anySize.Height);
        }

        /// <summary>
        /// Each axis may differ by at most 0.0001, with both ends inclusive. For (2, 3), the point
        /// (2.0001, 2.9999) is equal and (2.0002, 3) is not.
        /// </summary>
        public bool Equals(Point other)
        {
            return (this.X - 0.0001f <= other.X && this.X + 0.0001f >= other.X) && 
                (this.Y - 0.0001f <= other.Y && this.Y + 0.0001f >= other.Y);
        }

        public override bool Equals(object obj)
        {
            // For a non-Point argument it falls back to ValueType.Equals, which returns false for
            // null or for a different type.
            return obj is Point ? Equals((Point)obj) : base.Equals(obj);
        }

        /// <summary>
        /// Checks the equation with a custom epsilon variable.
        /// </summary>
        /// <param name="other">The other point.</param>
        /// <param name="epsilon">The epsilon.</param>
        /// <returns>Returns true if the two points are nearly equal.</returns>
        public bool NearlyEquals(Point other, float epsilon)
        {
            // Same inclusive window test as Equals, but with the caller's epsilon. A negative
            // epsilon makes every comparison false.
            return (this.X - epsilon <= other.X && this.X + epsilon >= other.X) && 
                (this.Y - epsilon <= other.Y && this.Y + epsilon >= other.Y);
        }

        public override int GetHashCode()
        {
            // XOR is symmetric, so (a, b) and (b, a) get the same hash.
            return X.GetHashCode() ^ Y.GetHashCode();
        }

        public static Point Normalize(Point anyPoint)
        {
            var lengthSquared = anyPoint.LengthSquared;
            // A zero-length point is returned unchanged, which avoids dividing by zero. Resize and
            // GetRotation therefore pass a zero point through as is.
            if (lengthSquared == 0) return anyPoint;

            // Example: (13, 0) has lengthSquared 169, so factor = 1/13 and the result is (1, 0).
            var factor = 1/MathHelper.Sqrt(lengthSquared);
            return new Point(anyPoint.X*factor, anyPoint.Y*factor);
        }

        public Point Resize(float length)
        {
            // Scales to the requested length: (3, 4).Resize(10) normalizes to (0.6, 0.8) and gives
            // (6, 8).
            return Normalize(this) * length;
        }

        public static float Dot(Point value1, Point value2)
        {
            return value1.X * value2.X + value1.Y * value2.Y;
        }

        /// <summary>
        /// The ref/out overloads take the struct by reference instead of by value.
        /// </summary>
        public static void Dot(ref Point value1, ref Point value2, out float result)
        {
            result = value1.X * value2.X + value1.Y * value2.Y;
        }

        public static float Distance(Point value1, Point value2)
        {
            float squaredDistance;
            // Distance is the square root of DistanceSquared: (2, 0) to (0, 0) gives 4, then 2.
            DistanceSquared(ref value1, ref value2, out squaredDistance);
            return MathHelper.Sqrt(squaredDistance);
        }

        public static void Distance(ref Point value1, ref Point value2, out float result)
        {
            DistanceSquared(ref value1, ref value2, out result);
            result = MathHelper.Sqrt(result);
        }

        public static float DistanceSquared(Point value1, Point value2)
        {
            float result;
            DistanceSquared(ref value1, ref value2, out result);
            return result;
        }

        public static void DistanceSquared(ref Point value1, ref Point value2, out float result)
        {
            result = (value1.X - value2.X) * (value1.X - value2.X)
                        + (value1.Y - value2.Y) * (value1.Y - value2.Y);
        }

        public static Point Transform(Point position, Matrix matrix)
        {
            // Using position as both input and output is fine, because the callee builds the full
            // result before it assigns it.
            Transform(ref position, ref matrix, out position);
            return position;
        }

        public static void Transform(ref Point position, ref Matrix matrix, out Point result)
        {
            // Treats the point as a row vector (x, y, 0, 1). Only M11, M12, M21, M22 and the
            // translation entries M41, M42 take part, so Z-related entries have no effect.
            result = new Point((position.X * matrix.M11) + (position.Y * matrix.M21) + matrix.M41,
                               (position.X * matrix.M12) + (position.Y * matrix.M22) + matrix.M42);
        }

        public static Point TransformNormal(Point normal, Matrix matrix)
        {
            TransformNormal(ref normal, ref matrix, out normal);
            return normal;
        }

        public static void TransformNormal(ref Point normal, ref Matrix matrix, out Point result)
        {
            // Same as Transform without M41/M42, so translation does not move a direction vector.
            result = new Point((normal.X * matrix.M11) + (normal.Y * matrix.M21), (normal.X * matrix.M12) + (normal.Y * matrix.M22));
        }

        public static Point ComputeNormal(Point vector2D)
        {
            // Swaps the axes and negates the new X, giving a perpendicular of equal length: (1, 0)
            // becomes (0, 1).
            return new Point(-vector2D.Y, vector2D.X);
        }

        public static Point Lerp(Point value1, Point value2, float amount)
        {
            // Interpolates each axis through MathHelper.Lerp. The tests expect amount 1 to return
            // value2.
            return new Point(MathHelper.Lerp(value1.X, value2.X, amount),
                             MathHelper.Lerp(value1.Y, value2.Y, amount));
        }

        public static void Lerp(ref Point value1, ref Point value2, float amount, out Point result)
        {
            result = new Point(MathHelper.Lerp(value1.X, value2.X, amount),
                               MathHelper.Lerp(value1.Y, value2.Y, amount));
        }

        public static Point Min(Point value1, Point value2)
        {
            return new Point(MathHelper.Min(value1.X, value2.X), MathHelper.Min(value1.Y, value2.Y));
        }

        public static Point Max(Point value1, Point value2)
        {
            return new Point(MathHelper.Max(value1.X, value2.X), MathHelper.Max(value1.Y, value2.Y));
        }

        public static Point Clamp(Point value, Point min, Point max)
        {
            // Clamps each axis on its own, against the matching axis of min and max.
            return new Point(MathHelper.Clamp(value.X, min.X, max.X), MathHelper.Clamp(value.Y, min.Y, max.Y));
        }

        public Point Rotate(float angle)
        {
            // The tests pass degrees here: Rotate(90) turns (10, 20) into (-20, 10). Both trig
            // values use -angle.
            var sin = MathHelper.Sin(-angle);
            var cos = MathHelper.Cos(-angle);

            // The new X goes into a temporary because the next line still needs the old X to
            // compute Y.
            var x = (X * cos) + (Y * sin);
            Y = -X * sin + Y * cos;
            X = x;
            // Rotate changes this point and also returns it. Called on a static readonly field
            // such as Point.UnitX, it changes only a temporary copy, though the returned value is
            // still rotated.
            return this;
        }

        public override string ToString()
        {
            return ToString("(", ")");
        }

        public string ToString(string openBrace, string closeBrace)
        {
            // Always four decimals with '.' as the separator, whatever the current culture: (5,
            // 3.5) gives "(5.0000, 3.5000)".
            return openBrace + X.ToString("0.0000", CultureInfo.InvariantCulture) + ", " + Y.ToString("0.0000", CultureInfo.InvariantCulture) + closeBrace;
        }

        /// <summary>
        /// Only "(", ")", "{" and "}" are stripped before splitting on commas and spaces.
        /// "(5, 3.5)", "{5, 3.5}", "5 3.5" and "5, 3.5" all parse. A non-number token throws
        /// FormatException, and a null string throws on Replace.
        /// </summary>
        public static Point FromString(string pointString)
        {
            pointString = pointString.Replace("(", "");
            pointString = pointString.Replace(")", "");
            pointString = pointString.Replace("{", "");
            pointString = pointString.Replace("}", "");

            // RemoveEmptyEntries turns "5, 3.5" into exactly two tokens, instead of leaving an
            // empty token between the comma and the space.
            string[] coords = pointString.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (coords.Length == 2)
            {
                var pointX = Convert.ToSingle(coords[0], CultureInfo.InvariantCulture);
                var pointY = Convert.ToSingle(coords[1], CultureInfo.InvariantCulture);
                return new Point(pointX, pointY);
            }
            
            // Any token count other than two, such as "1 2 3", returns Zero instead of throwing.
            return Point.Zero;
        }

        /// <summary>
        /// Checks if the point is inside the rectancle
        /// </summary>
        /// <param name="point">The point</param>
        /// <param name="rect">The rectancle</param>
        /// <returns>true if the point is inside the rectangle, false otherwise</returns>
        public static bool IsPointInside(ref Point point, ref Rectangle rect)
        {
            // All four edges are inclusive, so a point lying exactly on Right or Bottom counts as
            // inside.
            return (point.X >= rect.Left && point.X <= rect.Right) && (point.Y >= rect.Top && point.Y <= rect.Bottom);
        }

        /// <summary>
        /// Checks if a circle is inside the rectangle.  This only returns true or false, useful if
        /// you don't need an intersection value.
        /// </summary>
        /// <returns>true if the circle is inside the rectangle, false otherwise</returns>
        public static bool IsCircleInside(ref Point centerPoint, float radius, ref Rectangle rect)
        {
            // Compares the circle's bounding square with the rectangle, so any overlap or touch
            // returns true. For example, center X -1 with radius 2 against Left 0 passes, because
            // -1 + 2 >= 0.
            return (centerPoint.X + radius >= rect.Left) && (centerPoint.X - radius <= rect.Right)
                   && (centerPoint.Y + radius >= rect.Top) && (centerPoint.Y - radius <= rect.Bottom);
        }

        /// <summary>
        /// Returns a random point. X and Y will be between 0 and 1.
        /// </summary>
        public static Point GetRandomPoint()
        {
            return GetRandomPoint(0, 1);
        }
        /// <summary>
        /// Returns a random point. X and Y will be between minValue and maxValue.
        /// </summary>
        /// <param name="minValue">The min value.</param>
        /// <param name="maxValue">The max value.</param>
        public static Point GetRandomPoint(float minValue, float maxValue)
        {
            // Each axis is drawn independently from the same range.
            return new Point(RandomHelper.RandomFloat(minValue, maxValue),
                             RandomHelper.RandomFloat(minValue, maxValue));
        }

        /// <summary>
        /// This method will return point inside the unit circle by the given angle.
        /// It is useful to calculate a point on a circle and where x or y must not be zero
        /// </summary>
        /// <param name="degreeValue">The degree value.</param>
        /// <returns>A point inside the unit circle</returns>
        public static Point GetUnitCirclePosition(float degreeValue)
        {
            // In degrees, 0 gives (0, -1) and 90 gives (1, 0), the same directions that
            // GetRotation maps back to 0 and 90.
            return new Point(MathHelper.Sin(degreeValue), -MathHelper.Cos(degreeValue));
        }

        /// <summary>
        /// Returns the rotation from the specified unit circle position.
        /// </summary>
        /// <param name="unitCirclePosition">The position on a unit circle.</param>
        /// <param name="isNormalizationNeeded">if set to <c>true</c> [is normalization needed].</param>
        /// <returns>The rotation in degrees.</returns>
        public static float GetRotation(Point unitCirclePosition, bool isNormalizationNeeded)
        {
            if (isNormalizationNeeded)
                unitCirclePosition = Normalize(unitCirclePosition);
            //The unitCirclePosition vector need to be normalized to make sure the rotation is correct.
            float returnValue = MathHelper.Atan(unitCirclePosition.X, -unitCirclePosition.Y);
            // Atan returns a negative angle for points left of the Y axis. Adding 360 moves it
            // into 0 to 360: (-1, 0) gives -90, which becomes 270.
            return (returnValue < 0) ? 360 + returnValue : returnValue;
        }

        public static float GetRotation(Point unitCirclePosition)
        {
            // Always normalizes, so (0, 8) still gives 180.
            return GetRotation(unitCirclePosition, true);
        }

        #endregion

        #region ISaveBinary Implementation

        public void Save(BinaryWriter writer)
        {
            // Writes X then Y as 4-byte floats. Load must read them in the same order, and Size
            // uses the same layout, so the saved bytes match.
            writer.Write(X);
            writer.Write(Y);
        }

        public void Load(BinaryReader reader)
        {
            X = reader.ReadSingle();
            Y = reader.ReadSingle();
        }

        #endregion

        #region Tests

        /// <summary>
        /// Checks arithmetic, tolerance-based equality, rotation and text round trips through
        /// Assert.
        /// </summary>
        private class Tests
        {
            public void SizeOf()
            {
                Assert.Equal(8, Marshal.SizeOf(typeof(Point)));
            }

            public void DistanceSquared()
            {
                Assert.Equal(4, Point.DistanceSquared(new Point(2, 0), Point.Zero));
            }

            public void Distance()
            {
                Assert.Equal(2, Point.Distance(new Point(2, 0), Point.Zero));
            }

            public void Lerp()
            {
                Assert.Equal(Point.Zero, Point.Lerp(new Point(2, 2), Point.Zero, 1));
            }

            public void TransformNormal()
            {
                Assert.Equal(Point.One, Point.TransformNormal(Point.One, Matrix.Identity));
            }

            public void Transform()
            {
                Assert.Equal(Point.One, Point.Transform(Point.One, Matrix.Identity));
            }

            public void Dot()
            {
                Assert.Equal(2.0f, Point.Dot(Point.One, Point.One));
            }

            public void Length()
            {
                Assert.Equal(5, new Point(0.0f, 5.0f).Length);
                Assert.Equal(1, new Point(-1.0f, 0.0f).Length);
                Assert.Equal(5, new Point(3, 4).Length);
            }

            public void LengthSquared()
            {
                Assert.Equal(25.0f, new Point(0.0f, 5.0f).LengthSquared);
                Assert.Equal(1, new Point(-1, 0).LengthSquared);
                Assert.Equal(25.0f, new Point(3, 4).LengthSquared);
            }

            public void Negation()
            {
                Assert.Equal(new Point(-3, 1), -new Point(3, -1));
            }

            public void Equality()
            {
                Assert.Equal(new Point(10, 10), new Point(10));
                Assert.NotEqual(new Point(10, 5), new Point(10, 10));
            }

            public void Addition()
            {
                Assert.Equal(new Point(9, 8.8f), new Point(5, 3) + new Point(4, 5.80f));
                Assert.Equal(new Point(-1, -2.8f), new Point(-5, 3.0f) + new Point(4.0f, -5.8f));
            }

            public void Substraction()
            {
                Assert.Equal(new Point(1, -2.8f), new Point(5, 3) - new Point(4, 5.8f));
                Assert.Equal(new Point(-9, 8.8f), new Point(-5, 3) - new Point(4, -5.8f));
            }

            public void Multiplication()
            {
                Assert.Equal(new Point(2, 2), new Point(2, 4) * new Point(1, 0.5f));
                Assert.Equal(new Point(-2, -4), new Point(2, 4) * new Point(-1));
                Assert.Equal(new Point(10, 20), new Point(2, 4) * 5);
                Assert.Equal(new Point(-1, -2), new Point(2, 4) * - 0.5f);
                Assert.Equal(new Point(0.50f, 1), 0.25f * new Point(2, 4.0f));
            }

            public void Division()
            {
                Assert.Equal(new Point(2, 5), new Point(10, 25) / 5);
                Assert.Equal(new Point(5, 6), new Point(10, 12) / 2);
                Assert.Equal(new Point(0.1f, 0.04f), 1 / new Point(10, 25.0f));
            }

            public void NearlyEquals()
            {
                var testPoint = new Point(2, 3);

                Assert.True(testPoint.Equals(testPoint), "TODO");
                Assert.True(testPoint.Equals((object)testPoint), "TODO");
                // Both offsets lie on the 0.0001 tolerance boundary that Equals accepts.
                Assert.True(testPoint.Equals(new Point(2.0001f, 2.9999f)), "TODO");
                Assert.False(testPoint.Equals(new Point(4, 3)), "TODO");
                Assert.False(testPoint.Equals(new Point(2.0002f, 3)), "TODO");
            }

            public void Normalize()
            {
                Assert.Equal(Point.UnitX, Point.Normalize(new Point(13, 0)));
                Assert.Equal(-Point.UnitY, Point.Normalize(new Point(0, -7)));
            }

            public void Min()
            {
                Assert.Equal(new Point(2, 1), Point.Min(new Point(2, 4), new Point(4, 1)));
            }

            public void Max()
            {
                Assert.Equal(new Point(4, 4), Point.Max(new Point(2, 4), new Point(4, 1)));
            }

            public void Rotate()
            {
                var point = new Point(10, 20);
                // Rotate changes the local variable point in place, so the assertion checks point
                // itself, not a returned value.
                point.Rotate(90);
                Assert.Equal(new Point(-20, 10), point);
            }

            public void GetRotation()
            {
                Assert.NearlyEqual(Point.GetRotation(new Point(0, -1), false), 0);
                Assert.NearlyEqual(Point.GetRotation(new Point(1, 0), false), 90);
                Assert.NearlyEqual(Point.GetRotation(new Point(0, 1), false), 180);
                Assert.NearlyEqual(Point.GetRotation(new Point(-1, 0), false), 270);
                Assert.NearlyEqual(Point.GetRotation(new Point(0, -4)), 0);
                Assert.NearlyEqual(Point.GetRotation(new Point(2, 0)), 90);
                Assert.NearlyEqual(Point.GetRotation(new Point(0, 8)), 180);
                Assert.NearlyEqual(Point.GetRotation(new Point(-5, 0)), 270);
            }

            public void ToString()
            {
                string expectedString1 = "(5.000, 3.500)";
                var point1 = new Point(5, 3.5f);

                Assert.Equal(expectedString1, point1.ToString());

                string expectedString2 = "(0.000, 0.000)";
                var point2 = new Point();

                Assert.Equal(expectedString2, point2.ToString());

                string expectedString3 = "5.000, 3.500";
                var point3 = new Point(5, 3.5f);

                Assert.Equal(expectedString3, point3.ToString("", ""));

                string expectedString4 = "{5.000, 3.700}";
                var point4 = new Point(5, 3.7f);

                Assert.Equal(expectedString4, point4.ToString("{", "}"));

                Assert.Equal(new Point(5, 3.5f), Point.FromString("(5, 3.5)"));
                Assert.Equal(new Point(), Point.FromString("(0, 0)"));
                Assert.Equal(new Point(5, 3.5f), Point.FromString("5 3.5"));
                Assert.Equal(new Point(), Point.FromString("0 0"));
                Assert.Equal(new Point(5, 3.5f), Point.FromString("5, 3.5"));
                Assert.Equal(new Point(5, 3.7f), Point.FromString("{5, 3.7}"));
            }
        }
        #endregion
    }
}
