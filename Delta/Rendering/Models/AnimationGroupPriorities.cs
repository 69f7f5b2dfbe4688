/*
 * Ranks animation groups from Deactivated at -1 through Highest at 4.
 */
namespace Delta.Rendering.Models {
	public enum AnimationGroupPriorities {
		Deactivated = -1,
		Lowest = 0,
		Low,
		Normal,
		High,
		Highest
	}
}
