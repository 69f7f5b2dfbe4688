using BralaVan;
using Delta.InputSystem;
using Delta.Multimedia;
using Delta.Platforms.MonoDroid;
using Delta.Utilities.Helpers;

namespace Example
{
	/// <summary>
	/// The game's part: the engine finds this MainStarter and runs it once the surface exists.
	/// The game counts its frames, plays a click when the screen is tapped and quits after
	/// FramesToRun.
	/// </summary>
	public class ExampleGame : MonoDroidMainStarter
	{
		public const int FramesToRun = 30;

		public static int Frames { get; private set; }

		public override void StartMainMethod()
		{
			Sound click = null;
			Application.Start(delegate
			{
				click = Sound.Create("Click");
			}, delegate
			{
				Frames++;
				if (Input.Touch.GetState(0) == InputState.Released)
				{
					Log.Info("Tapped, playing the click");
					click.Play();
				}
				if (Frames == FramesToRun)
				{
					Log.Info("Example game ran " + Frames + " frames, quitting");
					Application.Quit();
				}
			});
		}
	}
}
