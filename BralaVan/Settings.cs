using System;
using System.IO;
using BralaVan.Dynamic;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using Delta.Utilities.Xml;

namespace BralaVan
{
	/// <summary>
	/// Engine settings: the debug settings and the graphics choices, kept in Settings.xml in the
	/// data directory. They are loaded when first used, with defaults when the file is not there
	/// yet (IsUncreated), and written back by Save.
	/// </summary>
	public static class Settings
	{
		#region Constants
		public const string Filename = "Settings.xml";
		#endregion

		#region Properties
		public static DebugSettings Debug { get; private set; }

		/// <summary>
		/// True while no settings file was loaded or saved yet (the first start).
		/// </summary>
		public static bool IsUncreated { get; private set; }

		/// <summary>
		/// Resolution the game renders at, in pixels.
		/// </summary>
		public static Size Resolution { get; set; }

		public static Size MaxResolution { get; set; }

		public static PlatformDepthBuffer DepthBuffer { get; set; }

		/// <summary>
		/// Bits of the depth buffer, 0 when DepthBuffer says there is none.
		/// </summary>
		public static int DepthBufferSize
		{
			get
			{
				if (!EnumHelper.IsFlagSet(DepthBuffer, PlatformDepthBuffer.Exists))
					return 0;
				return EnumHelper.IsFlagSet(DepthBuffer, PlatformDepthBuffer.BitDepth32) ? 32 : 16;
			}
		}

		public static PlatformAntiAliasing AntiAliasing { get; set; }

		public static int AntiAliasingSamples { get; set; }

		public static bool SupportsWebView { get; set; }

		/// <summary>
		/// Whether the device can run the advanced shader features, found out at the first frame.
		/// </summary>
		public static bool SupportsAdvancedShaderFeatures { get; set; }

		/// <summary>
		/// Whether the advanced shader features are used, decided at the first start.
		/// </summary>
		public static bool UseAdvancedShaderFeatures { get; set; }

		/// <summary>
		/// Whether pixel shaders may use derivatives (GL_OES_standard_derivatives), found out by
		/// the graphic module when it starts.
		/// </summary>
		public static bool SupportsShaderDerivatives { get; set; }

		public static bool UseRealtimeShadow { get; set; }

		public static string FilePath
		{
			get { return Path.Combine(DirectoryHelper.GetBaseDataDirectory(), Filename); }
		}
		#endregion

		#region Constructor
		static Settings()
		{
			Resolution = new Size(800, 480);
			MaxResolution = Resolution;
			DepthBuffer = PlatformDepthBuffer.BitDepth16 | PlatformDepthBuffer.Exists;
			AntiAliasing = PlatformAntiAliasing.None;
			SupportsWebView = true;
			UseRealtimeShadow = true;
			Load();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Loads the settings file, or the defaults when there is none or it cannot be read.
		/// </summary>
		public static void Load()
		{
			Debug = new DebugSettings();
			Debug.ResetToDefaults();
			Debug.needsSave = false;
			IsUncreated = !File.Exists(FilePath);
			if (IsUncreated)
				return;

			try
			{
				XmlNode root = XmlNode.LoadFile(FilePath);
				XmlNode debugNode = root.GetChild("Debug");
				if (debugNode != null)
					Debug.Load(debugNode);
				XmlNode graphicsNode = root.GetChild("Graphics");
				if (graphicsNode != null)
				{
					UseAdvancedShaderFeatures = graphicsNode.GetAttributeAs("UseAdvancedShaderFeatures", false);
					UseRealtimeShadow = graphicsNode.GetAttributeAs("UseRealtimeShadow", true);
				}
			}
			catch (Exception ex)
			{
				Log.Warning("Failed to load " + FilePath + ", using the defaults: " + ex.Message, false);
				IsUncreated = true;
			}
		}

		/// <summary>
		/// Writes the settings file.
		/// </summary>
		public static void Save()
		{
			var root = new XmlNode("Settings");
			Debug.Save(root.AddChild("Debug"));
			XmlNode graphicsNode = root.AddChild("Graphics");
			graphicsNode.AddAttribute("UseAdvancedShaderFeatures", UseAdvancedShaderFeatures.ToString());
			graphicsNode.AddAttribute("UseRealtimeShadow", UseRealtimeShadow.ToString());
			root.Save(FilePath);
			Debug.needsSave = false;
			IsUncreated = false;
		}
		#endregion
	}
}
