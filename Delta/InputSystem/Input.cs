using BralaVan;
using BralaVan.Dynamic;
using Delta.InputSystem.Devices;

namespace Delta.InputSystem
{
	/// <summary>
	/// The input module: creates the platform's devices through the Factory when the engine
	/// starts, updates them once per tick after Time and before the game's code, and remembers
	/// which of touch screen, mouse and gamepad was used last (keys leave that as it is).
	/// </summary>
	public class Input : DynamicModule
	{
		#region Properties
		public static BaseTouch Touch { get; private set; }

		public static BaseMouse Mouse { get; private set; }

		public static BaseKeyboard Keyboard { get; private set; }

		public static BaseGamePad GamePad { get; private set; }

		public static BaseAccelerometer Accelerometer { get; private set; }

		/// <summary>
		/// The device used last, Touch until another one is used.
		/// </summary>
		public static DeviceType ActiveDevice { get; private set; }

		/// <summary>
		/// When true a gamepad takes the input of every connected pad, not only of its own.
		/// </summary>
		public static bool MergeGamePadInput { get; set; }
		#endregion

		#region Constructor
		public Input()
			: base("Input", typeof(Time))
		{
			Touch = Factory.Create<BaseTouch>();
			Mouse = Factory.Create<BaseMouse>();
			Keyboard = Factory.Create<BaseKeyboard>();
			GamePad = Factory.Create<BaseGamePad>();
			Accelerometer = Factory.Create<BaseAccelerometer>();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Updates every device; when several were used in this tick the gamepad wins over the
		/// mouse and the mouse over the touch screen.
		/// </summary>
		public override void Run()
		{
			if (Keyboard != null)
				Keyboard.UpdateDevice();
			if (Touch != null && Touch.UpdateDevice())
				ActiveDevice = DeviceType.Touch;
			if (Mouse != null && Mouse.UpdateDevice())
				ActiveDevice = DeviceType.Mouse;
			if (GamePad != null && GamePad.UpdateDevice())
				ActiveDevice = DeviceType.GamePad;
		}
		#endregion
	}
}
