using System;

namespace BralaVan.Dynamic
{
	/// <summary>
	/// Operating system or console a platform configuration is made for.
	/// </summary>
	public enum PlatformType
	{
		Windows,
		WindowsPhone7,
		Android,
		iOS,
		Linux,
		Mac,
		PlayStation3,
		Wii
	}

	/// <summary>
	/// Device family inside a platform, mostly telling which texture format its GPU wants.
	/// </summary>
	public enum PlatformDevice
	{
		None,
		AndroidTegra,
		AndroidAti,
		AndroidEtc,
		AndroidPng,
		AndroidPvr,
		iOSiPhone4,
		iOSiPad,
		WindowsMetro,
		WindowsPhone7
	}

	public enum PlatformMode
	{
		Debug
	}

	public enum PlatformCategory
	{
		PC,
		Mobile,
		Tablet
	}

	public enum PlatformQuality
	{
		High,
		Medium
	}

	/// <summary>
	/// Flags, so a mode can be combined with the way its samples are taken.
	/// </summary>
	[Flags]
	public enum PlatformAntiAliasing
	{
		None = 0,
		AA4x = 1,
		Multisample = 2,
		CoverageSamples = 4,
		NVidiaCSAA = 8
	}

	/// <summary>
	/// Flags: a bit depth combined with how depth is stored and whether a depth buffer exists.
	/// </summary>
	[Flags]
	public enum PlatformDepthBuffer
	{
		BitDepth16 = 1,
		BitDepth32 = 2,
		NonLinearZ = 4,
		Exists = 8
	}

	/// <summary>
	/// Debug and profiling modes that can be switched on together.
	/// </summary>
	[Flags]
	public enum DebugMode
	{
		None = 0
	}
}
