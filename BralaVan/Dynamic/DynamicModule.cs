using System;
using System.Collections.Generic;

namespace BralaVan.Dynamic
{
	/// <summary>
	/// Base of every engine module (time, input, graphics, content, rendering, ...). A module
	/// registers itself when it is created and from then on the Application runs it each tick,
	/// after the module it depends on.
	/// </summary>
	public abstract class DynamicModule
	{
		#region Variables
		/// <summary>
		/// Every module created so far, in the order they run.
		/// </summary>
		private static readonly List<DynamicModule> modules = new List<DynamicModule>();
		#endregion

		#region Properties
		public string Name { get; private set; }

		/// <summary>
		/// The module that has to run before this one, null if there is none.
		/// </summary>
		public Type DependsOn { get; private set; }

		/// <summary>
		/// Disabled modules stay registered but are not run.
		/// </summary>
		public bool IsEnabled { get; set; }

		/// <summary>
		/// When the module runs in a tick; Tick modules run before the game's code, Render modules
		/// after it.
		/// </summary>
		public virtual ModuleRunType ModuleRunType
		{
			get { return ModuleRunType.Tick; }
		}

		/// <summary>
		/// The registered modules in their run order.
		/// </summary>
		public static DynamicModule[] Modules
		{
			get
			{
				lock (modules)
				{
					return modules.ToArray();
				}
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Registers the module right after the last registered module of the type it depends on,
		/// or at the end when that one is not there.
		/// </summary>
		protected DynamicModule(string setName, Type setDependsOn)
		{
			Name = setName;
			DependsOn = setDependsOn;
			IsEnabled = true;
			// The application is the runner of all modules, not one of them.
			if (this is Application)
				return;

			lock (modules)
			{
				int index = modules.Count;
				if (setDependsOn != null)
					for (int num = modules.Count - 1; num >= 0; num--)
						if (setDependsOn.IsInstanceOfType(modules[num]))
						{
							index = num + 1;
							break;
						}
				modules.Insert(index, this);
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// One tick of this module.
		/// </summary>
		public virtual void Run()
		{
		}

		public override string ToString()
		{
			return GetType().Name + "(" + Name + ")";
		}
		#endregion
	}
}
