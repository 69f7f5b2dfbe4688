using System.Collections.Generic;
using System.Collections.ObjectModel;
using Delta.InputSystem.Data;

namespace Delta.InputSystem.Devices
{
	/// <summary>
	/// The touch screen: every finger on it as a TouchData, in the order the fingers went down.
	/// The platform class turns the platform's events into ChangeState calls and moves of the
	/// touches in its Update, after this class's Update ended the last tick: a finger that went
	/// down is Pressed for one tick and then Down, a finger that was lifted is Released for one
	/// tick and then gone.
	/// </summary>
	public abstract class BaseTouch
	{
		#region Variables
		private readonly List<TouchData> touches = new List<TouchData>();
		#endregion

		#region Properties
		/// <summary>
		/// The touches of this tick, the first finger down first.
		/// </summary>
		public IList<TouchData> ActiveButtons { get; private set; }
		#endregion

		#region Constructor
		protected BaseTouch()
		{
			ActiveButtons = new ReadOnlyCollection<TouchData>(touches);
		}
		#endregion

		#region Methods
		/// <summary>
		/// State of the touch at this index of ActiveButtons, NONE when there are fewer touches.
		/// </summary>
		public InputState GetState(int index)
		{
			return index >= 0 && index < touches.Count ? touches[index].InputState : InputState.NONE;
		}

		/// <summary>
		/// The touch of the finger with this pointer id, null when that finger is not on the screen.
		/// </summary>
		public TouchData GetActiveTouch(int id)
		{
			foreach (TouchData touch in touches)
				if (touch.Id == id)
					return touch;
			return null;
		}

		/// <summary>
		/// A finger went down (Pressed) or was lifted (Released) at data.Position; a lift of a
		/// finger that is not on the screen is ignored.
		/// </summary>
		protected void ChangeState(TouchData data)
		{
			TouchData touch = GetActiveTouch(data.Id);
			if (data.InputState == InputState.Pressed)
			{
				if (touch == null)
					touches.Add(new TouchData(data.Id, data.Position, data.Position, InputState.Pressed));
				else
				{
					touch.Position = data.Position;
					touch.InputState = InputState.Pressed;
				}
			}
			else if (data.InputState == InputState.Released && touch != null)
			{
				touch.Position = data.Position;
				touch.InputState = InputState.Released;
			}
		}

		/// <summary>
		/// Ends the last tick: lifted fingers are gone, pressed ones are held, and every touch
		/// remembers its position as LastFramePosition.
		/// </summary>
		protected virtual void Update()
		{
			touches.RemoveAll(touch => touch.InputState == InputState.Released);
			foreach (TouchData touch in touches)
			{
				if (touch.InputState == InputState.Pressed)
					touch.InputState = InputState.Down;
				touch.LastFramePosition = touch.Position;
			}
		}

		/// <summary>
		/// Run by Input once per tick; true when a finger went down, moved or was lifted.
		/// </summary>
		internal bool UpdateDevice()
		{
			Update();
			return touches.Exists(touch => touch.InputState != InputState.Down ||
				touch.Position != touch.LastFramePosition);
		}
		#endregion
	}
}
