using System;
using System.IO;

using Android.Content;
using Android.OS;
using Android.Runtime;

using BralaVan.Dynamic;
using BralaVan.Dynamic.Impl;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.Platforms.MonoDroid
{
    //Diese Klasse besitzt Methoden, um die Systemeigenschaften vom PC herauszufinden.
    [Preserve( AllMembers = true )]
    public static class SystemInformation
    {
        // Get RAM Infos
        private static float maxRam, usedRam, availableRam;

        /// <summary>
        /// Name des PCs oder Telefones.
        /// </summary>
        public static string MachineName { get; private set; }

        /// <summary>
        /// Maximaler Prozessortakt in Megahertz.
        /// </summary>
        public static float CpuSpeed { get; private set; }

        /// <summary>
        /// Anzahl der logischen CPU's.
        /// </summary>
        public static int CoreCount { get; private set; }

        /// <summary>
        /// Maximale Größe des Speichermoduls in Megabyte.
        /// Derzeit nur für Android implementiert, auf einem PC immer 0.
        /// </summary>
        /// <returns>Maximale Größe des Speichermoduls</returns>
        public static float MaxRam
        {
            // Each read re-parses /proc/meminfo, so values are current but the call costs file
            // I/O.
            get
            {
                UpdateRamInfo();
                return maxRam;
            }
        }

        /// <summary>
        /// Benutzte Größe des Speichermoduls in Megabyte.
        /// Derzeit nur für Android implementiert, auf einem PC immer 0.
        /// </summary>
        /// <returns>Belegte Größe des Speichermoduls</returns>
        public static float UsedRam
        {
            get
            {
                UpdateRamInfo();
                return usedRam;
            }
        }

        /// <summary>
        /// Freie Größe des Speichermoduls in Megabyte.
        /// Derzeit nur für Android implementiert, auf einem PC immer 0.
        /// </summary>
        /// <returns>Freie Größe des Speichermoduls</returns>
        public static float AvailableRam
        {
            get
            {
                UpdateRamInfo();
                return availableRam;
            }
        }

        // Versions
        /// <summary>
        /// Gibt an, ob die Grafikkarte einen Shader unterstützt.
        /// </summary>
        public static bool IsShaderSupported
        {
            // Shader support comes from the SDK level check in the static constructor, not from
            // the GPU.
            get { return MaxPixelShader.Major > 0; }
        }

        /// <summary>
        /// Version des höchsten Vertex Shaders, der unterstützt wird.
        /// </summary>
        public static Version MaxVertexShader
        {
            get { return MaxPixelShader; }
        }

        /// <summary>
        /// Versionsnummer des höchsten Pixel Shaders, der unterstützt wird.
        /// </summary>
        public static Version MaxPixelShader { get; private set; }

        // CPU Usage
        static CpuUsage cpuUsage;

        /// <summary>
        /// Gibt die relative CPU Nutzung für jeden Kern an.
        /// </summary>
        public static float[] CpuUsage
        {
            get
            {
                cpuUsage.Update();

                // Returns the CpuUsage object's internal array, so callers see it change on the
                // next read.
                return cpuUsage.relCpuTimes;
            }
        }

        static long? deviceIdentifier;
        public static long? DeviceIdentifier
        {
            get
            {
                if ( deviceIdentifier == null )
                {
                    GenerateAndStoreNewDeviceIdentifier( Path.Combine( DirectoryHelper.GetBaseDataDirectory(), "setup.dat" ) );
                }

                return deviceIdentifier;
            }
        }

        static Size? displaySize;
        public static Size DisplaySize
        {
            get
            {
                if ( displaySize == null )
                {
                    Android.Util.DisplayMetrics displayMetrics = new Android.Util.DisplayMetrics();
                    MonoDroidActivity.Current.WindowManager.DefaultDisplay.GetMetrics( displayMetrics );

                    // Dividing pixels by dpi gives inches; for example 1080 px at 400 dpi is 2.7
                    // in. Width is stored as the longer side, so orientation does not matter.
                    float width = displayMetrics.WidthPixels / displayMetrics.Xdpi;
                    float height = displayMetrics.HeightPixels / displayMetrics.Ydpi;
                    float max = MathHelper.Max( width, height );
                    float min = MathHelper.Min( width, height );

                    displaySize = new Size( max, min );

                    Android.Util.Log.Info( "DPI", "#### device size is: " + displaySize );
                }

                return displaySize.Value;
            }
        }

        static bool? isSmallDevice;
        public static bool IsSmallDevice
        {
            get
            {
                if ( isSmallDevice == null )
                {
                    Android.Util.DisplayMetrics displayMetrics = new Android.Util.DisplayMetrics();
                    MonoDroidActivity.Current.WindowManager.DefaultDisplay.GetMetrics( displayMetrics );

                    float width = displayMetrics.WidthPixels / displayMetrics.Xdpi;
                    float height = displayMetrics.HeightPixels / displayMetrics.Ydpi;
                    float displayIn = MathHelper.Max( width, height );

                    Android.Util.Log.Info( "DPI", "#### device size in inch: " + displayIn );

                    // The longer side is measured, so a phone with a long side under 5 inches
                    // counts as small.
                    isSmallDevice = ( displayIn < 5 );
                }

                return isSmallDevice == true;
            }
        }

        #region Constructor

        static SystemInformation()
        {
            MachineName = Build.Device;
            CoreCount = GetCpuCount();
            // Shader version 2.0 is assumed from API level 8 on, and 1.1 below that.
            MaxPixelShader = ( (int)Build.VERSION.SdkInt >= 8 ) ? new Version( 2, 0 ) : new Version( 1, 1 );

            Log.ExtraHardwareInfo += ", MaxVertexShader: " + MaxVertexShader + " MaxPixelShader: " + MaxPixelShader;

            cpuUsage = new CpuUsage( CoreCount );
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// Parses /proc/cpuinfo to get the number of processors.
        /// </summary>
        /// <returns>The number of processors.</returns>
        private static int GetCpuCount()
        {
            string cpuinfo = File.ReadAllText( "/proc/cpuinfo" );

            // Each "processor" becomes one character shorter, so the length difference counts its
            // occurrences; at least 1 is returned.
            string temp = cpuinfo.Replace( "processor", "processo" );

            return MathHelper.Max( cpuinfo.Length - temp.Length, 1 );
        }

        /// <summary>
        /// Updates the MaxRam RAM, UsedRam RAM and AvailableRam RAM fields
        /// in Megabyte.
        /// </summary>
        private static void UpdateRamInfo()
        {
            foreach ( string line in File.ReadAllLines( "/proc/meminfo" ) )
            {
                if ( line.StartsWith( "MemFree:" ) )
                {
                    // Strips spaces, tabs and the unit to get a kB integer, then divides by 1024
                    // to get MB; for example 2048000 kB gives 2000. The division is integer
                    // division, so fractions are lost.
                    availableRam = int.Parse( line.Replace( " ", "" ).Replace( "\t", "" ).Replace( "kB", "" ).Replace( "MemFree:", "" ) ) / 1024;
                }
                else if ( line.StartsWith( "MemTotal:" ) )
                {
                    maxRam = int.Parse( line.Replace( " ", "" ).Replace( "\t", "" ).Replace( "kB", "" ).Replace( "MemTotal:", "" ) ) / 1024;
                }
            }

            usedRam = maxRam - availableRam;
        }

        private static bool wakeLockActive = false;
        private static PowerManager.WakeLock wakeLock;

        /// <summary>
        /// Makes the lock lazily. Acquire and Release are not balanced here; Release is skipped
        /// when nothing is held.
        /// </summary>
        public static void SetKeepScreenOn( bool keepOn )
        {
            if ( wakeLock == null )
            {
                PowerManager power = (PowerManager)MonoDroidActivity.Current.GetSystemService( Context.PowerService );
                if ( power != null )
                {
                    wakeLock = power.NewWakeLock( WakeLockFlags.ScreenBright, "SoulcraftLock" );
                }
            }

            if ( wakeLock != null )
            {
                wakeLockActive = keepOn;
                if ( keepOn )
                {
                    wakeLock.Acquire();
                }
                else if ( wakeLock.IsHeld )
                {
                    wakeLock.Release();
                }
            }
        }

        /// <summary>
        /// Releases the lock while paused but keeps wakeLockActive, so ReStoreKeepScreenOn knows
        /// whether to acquire it again.
        /// </summary>
        public static void StoreKeepScreenOnAndDisable()
        {
            try
            {
                if ( wakeLockActive && wakeLock != null )
                {
                    wakeLock.Release();
                }
            }
            catch ( Exception ex )
            {
                Log.Warning( ex.ToString(), false );
            }
        }

        private static void GenerateAndStoreNewDeviceIdentifier( string filePath )
        {
            // The filePath argument is not used; a new identifier is made once per process and
            // nothing is stored.
            deviceIdentifier = RandomHelper.CreateDeviceIdentifier();
        }

        public static void ReStoreKeepScreenOn()
        {
            try
            {
                if ( wakeLockActive && wakeLock != null )
                {
                    wakeLock.Acquire();
                }
            }
            catch ( Exception ex )
            {
                Log.Warning( ex.ToString(), false );
            }
        }

        public static string GetDeviceLanguage()
        {
            return Java.Util.Locale.Default.Language;
        }

        #endregion
    }
}
