using Android.Runtime;
using Java.Interop;

// Metadata.xml XPath class reference: path="/api/package[@name='com.google.ads']"
namespace Delta.Platforms.MonoDroid.Admob
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.ads']/class[@name='AdView']"
	[Register ("com/google/ads/AdView", DoNotGenerateAcw=true)]
	public class AdView : global::Android.Widget.RelativeLayout
	{
        /// <summary>
        /// Only calls the base layout with the activity's application context; the ad size and
        /// publisher id are taken but never stored or passed on, so this view shows nothing by
        /// itself.
        /// </summary>
        public AdView(Android.App.Activity activity, AdSize adSize, string adPublisherId)
            : base(activity.ApplicationContext)
        {}

        // Metadata.xml XPath method reference: path="/api/package[@name='com.google.ads']/class[@name='AdView']/method[@name='loadAd' and count(parameter)=1 and parameter[1][@type='com.google.ads.AdRequest']]"
        [Register("loadAd", "(Lcom/google/ads/AdRequest;)V", "")]
        public void LoadAd (AdRequest request)
        {
        }
	}
}
