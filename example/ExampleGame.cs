using BralaVan;
using Delta.InputSystem;
using Delta.Multimedia;
using Delta.Platforms.MonoDroid;
using Delta.Rendering;
using Delta.Rendering.Basics.Fonts;
using Delta.Rendering.Basics.Materials;
using Delta.Rendering.Enums;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Example
{
	/// <summary>
	/// The game's part: the engine finds this MainStarter and runs it once the surface exists.
	/// The game draws a text with its font and a sprite in every frame, counts its frames, plays a
	/// click when the screen is tapped and quits after FramesToRun.
	/// </summary>
	public class ExampleGame : MonoDroidMainStarter
	{
		public const int FramesToRun = 30;

		public static int Frames { get; private set; }

		public override void StartMainMethod()
		{
			Sound click = null;
			Font font = null;
			Material2D sprite = null;
			Application.Start(delegate
			{
				click = Sound.Create("Click");
				// The frame on the screen shows every layer, on a dark blue background.
				MaterialManager.RenderPass = RenderPasses.ScreenPass;
				Screen.BackgroundColor = new Color(0.1f, 0.15f, 0.3f, 1);
				font = new Font("ExampleFont", 16, FontStyle.Normal);
				sprite = new Material2D("ExampleSprite");
			}, delegate
			{
				Frames++;
				sprite.Draw(Rectangle.FromCenter(new Point(0.5f, 0.42f), new Size(0.15f)));
				font.Write(new Point(0.5f, 0.6f), "HELLO FROM DELTA!", Color.Yellow);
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
