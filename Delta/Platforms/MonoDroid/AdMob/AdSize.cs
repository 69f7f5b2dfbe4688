using System;

using Android.Runtime;
using Java.Interop;

namespace Delta.Platforms.MonoDroid.Admob
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.ads']/class[@name='AdSize']"
	[Register ("com/google/ads/AdSize", DoNotGenerateAcw=true)]
	public class AdSize
	{

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.google.ads']/class[@name='AdSize']/constructor[@name='AdSize' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register (".ctor", "(II)V", "")]
		public AdSize (int width, int height)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.google.ads']/class[@name='AdSize']/constructor[@name='AdSize' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String']]"
		[Register (".ctor", "(IILjava/lang/String;)V", "")]
		public AdSize (int width, int height, string format)
		{
		}
	}
}
