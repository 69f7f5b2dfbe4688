using BralaVan;
using Delta.Platforms.MonoDroid;
using Delta.Utilities.Helpers;

namespace Example
{
	/// <summary>
	/// The game's part: the engine finds this MainStarter and runs it once the surface exists.
	/// The game counts its frames and quits after FramesToRun.
	/// </summary>
	public class ExampleGame : MonoDroidMainStarter
	{
		public const int FramesToRun = 30;

		public static int Frames { get; private set; }

		public override void StartMainMethod()
		{
			Application.Start(null, delegate
			{
				Frames++;
				if (Frames == FramesToRun)
				{
					Log.Info("Example game ran " + Frames + " frames, quitting");
					Application.Quit();
				}
			});
		}
	}
}
