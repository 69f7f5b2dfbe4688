using Delta.Utilities;
using Delta.Utilities.Datatypes;
using System.Collections.Generic;
namespace BralaVan.Dynamic
{
    /// <summary>
    /// Configuration class which allows to configure everything which is needed to get the asset
    /// compilation working. This class holds all information to let asset compilation know which
    /// mode and/or platform rules to apply. how to differ between iOS and Android and how the
    /// results should look like. One instance to compile all Softcraft assets may look like this:
    ///
    /// SoulCraftAndroidTegra = new PlatformConfiguration
    /// {
    ///     Project = "SoulcraftTechDemo",
    ///     Type = PlatformType.Android,
    ///     Device = PlatformDevice.AndroidTegra,
    ///     Mode = PlatformMode.Debug,
    ///     SigningInformation = "de.welvofen.soulcrafttechdemo",
    ///     Category = PlatformCategory.Tablet,
    ///     Quality = PlatformQuality.High,
    ///     Resolution = new Size(1024, 600),
    ///     GraphicModule = "OpenGLES20",
    ///     InputModule = "MonoDroid",
    ///     AudioModule = "MonoDroid",
    ///     VideoModule = "MonoDroid",
    ///     AntiAliasing = PlatformAntiAliasing.AA4x,
    ///     DepthBuffer = PlatformDepthBuffer.BitDepth16 | PlatformDepthBuffer.NonLinearZ
    /// };
    /// </summary>
    public class PlatformConfiguration
    {
        const string SoulCraftTechDemoProjectName = "SoulcraftTechDemo";

        public string EngineVersion;

        /// <summary>
        /// Project which holds all the data which should be compiled. Usually the project name
        /// </summary>
        public string Project;

        /// <summary>
        /// Some modules need authentication keys to work
        /// </summary>
        public List<string> AuthenticationKeys;

        /// <summary>
        /// OS Type, like windows, android etc.
        /// </summary>
        public PlatformType Type;

        /// <summary>
        /// GPU Type like ati, nvidia etc. Also could be used for code specialization to e.g. inform
        /// shaders which device is used
        /// </summary>
        public PlatformDevice Device;

        /// <summary>
        /// Like release/debug to inform the assets to choose which sources to grab from
        /// </summary>
        public PlatformMode Mode;

        /// <summary>
        /// Signing/Certificate info for cross platform access between e.g. android and web?
        /// </summary>
        public string SigningInformation;

        /// <summary>
        /// If the platform requires a certificate to deploy the content, provide its full file name here with extension
        /// </summary>
        public string CertificateFilePath;

        /// <summary>
        /// The path where the resources (Content) is built to
        /// </summary>
        public string ResourcesPath;

        /// <summary>
        /// Provides an abstraction of the resolution and window sizes. Makes deciding easier
        /// </summary>
        public PlatformCategory Category;

        /// <summary>
        /// In most cases a relative statement which allows to generate low resolutions textures for
        /// mobile devices and improve performance
        /// </summary>
        public PlatformQuality Quality;

        /// <summary>
        /// Define the usual resolution for this platform in order to make correct decisions based
        /// on display sizes
        /// </summary>
        public Size Resolution;

        /// <summary>
        /// The physical display size in inch
        /// </summary>
        public float PhysicalDisplaySize;

        /// <summary>
        /// Can be anything from OEM or further specalization. It could serve as reference shouldn't
        /// be used except for logging and debugging purpose unless you really know what you are
        /// doing, because in most cases assumptions on the model attribute won't last as long as
        /// the game will.
        /// </summary>
        public string PlatformDetails;

        /// <summary>
        /// Which open, streaming graphics API to use e.g. direct x or open gl
        /// </summary>
        public string GraphicModule;

        /// <summary>
        /// May require an input module
        /// </summary>
        public string InputModule;

        /// <summary>
        /// Since platforms audio behaviur may vary from the usual all platforms allowed, an audio
        /// module may be defined which handles audio
        /// </summary>
        public string AudioModule;

        /// <summary>
        /// Since platforms audio behaviur may vary from the usual all platforms allowed, an video
        /// module may be defined which handles video
        /// </summary>
        public string VideoModule;

        /// <summary>
        /// Anti aliasing in graphic apis
        /// </summary>
        public PlatformAntiAliasing AntiAliasing;

        /// <summary>
        /// Default graphics environment settings
        /// </summary>
        public PlatformDepthBuffer DepthBuffer;

        /// <summary>
        /// True for platforms whose file paths follow the Linux style (iOS, Android, Linux, Mac,
        /// PlayStation 3 and Wii).
        /// </summary>
        public bool UseLinuxFilePaths
        {
            get
            {
                // Only these types use Linux-style paths; Windows, WindowsPhone7 and any other
                // type do not.
                return Type == PlatformType.iOS
                       || Type == PlatformType.Android
                       || Type == PlatformType.Linux
                       || Type == PlatformType.Mac
                       || Type == PlatformType.PlayStation3
                       || Type == PlatformType.Wii;
            }
        }

        // Texture output format settings

        /// <summary>
        /// True when DirectDraw Surface (dds) is the target for all textures
        /// </summary>
        public bool UseDdsTextures
        {
            get
            {
                // PNG takes priority, so DDS applies only to AndroidTegra and WindowsMetro
                // devices. WindowsMetro is never PNG, so it always gets DDS.
                return !UsePngTextures && (Device == PlatformDevice.AndroidTegra || Device == PlatformDevice.WindowsMetro);
            }
        }

        /// <summary>
        /// True when textures are compressed using ATI techniques
        /// </summary>
        public bool UseAtcTextures
        {
            get
            {
                return !UsePngTextures && Device == PlatformDevice.AndroidAti;
            }
        }

        /// <summary>
        /// True when textures are compressed using KHR Compression Family techniques
        /// </summary>
        public bool UseEtcTextures
        {
            get
            {
                return !UsePngTextures && Device == PlatformDevice.AndroidEtc;
            }
        }

        /// <summary>
        /// True when textures are kept as png files
        /// </summary>
        public bool UsePngTextures
        {
            get
            {
                // && binds tighter than ||, so this reads AndroidPng OR (Windows AND not
                // WindowsMetro). Every non-Metro Windows configuration therefore keeps PNG,
                // whatever graphics module it uses.
                return (Device == PlatformDevice.AndroidPng || Type == PlatformType.Windows
                    && Device != PlatformDevice.WindowsMetro);
            }
        }

        /// <summary>
        /// True when textures are compressed using PowerVR techniques
        /// </summary>
        public bool UsePvrTextures
        {
            get
            {
                // && binds tighter than ||, so iOS always gets PVR. Windows and Android get it
                // only with an ES graphics module and when no other texture format applies.
                // SoulCraftAndroidPvr reaches PVR this way because its device matches none of the
                // other checks.
                return Type == PlatformType.iOS || (Type == PlatformType.Windows || Type == PlatformType.Android)
                    && UseEsGraphics && !UseDdsTextures && !UseAtcTextures && !UsePngTextures && !UseEtcTextures;
            }
        }

        // Graphics engine formatting settings

        /// <summary>
        /// Some things need to be compiled differently for the embedded space. Like e.g. vertex
        /// lists. This was added since the Nexus One only had OpenGL ES 1.5 but supports vertex
        /// arrays. But to follow a pure ES 1.5 style and in order to give efficient data
        /// restructuring best performance support (they just restructured internal)
        /// </summary>
        public bool UseEsGraphics
        {
            get
            {
                // This is a case-sensitive substring check, so "OpenGLES20" counts as ES and
                // "OpenTK" does not. A null GraphicModule throws here, and UsePvrTextures also
                // depends on this check.
                return GraphicModule.Contains("ES");
            }
        }

        /// <summary>
        /// Do your shader assets relate to an XNA module?
        /// </summary>
        public bool UseXnaGraphics
        {
            get
            {
                // This is case-sensitive, so "Xna" matches and "xna" does not; a null
                // GraphicModule throws here.
                return GraphicModule.StartsWith("Xna");
            }
        }

        /// <summary>
        /// HLSL/CgFx Shader compilation platform file restructurehelper. Stay compatible with
        /// XBox360 for the time beeing
        /// </summary>
        public bool UseCompressedVertices
        {
            get
            {
                // This is always true, whatever the platform.
                return true;
            }
        }

        /// <summary>
        /// Simple constructor for basic purposes of generating a target platform configuration
        /// </summary>
        public PlatformConfiguration(string setProject, PlatformType setType, PlatformDevice setDevice, PlatformCategory setCategory,
            PlatformQuality setQuality, Size setResolution, string setPlatformDetails, string setGraphicModule, string setInputModule,
            string setAudioModule, string setVideoModule, PlatformAntiAliasing setAntiAliasing,
            PlatformDepthBuffer setDepthBuffer, PlatformMode setPlatformMode, string setSigningInformation)
        {
            Project = setProject;
            Type = setType;
            Device = setDevice;
            Category = setCategory;
            Quality = setQuality;
            Resolution = setResolution;
            PlatformDetails = setPlatformDetails;
            GraphicModule = setGraphicModule;
            InputModule = setInputModule;
            AudioModule = setAudioModule;
            VideoModule = setVideoModule;
            AntiAliasing = setAntiAliasing;
            DepthBuffer = setDepthBuffer;
            Mode = setPlatformMode;
            SigningInformation = setSigningInformation;
            // Every instance gets this version string, whatever the arguments.
            EngineVersion = "0.8.3.0";
        }

        /// <summary>
        /// Mode, InputModule, Project details and signing data are not included in this text.
        /// </summary>
        public override string ToString()
        {
            return "PlatformConfiguration: Project=" + Project + ",\nPlatform=" + Type + ", " + Device + ", " + Category +
                ", " + Quality + ", Resolution=" + Resolution + ",\nGraphicModule=" + GraphicModule
                + ", AudioModule=" + AudioModule + ", VideoModule=" + VideoModule +
                ", AntiAliasing=" + AntiAliasing + ", DepthBuffer=" + DepthBuffer;
        }

        /// <summary>
        /// These static fields are public and writable and shared by all callers, so changing a
        /// field on a preset affects everyone who uses it.
        /// </summary>
        public static PlatformConfiguration SoulCraftTechDemoWindowsOpenGL = new PlatformConfiguration
        (
            SoulCraftTechDemoProjectName,
            PlatformType.Windows,
            PlatformDevice.None,
            PlatformCategory.PC,
            PlatformQuality.High,
            new Size(1024, 600),
            "Static Dummy Generated Configuration!",
            "OpenTK",
            "Windows",
            "OpenTK",
            "Vlc",
            PlatformAntiAliasing.AA4x,
            PlatformDepthBuffer.BitDepth32,
            PlatformMode.Debug,
            ""
        );

        /// <summary>
        /// WindowsMetro makes this preset use DDS textures instead of PNG, even though the type is
        /// Windows.
        /// </summary>
        public static PlatformConfiguration SoulCraftWindowsSharpDX11 = new PlatformConfiguration
        (
            SoulCraftTechDemoProjectName,
            PlatformType.Windows,
            PlatformDevice.WindowsMetro,
            PlatformCategory.PC,
            PlatformQuality.High,
            new Size(1024, 600),
            "Static Dummy Generated Configuration!",
            "SharpDX11",
            "Windows",
            "OpenTK",
            "Vlc",
            PlatformAntiAliasing.AA4x,
            PlatformDepthBuffer.BitDepth32,
            PlatformMode.Debug,
            ""
        );

        /// <summary>
        /// This is the same as the OpenGL preset, but with Medium quality, an 800x480 resolution
        /// and no anti-aliasing.
        /// </summary>
        public static PlatformConfiguration SoulCraftTechDemoWindowsOpenGLMedium = new PlatformConfiguration
        (
            SoulCraftTechDemoProjectName,
            PlatformType.Windows,
            PlatformDevice.None,
            PlatformCategory.PC,
            PlatformQuality.Medium,
            new Size(800, 480),
            "Static Dummy Generated Configuration!",
            "OpenTK",
            "Windows",
            "OpenTK",
            "Vlc",
            PlatformAntiAliasing.None,
            PlatformDepthBuffer.BitDepth32,
            PlatformMode.Debug,
            ""
        );

        /// <summary>
        /// The Tegra device gives DDS textures. The depth flags are combined with |, so
        /// PlatformDepthBuffer must allow bit combinations.
        /// </summary>
        public static PlatformConfiguration SoulCraftTechDemoAndroidTegra = new PlatformConfiguration
        (
            SoulCraftTechDemoProjectName,
            PlatformType.Android,
            PlatformDevice.AndroidTegra,
            PlatformCategory.Tablet,
            PlatformQuality.High,
            new Size(1024, 600),
            "Static Dummy Generated Configuration!",
            "OpenGLES20",
            "MonoDroid",
            "MonoDroid",
            "MonoDroid",
            PlatformAntiAliasing.AA4x | PlatformAntiAliasing.Multisample,
            PlatformDepthBuffer.BitDepth16 | PlatformDepthBuffer.NonLinearZ,
            PlatformMode.Debug,
            "de.welvofen.soulcrafttechdemo"
        );

        public static PlatformConfiguration SoulCraftAndroidPvr = new PlatformConfiguration
        (
            SoulCraftTechDemoProjectName,
            PlatformType.Android,
            PlatformDevice.AndroidPvr,
            PlatformCategory.Mobile,
            PlatformQuality.High,
            new Size(854, 480),
            "Static Dummy Generated Configuration!",
            "OpenGLES20",
            "MonoDroid",
            "MonoDroid",
            "MonoDroid",
            PlatformAntiAliasing.None,
            PlatformDepthBuffer.BitDepth16,
            PlatformMode.Debug,
            "de.welvofen.soulcrafttechdemo"
        );

        public static PlatformConfiguration SoulCraftTechDemoAndroidAti = new PlatformConfiguration
        (
            SoulCraftTechDemoProjectName,
            PlatformType.Android,
            PlatformDevice.AndroidAti,
            PlatformCategory.Mobile,
            PlatformQuality.High,
            new Size(854, 480),
            "Static Dummy Generated Configuration!",
            "OpenGLES20",
            "MonoDroid",
            "MonoDroid",
            "MonoDroid",
            PlatformAntiAliasing.None,
            PlatformDepthBuffer.BitDepth16,
            PlatformMode.Debug,
            "de.welvofen.soulcrafttechdemo"
        );

        public static PlatformConfiguration SoulCraftTechDemoiOSiPhone4 = new PlatformConfiguration
        (
            SoulCraftTechDemoProjectName,
            PlatformType.iOS,
            PlatformDevice.iOSiPhone4,
            PlatformCategory.Mobile,
            PlatformQuality.High,
            new Size(960, 640),
            "Static Dummy Generated Configuration!",
            "OpenGLES20",
            "MonoTouch",
            "MonoTouch",
            "MonoTouch",
            PlatformAntiAliasing.None,
            PlatformDepthBuffer.BitDepth16 | PlatformDepthBuffer.NonLinearZ,
            PlatformMode.Debug,
            "TEAM_ID_PLACEHOLDER.de.welvofen.Delta|iPhone Developer: Jane Sample (CERT_ID_PLACEHOLDER)"
        );

        /// <summary>
        /// This preset uses the iPhone4 device value with a 480x320 resolution; only the size
        /// separates it from SoulCraftTechDemoiOSiPhone4.
        /// </summary>
        public static PlatformConfiguration SoulCraftTechDemoiOSiPhone = new PlatformConfiguration
        (
            SoulCraftTechDemoProjectName,
            PlatformType.iOS,
            PlatformDevice.iOSiPhone4,
            PlatformCategory.Mobile,
            PlatformQuality.High,
            new Size(480, 320),
            "Static Dummy Generated Configuration!",
            "OpenGLES20",
            "MonoTouch",
            "MonoTouch",
            "MonoTouch",
            PlatformAntiAliasing.None,
            PlatformDepthBuffer.BitDepth16 | PlatformDepthBuffer.NonLinearZ,
            PlatformMode.Debug,
            "TEAM_ID_PLACEHOLDER.de.welvofen.Delta|iPhone Developer: Jane Sample (CERT_ID_PLACEHOLDER)"
        );

        public static PlatformConfiguration SoulCraftTechDemoiOSiPad = new PlatformConfiguration
        (
            SoulCraftTechDemoProjectName,
            PlatformType.iOS,
            PlatformDevice.iOSiPad,
            PlatformCategory.Tablet,
            PlatformQuality.Medium,
            new Size(1024, 768),
            "Static Dummy Generated Configuration!",
            "OpenGLES20",
            "MonoTouch",
            "MonoTouch",
            "MonoTouch",
            PlatformAntiAliasing.None,
            PlatformDepthBuffer.BitDepth16 | PlatformDepthBuffer.NonLinearZ,
            PlatformMode.Debug,
            "TEAM_ID_PLACEHOLDER.de.welvofen.Delta|iPhone Developer: Jane Sample (CERT_ID_PLACEHOLDER)"
        );

        public static PlatformConfiguration SoulCraftTechDemoWindowsXna = new PlatformConfiguration
        (
            SoulCraftTechDemoProjectName,
            PlatformType.Windows,
            PlatformDevice.None,
            PlatformCategory.PC,
            PlatformQuality.Medium,
            new Size(1024, 600),
            "Static Dummy Generated Configuration!",
            "Xna",
            "Windows",
            "Xna",
            "Xna",
            PlatformAntiAliasing.None,
            PlatformDepthBuffer.BitDepth16,
            PlatformMode.Debug,
            ""
        );

        public static PlatformConfiguration SoulCraftTechDemoWindowsPhone7 = new PlatformConfiguration
        (
            SoulCraftTechDemoProjectName,
            PlatformType.WindowsPhone7,
            PlatformDevice.WindowsPhone7,
            PlatformCategory.Mobile,
            PlatformQuality.Medium,
            new Size(800, 480),
            "Static Dummy Generated Configuration!",
            "Xna",
            "Xna",
            "Xna",
            "Xna",
            PlatformAntiAliasing.None,
            PlatformDepthBuffer.BitDepth16,
            PlatformMode.Debug,
            ""
        );

        /// <summary>
        /// The AndroidPng device keeps textures as PNG, which also stops PVR even with an ES
        /// module.
        /// </summary>
        public static PlatformConfiguration SoulcraftAndroidPng = new PlatformConfiguration
        (
            SoulCraftTechDemoProjectName,
            PlatformType.Android,
            PlatformDevice.AndroidPng,
            PlatformCategory.Mobile,
            PlatformQuality.Medium,
            new Size(854, 480),
            "Static Dummy Generated Configuration!",
            "OpenGLES20",
            "MonoDroid",
            "MonoDroid",
            "MonoDroid",
            PlatformAntiAliasing.None,
            PlatformDepthBuffer.BitDepth16,
            PlatformMode.Debug,
            "de.welvofen.soulcrafttechdemo"
        );

        /// <summary>
        /// The signing text here is different from the other Android presets.
        /// </summary>
        public static PlatformConfiguration SoulCraftAndroidEtc = new PlatformConfiguration
        (
            SoulCraftTechDemoProjectName,
            PlatformType.Android,
            PlatformDevice.AndroidEtc,
            PlatformCategory.Mobile,
            PlatformQuality.High,
            new Size(800, 480),
            "Static Dummy Generated Configuration!",
            "OpenGLES20",
            "MonoDroid",
            "MonoDroid",
            "MonoDroid",
            PlatformAntiAliasing.None,
            PlatformDepthBuffer.BitDepth16,
            PlatformMode.Debug,
            "de.welvofen.soulcraft"
        );
        /// <summary>
        /// This has an empty project name but otherwise uses the same values as the Windows OpenGL
        /// preset. Being a Windows configuration without Metro, it uses PNG textures.
        /// </summary>
        public static PlatformConfiguration Empty = new PlatformConfiguration
        (
            "",
            PlatformType.Windows,
            PlatformDevice.None,
            PlatformCategory.PC,
            PlatformQuality.High,
            new Size(1024, 600),
            "Empty platform configuration",
            "OpenTK",
            "Windows",
            "OpenTK",
            "Vlc",
            PlatformAntiAliasing.AA4x,
            PlatformDepthBuffer.BitDepth32,
            PlatformMode.Debug,
            ""
        );
    }
}
