using Delta.UserInterface.Base;
using Delta.UserInterface.Controls;

namespace Delta.UserInterface.Hooks
{
	/// <summary>
	/// Events that fired in global hook process.
	/// </summary>
	public enum HookEventTypes
	{
		/// <summary>
		/// Fired on a button press.
		/// </summary>
		ButtonPressed,
		/// <summary>
		/// Fired on scene opening.
		/// </summary>
		SceneOpened,
		/// <summary>
		/// Fired on scene closing.
		/// </summary>
		SceneClosed,
		/// <summary>
		/// Fired on scene update processing.
		/// </summary>
		SceneUpdated,
		/// <summary>
		/// Fired if active tile changes.
		/// </summary>
		ActiveTileChanged,
		/// <summary>
		/// Fired if card animation finished.
		/// </summary>
		CardAnimationFinished,

	}
}
