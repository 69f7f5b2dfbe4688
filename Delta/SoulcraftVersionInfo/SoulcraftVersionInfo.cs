using System;

namespace Delta.SoulcraftVersionInfo
{
	/// <summary>
	/// Version of this build of the game.
	/// </summary>
	public static class SoulcraftVersion
	{
		public static readonly Version CurrentVersion = new Version(1, 0);

		/// <summary>
		/// Paid builds show no ads; this build is the free one.
		/// </summary>
		public static bool IsAdFree { get; private set; }
	}

	/// <summary>
	/// Store data of the platform the game is built for.
	/// </summary>
	public class PlatformInfo
	{
		/// <summary>
		/// The store's licensing key of the app. Each release build enters its own; this one has
		/// none, so no licence check can succeed with it.
		/// </summary>
		public string StorePublicKey = "";

		/// <summary>
		/// Version code of the main expansion file, part of its name main.VERSION.PACKAGE.obb.
		/// </summary>
		public int ExpansionMainVersion = 1;

		/// <summary>
		/// Version code of the patch expansion file; empty while the game has no patch.
		/// </summary>
		public string ExpansionPatchVersion = "";

		/// <summary>
		/// Sizes in bytes of the expansion files uploaded to the store (0: none).
		/// </summary>
		public long ExpansionMainFileSizeBytes;
		public long ExpansionPatchFileSizeBytes;
	}

	public static class PlatformHelper
	{
		private static readonly PlatformInfo platform = new PlatformInfo();

		public static PlatformInfo GetPlatform()
		{
			return platform;
		}
	}
}

namespace SoulcraftVersionInfo
{
	/// <summary>
	/// The same version info under the game assembly's own namespace.
	/// </summary>
	public static class SoulcraftVersion
	{
		public static Version CurrentVersion
		{
			get { return Delta.SoulcraftVersionInfo.SoulcraftVersion.CurrentVersion; }
		}
	}
}
