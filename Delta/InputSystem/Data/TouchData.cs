using Delta.Utilities.Datatypes;

namespace Delta.InputSystem.Data
{
	/// <summary>
	/// One finger on the screen: its pointer id, where it is in quadratic space, where it was in
	/// the last tick and its state.
	/// </summary>
	public class TouchData
	{
		#region Properties
		/// <summary>
		/// Pointer id the platform gives the finger while it stays on the screen.
		/// </summary>
		public int Id { get; private set; }

		public Point Position { get; set; }

		public Point LastFramePosition { get; internal set; }

		public InputState InputState { get; internal set; }
		#endregion

		#region Constructor
		public TouchData(int setId, Point setPosition, Point setLastFramePosition, InputState setState)
		{
			Id = setId;
			Position = setPosition;
			LastFramePosition = setLastFramePosition;
			InputState = setState;
		}
		#endregion
	}
}
