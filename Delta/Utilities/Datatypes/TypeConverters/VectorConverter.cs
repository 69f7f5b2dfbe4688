/*
 * Rebuilds a Vector from the values a property grid collected, since an expanded struct is
 * recreated as a whole.
 */
using System.ComponentModel;

namespace Delta.Utilities.Datatypes.TypeConverters
{
    public class VectorConverter : ExpandableObjectConverter
    {
        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            // Each key must be present and hold a boxed float, or the unboxing cast throws.
            var vector = new Vector((float)propertyValues["XValue"], (float)propertyValues["YValue"], (float)propertyValues["ZValue"]);
            return vector;
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
