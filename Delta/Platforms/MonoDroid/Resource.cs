// The runtime finds the app's resource ids through this attribute, as in the generated
// Resource.designer.cs of an Android project.
[assembly: global::Android.Runtime.ResourceDesigner("Delta.Platforms.MonoDroid.Resource", IsApplication = true)]

namespace Delta.Platforms.MonoDroid
{
	/// <summary>
	/// Ids of the resources in the Resources folder, by type and file or element name. A numeric
	/// id that the code uses directly (the notification icon) keeps its value here.
	/// </summary>
	public partial class Resource
	{
		public partial class Drawable
		{
			/// <summary>
			/// Resources/drawable/icon.png, the app icon.
			/// </summary>
			public const int icon = 0x7f07006d;
		}

		public partial class Id
		{
			public const int buttonPause = 0x7f080000;
			public const int buttonWifiSettings = 0x7f080001;
			public const int mainLayout1 = 0x7f080002;
			public const int progressBar1 = 0x7f080003;
			public const int textView1 = 0x7f080004;
			public const int textView2 = 0x7f080005;
		}

		public partial class Layout
		{
			public const int activity_soulcraft_downloader = 0x7f0a0000;
		}

		public partial class String
		{
			public const int text_button_pause = 0x7f0c0000;
			public const int text_button_resume = 0x7f0c0001;
			public const int text_button_wifi_settings = 0x7f0c0002;
			public const int text_paused_cellular = 0x7f0c0003;
			public const int text_validation_failed = 0x7f0c0004;
			public const int title = 0x7f0c0005;
		}
	}
}
