using Delta.InputSystem.Buttons;
using Delta.InputSystem.Data;
using Delta.Utilities.Datatypes;

namespace Delta.InputSystem.Devices
{
	/// <summary>
	/// The mouse: its buttons, where it points in quadratic space and its scroll wheel. The
	/// platform class sets Position and adds to TotalScrollWheelData whenever the platform tells,
	/// and queues button changes for ChangeState in its Update, after this class's Update took over
	/// the position and wheel for the tick.
	/// </summary>
	public abstract class BaseMouse
	{
		#region Variables
		private readonly ButtonStates<MouseButton> buttons = new ButtonStates<MouseButton>();
		private Point nativePosition;
		private Point framePosition;
		private float lastTotalScrollWheelData;
		#endregion

		#region Properties
		/// <summary>
		/// Where the mouse was at the start of this tick; setting it moves the mouse for the next
		/// tick.
		/// </summary>
		public Point Position
		{
			get { return framePosition; }
			set { nativePosition = value; }
		}

		/// <summary>
		/// Position in the last tick.
		/// </summary>
		public Point LastFramePosition { get; private set; }

		/// <summary>
		/// Everything the wheel turned since the start; positive is away from the user.
		/// </summary>
		public float TotalScrollWheelData { get; set; }

		/// <summary>
		/// What the wheel turned since the last tick.
		/// </summary>
		public float ScrollWheelDelta { get; private set; }
		#endregion

		#region Methods
		public InputState GetState(MouseButton button)
		{
			return buttons.Get(button);
		}

		/// <summary>
		/// A button was pressed or released.
		/// </summary>
		protected void ChangeState(MouseData data)
		{
			buttons.Change(data.Button, data.InputState);
		}

		/// <summary>
		/// Starts the tick: buttons move on from their last state, and the position and wheel
		/// turn set since the last tick become this tick's.
		/// </summary>
		protected virtual void Update()
		{
			buttons.Advance();
			LastFramePosition = framePosition;
			framePosition = nativePosition;
			float total = TotalScrollWheelData;
			ScrollWheelDelta = total - lastTotalScrollWheelData;
			lastTotalScrollWheelData = total;
		}

		/// <summary>
		/// Run by Input once per tick; true when the mouse moved, turned its wheel or a button
		/// was pressed or released.
		/// </summary>
		internal bool UpdateDevice()
		{
			Update();
			return framePosition != LastFramePosition || ScrollWheelDelta != 0 || buttons.HasChanged;
		}
		#endregion
	}
}
