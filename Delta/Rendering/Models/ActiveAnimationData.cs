/*
 * State of the playing clip and the one clip it blends from.
 */
namespace Delta.Rendering.Models {
	internal struct ActiveAnimationData {
		public float ElapsedTime;
		public float RemainingTime;
		public float TotalTime;
		public AnimationData animation;
		/// <summary>
		/// Stays zero or one.
		/// </summary>
		public int NumberOfBlendTargets;
		public AnimationData blendingAnimation;
		public float blendingTime;
	}
}
