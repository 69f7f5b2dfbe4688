/*
 * Declares an empty class with no members in the Chartboost platform namespace.
 */
using Android.App;
using Android.Content;

namespace Delta.Platforms.MonoDroid.Chartboost
{
    public class ChartboostHelper
    {
    }
}
