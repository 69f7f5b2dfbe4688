using Android.Runtime;
using Java.Interop;

namespace Delta.Platforms.MonoDroid.Admob
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.ads']/class[@name='AdRequest']"
	[Register ("com/google/ads/AdRequest", DoNotGenerateAcw=true)]
	public class AdRequest
	{

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.google.ads']/class[@name='AdRequest']/constructor[@name='AdRequest']"
		[Register (".ctor", "()V", "")]
		public AdRequest ()
		{
		}
	}
}
