using Delta.UserInterface.Base;

namespace Delta.UserInterface.Effects
{
	/// <summary>
	/// An effect a scene shows behind its controls (BaseScene.AddEffect): it is updated and drawn
	/// with the scene while the scene is open and DisableBackgroundEffects is off.
	/// </summary>
	public abstract class BaseEffect
	{
		#region Properties
		/// <summary>
		/// The scene the effect belongs to, set by AddEffect; its DrawArea and ClipArea are where
		/// the effect draws.
		/// </summary>
		public BaseElement Parent { get; set; }
		#endregion

		#region Methods
		public abstract void Update();

		public abstract void Draw();
		#endregion
	}
}
