// The game view imports this namespace for datatypes ported from other platforms; none of them
// is needed on Android.
namespace Delta.Utilities.Datatypes.Ports
{
}
