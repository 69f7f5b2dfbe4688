using Delta.InputSystem.Buttons;
using Delta.InputSystem.Data;
using Delta.Utilities.Datatypes;

namespace Delta.InputSystem.Devices
{
	/// <summary>
	/// A gamepad: its buttons, two sticks and two triggers. The platform class writes the stick
	/// and trigger values whenever the platform tells, and queues button changes for ChangeState
	/// in its Update, after this class's Update moved the buttons on from the last tick. Pads get
	/// the ids 0, 1, 2, ... in the order they are created.
	/// </summary>
	public abstract class BaseGamePad
	{
		#region Variables
		private static int createdPads;
		private readonly ButtonStates<GamePadButton> buttons = new ButtonStates<GamePadButton>();

		protected GamePadStickData leftStickData;
		protected GamePadStickData rightStickData;
		protected GamePadTriggerData leftTriggerData;
		protected GamePadTriggerData rightTriggerData;

		/// <summary>
		/// Stick and trigger values of the last tick, to see which moved.
		/// </summary>
		private Point lastLeftStick, lastRightStick;
		private float lastLeftTrigger, lastRightTrigger;
		#endregion

		#region Properties
		/// <summary>
		/// Which pad this is, 0 for the first.
		/// </summary>
		public int Id { get; private set; }

		/// <summary>
		/// How many pads the platform reports.
		/// </summary>
		public abstract int NumberOfConnectedGamepads { get; }
		#endregion

		#region Constructor
		protected BaseGamePad()
		{
			Id = createdPads++;
		}
		#endregion

		#region Methods
		public InputState GetState(GamePadButton button)
		{
			return buttons.Get(button);
		}

		public Point GetStickPosition(GamePadStick stick)
		{
			return stick == GamePadStick.Left ? leftStickData.Position : rightStickData.Position;
		}

		public float GetTriggerValue(GamePadTrigger trigger)
		{
			return trigger == GamePadTrigger.Left ? leftTriggerData.Value : rightTriggerData.Value;
		}

		/// <summary>
		/// Shakes the pad with these strengths from 0 to 1.
		/// </summary>
		public abstract void Rumble(float setLeftRumble, float setRightRumble);

		/// <summary>
		/// Looks for the connected pads again; here every button is let go and the sticks and
		/// triggers are back at rest.
		/// </summary>
		public virtual void Reload()
		{
			buttons.Clear();
			leftStickData.Position = Point.Zero;
			rightStickData.Position = Point.Zero;
			leftTriggerData.Value = 0;
			rightTriggerData.Value = 0;
		}

		/// <summary>
		/// A button was pressed or released.
		/// </summary>
		protected void ChangeState(GamePadData data)
		{
			buttons.Change(data.Button, data.InputState);
		}

		/// <summary>
		/// Starts the tick: buttons move on from their last state.
		/// </summary>
		protected virtual void Update()
		{
			buttons.Advance();
		}

		/// <summary>
		/// Run by Input once per tick; true when a button was pressed or released or a stick or
		/// trigger moved since the last tick.
		/// </summary>
		internal bool UpdateDevice()
		{
			Update();
			Point left = leftStickData.Position, right = rightStickData.Position;
			float leftTrigger = leftTriggerData.Value, rightTrigger = rightTriggerData.Value;
			bool moved = left != lastLeftStick || right != lastRightStick ||
				leftTrigger != lastLeftTrigger || rightTrigger != lastRightTrigger;
			lastLeftStick = left;
			lastRightStick = right;
			lastLeftTrigger = leftTrigger;
			lastRightTrigger = rightTrigger;
			return buttons.HasChanged || moved;
		}
		#endregion
	}
}
