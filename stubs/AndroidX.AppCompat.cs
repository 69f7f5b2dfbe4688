// Stand-in for Xamarin.AndroidX.AppCompat: AppCompatActivity is the plain activity here.
using System;
using Android.Runtime;

namespace AndroidX.AppCompat.App
{
	public class AppCompatActivity : Android.App.Activity
	{
		public AppCompatActivity() { }
		protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}
}
