using System.Collections.Generic;
using BralaVan.Dynamic;
using Delta.Rendering.Basics.Materials;
using Delta.Rendering.Enums;
using Delta.UserInterface.Commands;
using Delta.UserInterface.Scenes;

namespace Delta.UserInterface.Manager
{
	/// <summary>
	/// The user interface module: each tick, after the CommandManager turned the input into
	/// commands, it updates the scenes the game added and then draws them, in the order they were
	/// added (a closed scene does neither). It also makes the materials the UI draws with.
	/// </summary>
	public class UI : DynamicModule
	{
		#region Variables
		private static readonly List<BaseScene> scenes = new List<BaseScene>();
		#endregion

		#region Constructor
		/// <summary>
		/// The CommandManager is created with the UI: its first use registers it to run after
		/// Input, so the scenes update with the commands of the same tick.
		/// </summary>
		public UI()
			: base("UI", typeof(CommandManager))
		{
			_ = CommandManager.Instance;
		}
		#endregion

		#region Methods
		/// <summary>
		/// The UI runs the scene from now on; it shows while it is open.
		/// </summary>
		public static void Add(BaseScene scene)
		{
			lock (scenes)
				if (!scenes.Contains(scene))
					scenes.Add(scene);
		}

		public static void Remove(BaseScene scene)
		{
			lock (scenes)
				scenes.Remove(scene);
		}

		/// <summary>
		/// A material for the user interface: drawn with Material2DColored.Draw(area, clipArea,
		/// rotation), which clips on the GUIRoundedDynamic layer only.
		/// </summary>
		public static Material2DColored GetMaterial(string name)
		{
			var material = new Material2DColored(name);
			material.DrawLayer = RenderLayer.GUIRoundedDynamic;
			return material;
		}

		public override void Run()
		{
			BaseScene[] current;
			lock (scenes)
				current = scenes.ToArray();
			foreach (BaseScene scene in current)
				scene.Update();
			foreach (BaseScene scene in current)
				scene.Draw();
		}
		#endregion
	}
}
