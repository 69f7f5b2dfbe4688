/*
 * A float width and height stored in the same 8-byte layout and binary format as Point. It has
 * tolerance-based Equals and exact == and !=. Point converts to Size explicitly, and FromString
 * parses as a Point, then converts. The half extents, Aspect, IsZero and FitsInside are derived
 * from the two fields. ToString and ToCommaString use the shortest invariant-culture form, so both
 * outputs can be read back by FromString.
 */
using System;
using System.Runtime.InteropServices;
using Delta.Utilities.Helpers;
using Delta.Utilities.Testing;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace Delta.Utilities.Datatypes
{
    /// <summary>
    /// Explicit offsets keep the struct at 8 bytes, which the SizeOf test checks.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public struct Size : ISaveBinary, IEquatable<Size>
    {
        [FieldOffset(0)] public float Width;
        [FieldOffset(4)] public float Height;

        /// <summary>
        /// Wrappers that let the property grid edit Width and Height, since grids show properties
        /// rather than fields.
        /// </summary>
        [DisplayName("Width")]
        [Browsable(true)]
        public float WidthProperty
        {
            get { return Width; }
            set { Width = value; }
        }

        [DisplayName("Height")]
        [Browsable(true)]
        public float HeightProperty
        {
            get { return Height; }
            set { Height = value; }
        }

        [Browsable(false)]
        public float WidthHalf
        {
            get { return Width*.5f; }
        }

        [Browsable(false)]
        public float HeightHalf
        {
            get { return Height*.5f; }
        }

        [Browsable(false)] public float Aspect
        {
            // Float division: 16 by 9 gives about 1.778, and a zero Height gives infinity or NaN
            // instead of throwing.
            get { return Width / Height; }
        }

        [Browsable(false)]
        public bool IsZero
        {
            // Exact comparison, not the 0.0001 tolerance that Equals uses.
            get { return ((Width == 0) && (Height == 0)); }
        }

        public static readonly Size Zero = new Size(0);
        public static readonly Size One = new Size(1);

        public Size(float setDimension)
            : this(setDimension, setDimension)
        {
        }

        public Size(float setWidth, float setHeight)
            : this()
        {
            Width = setWidth;
            Height = setHeight;
        }

        public Size(BinaryReader dataReader)
            : this()
        {
            Load(dataReader);
        }

        public static bool operator ==(Size value1, Size value2)
        {
            return value1.Width == value2.Width && value1.Height == value2.Height;
        }

        public static bool operator !=(Size value1, Size value2)
        {
            return value1.Width != value2.Width || value1.Height != value2.Height;
        }

        public static Size operator +(Size value1, Size value2)
        {
            return new Size(value1.Width + value2.Width, value1.Height + value2.Height);
        }

        public static Size operator -(Size value1, Size value2)
        {
            return new Size(value1.Width - value2.Width, value1.Height - value2.Height);
        }

        public static Size operator *(Size value1, Size value2)
        {
            return new Size(value1.Width * value2.Width, value1.Height * value2.Height);
        }

        public static Size operator *(Size value, float scaleFactor)
        {
            return new Size(value.Width * scaleFactor, value.Height * scaleFactor);
        }

        public static Size operator *(float scaleFactor, Size value)
        {
            // Delegates to the Size * float overload, so both argument orders give the same
            // result.
            return value * scaleFactor;
        }

        public static Size operator /(Size value, float divisor)
        {
            return new Size(value.Width / divisor, value.Height / divisor);
        }

        public static Size operator /(float divisor, Size value)
        {
            // Reciprocal per dimension: 1 / (4, 2) gives (0.25, 0.5).
            return new Size(divisor / value.Width, divisor / value.Height);
        }

        /// <summary>
        /// Explicit here, while the reverse Size-to-Point conversion is implicit.
        /// </summary>
        public static explicit operator Size(Point anyPoint)
        {
            return new Size(anyPoint.X, anyPoint.Y);
        }

        public bool FitsInside(Size other)
        {
            // Inclusive on both dimensions: (2, 3) fits inside (2, 4), and an equal size fits too.
            return Width <= other.Width && Height <= other.Height;
        }

        public bool Equals(Size other)
        {
            // Same inclusive 0.0001 window per dimension as Point.Equals.
            return (this.Width - 0.0001f <= other.Width && this.Width + 0.0001f >= other.Width) 
                && (this.Height - 0.0001f <= other.Height && this.Height + 0.0001f >= other.Height);
        }

        public override bool Equals(object obj)
        {
            return obj is Size ? Equals((Size) obj) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Adds the two hashes, so (a, b) and (b, a) get the same hash.
            return Width.GetHashCode() + Height.GetHashCode();
        }

        public static Size Max(Size value1, Size value2)
        {
            return new Size(MathHelper.Max(value1.Width, value2.Width), MathHelper.Max(value1.Height, value2.Height));
        }

        public override string ToString()
        {
            // Uses default float formatting in the invariant culture, with no fixed decimals: (5,
            // 3.5) gives "(5, 3.5)".
            return "(" + Width.ToString(CultureInfo.InvariantCulture) + ", " + Height.ToString(CultureInfo.InvariantCulture) + ")";
        }

        /// <summary>
        /// Same output without parentheses, which FromString still parses as two comma-separated
        /// tokens.
        /// </summary>
        public string ToCommaString()
        {
            return Width.ToString(CultureInfo.InvariantCulture) + ", " + Height.ToString(CultureInfo.InvariantCulture);
        }

        public static Size FromString(string pointString)
        {
            // Any parsing rule of Point.FromString applies here too, including Zero for a wrong
            // token count.
            return (Size) Point.FromString(pointString);
        }

        public void Save(BinaryWriter writer)
        {
            // Width then Height as 4-byte floats, the order Load reads them back in.
            writer.Write(Width);
            writer.Write(Height);
        }

        public void Load(BinaryReader reader)
        {
            Width = reader.ReadSingle();
            Height = reader.ReadSingle();
        }

        #region Tests
        private class Tests
        {
            public void SizeOf()
            {
                Assert.Equal(8, Marshal.SizeOf(typeof(Size)));
            }

            public void SizeTest()
            {
                var testSize = new Size(2.0f);
                var correctValue = new Size(1.0f);

                Assert.Equal(correctValue.Width, testSize.WidthHalf);
                Assert.Equal(correctValue.Height, testSize.HeightHalf);
            }

            public void Equality()
            {
                Assert.Equal(new Size(10.0f, 10.0f), new Size(10.0f));
                Assert.NotEqual(new Size(10.0f, 5.0f), new Size(10.0f, 10.0f));
            }

            public void Addition()
            {
                Assert.Equal(new Size(9.0f, 8.8f), new Size(5.0f, 3) + new Size(4, 5.80f));
                Assert.Equal(new Size(-1.0f, -2.8f), new Size(-5, 3.0f) + new Size(4.0f, -5.8f));
            }

            public void Substraction()
            {
                Assert.Equal(new Size(1, -2.8f), new Size(5, 3) - new Size(4, 5.8f));
                Assert.Equal(new Size(-9, 8.8f), new Size(-5, 3) - new Size(4, -5.8f));
            }

            public void Multiplication()
            {
                Assert.Equal(new Size(10, 20), new Size(2, 4) * 5);
                Assert.Equal(new Size(-1, -2), new Size(2, 4) * -0.5f);
                Assert.Equal(new Size(0.50f, 1), 0.25f * new Size(2, 4.0f));
            }

            public void NearlyEquals()
            {
                var testSize = new Size(2,3);

                Assert.True(testSize.Equals(testSize), "testSize is not equal testSize");
                Assert.True(testSize.Equals((object)testSize), "testSize is not equal testSize");
                Assert.True(testSize.Equals(new Size(2.0001f, 2.9999f)),
                    "Size.NearlyEquals() chaecks a too small epsilon");
                Assert.False(testSize.Equals(new Size(4, 3)), (new Size(4, 3)) + " shouldn't be (nearly) equal to " + testSize);
                Assert.False(testSize.Equals(new Size(2.0002f, 3)),
                    "Size.NearlyEquals() checks a too big epsilon");
            }

            public void ToString()
            {
                string expectedString = "(5, 3.5)";
                var testSize1 = new Size(5.0f, 3.5f);

                Assert.Equal(expectedString, testSize1.ToString());
            }
        }
        #endregion
    }
}
