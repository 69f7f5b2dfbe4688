using System.Collections.Generic;
using Delta.UserInterface.Controls;

namespace Delta.UserInterface.Hooks
{
	/// <summary>
	/// A hook of the game: hears every global user interface event and returns true to consume
	/// it (a consumed ButtonPressed does not raise the control's Released).
	/// </summary>
	public delegate bool HookDelegate(HookEventTypes eventType, BaseControl control);

	/// <summary>
	/// The global hooks (BaseElement.HookManager): controls and scenes report their events here,
	/// and the game's hooks may consume them.
	/// </summary>
	public class HookManager
	{
		#region Variables
		private readonly List<HookDelegate> hooks = new List<HookDelegate>();
		#endregion

		#region Methods
		public void Add(HookDelegate hook)
		{
			lock (hooks)
				hooks.Add(hook);
		}

		public void Remove(HookDelegate hook)
		{
			lock (hooks)
				hooks.Remove(hook);
		}

		/// <summary>
		/// Every hook hears the event; true when at least one of them consumed it.
		/// </summary>
		public bool ProcessEvent(HookEventTypes eventType, BaseControl control)
		{
			HookDelegate[] current;
			lock (hooks)
				current = hooks.ToArray();
			bool consumed = false;
			foreach (HookDelegate hook in current)
				consumed |= hook(eventType, control);
			return consumed;
		}
		#endregion
	}
}
