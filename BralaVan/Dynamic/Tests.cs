/*
 * Logs one combined PlatformDepthBuffer value twice, as its string form and as its integer.
 */
using Delta.Utilities.Helpers;

namespace BralaVan.Dynamic
{
    public class Tests
    {
        public static void ToStringTest()
        {
            var value = PlatformDepthBuffer.BitDepth16 | PlatformDepthBuffer.NonLinearZ;
            Log.Info("StringValue : " + value);
            // The cast logs the number that the bitwise OR of both members gives.
            Log.Info("IntegerValue: " + (int)value);
        }
    }
}
