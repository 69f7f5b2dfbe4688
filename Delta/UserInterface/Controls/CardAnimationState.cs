/*
 * States a card animation can be in: moving in, moving out, or idle.
 */
namespace Delta.UserInterface.Controls
{
	public enum CardAnimationState
	{
		MoveIn,
		MoveOut,
		None,

	}
}
