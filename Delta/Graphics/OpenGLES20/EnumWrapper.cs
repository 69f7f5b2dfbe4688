using System;
using Delta.Utilities.Helpers;

namespace Delta.Graphics.OpenGLES20
{
    /// <summary>
    /// A class for converting an enum to OpenTK.Graphics.ES20.All enum (and an int) to improve cross compatibility.
    /// </summary>
    public class EnumWrapper
    {
        /// <summary>
        /// The internal enum value.
        /// </summary>
        System.Enum internalValue;

        /// <summary>
        /// Construct the EnumWrapper class.
        /// </summary>
        /// <param name="enumValue">the new internal enum value</param>
        public EnumWrapper(Enum enumValue)
        {
            // Any enum type is accepted; the conversions below assume its values match the
            // graphics library's constants.
            this.internalValue = enumValue;
        }

        /// <summary>
        /// Implicit convertion from enum to EnumWrapperClass.
        /// </summary>
        /// <param name="enumValue">the new internal enum value</param>
        public static implicit operator EnumWrapper(Enum enumValue)
        {
            // Lets engine enum values be passed directly where an EnumWrapper is expected.
            return new EnumWrapper(enumValue);
        }

        /// <summary>
        /// Implicit convertion from EnumWrapper to int value.
        /// </summary>
        /// <param name="enumValue">the internal enum value</param>
        public static implicit operator int(EnumWrapper enumValue)
        {
            // Converts through the enum's numeric value, so the constant passed to the graphics
            // library is that number.
            return enumValue.internalValue.ToInt();
        }

        /// <summary>
        /// Implicit convertion from EnumWrapper to OpenTK.Graphics.ES20.All value.
        /// </summary>
        /// <param name="enumValue">the enum value</param>
        public static implicit operator OpenTK.Graphics.ES20.All(EnumWrapper enumValue)
        {
            // The cast keeps the numeric value unchanged, so an engine enum value only maps
            // correctly if it equals the matching All constant.
            return (OpenTK.Graphics.ES20.All)enumValue.internalValue.ToInt();
        }
        
        /// <summary>
        /// Do the same as the enum ToString function.
        /// </summary>
        public override string ToString()
        {
            // Returns the name of the original enum value, not the All name, which helps when
            // logging.
            return internalValue.ToString();
        }
    }
}
