using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BralaVan.Dynamic.Attributes;
using Delta.Utilities.Helpers;

namespace BralaVan.Dynamic
{
	/// <summary>
	/// Creates engine types through their platform implementation: for a base type it picks the
	/// concrete class in the loaded assemblies that fits best. A class in one of the modules named
	/// in Settings.Debug wins, then the higher priority from the AssemblyFallbackList (50 for a
	/// class it does not name), then the more derived class. Modules and Singleton classes are
	/// created once.
	/// </summary>
	public static class Factory
	{
		#region Variables
		private static Dictionary<string, List<ImplementingType>> implementingTypeMap;
		private static readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();
		private const int DefaultPriority = 50;
		#endregion

		#region Methods
		/// <summary>
		/// Creates the implementation of T with the given constructor arguments, null when no class
		/// implements T or creating it fails.
		/// </summary>
		public static T Create<T>(params object[] args) where T : class
		{
			Type implementation = GetImplementationFromLoadedAssemblies(typeof(T));
			if (implementation == null)
			{
				Log.Warning("No implementation found for " + typeof(T).Name, false);
				return null;
			}

			try
			{
				bool isSingleton = typeof(DynamicModule).IsAssignableFrom(implementation) ||
					implementation.IsDefined(typeof(SingletonAttribute), true);
				if (!isSingleton)
					return (T)CreateInstance(implementation, args);
				lock (singletons)
				{
					object instance;
					if (!singletons.TryGetValue(implementation, out instance))
					{
						instance = CreateInstance(implementation, args);
						singletons.Add(implementation, instance);
					}
					return (T)instance;
				}
			}
			catch (Exception ex)
			{
				Log.Warning("Failed to create " + implementation + ": " +
					(ex.InnerException ?? ex).Message, false);
				return null;
			}
		}

		/// <summary>
		/// The best concrete class for baseType in the loaded assemblies (baseType itself when it
		/// is concrete and nothing fits better), null when there is none.
		/// </summary>
		public static Type GetImplementationFromLoadedAssemblies(Type baseType)
		{
			Type best = null;
			int bestModuleMatch = 0, bestPriority = 0, bestDepth = 0;
			ImplementingType bestEntry = null;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				// Only the base type's own assembly and those built against it can hold a class
				// deriving from it.
				if (assembly.IsDynamic || (assembly != baseType.Assembly &&
					!assembly.GetReferencedAssemblies().Any(name => name.Name == baseType.Assembly.GetName().Name)))
					continue;
				foreach (Type type in GetTypes(assembly))
				{
					if (!type.IsClass || type.IsAbstract || type.ContainsGenericParameters ||
						!baseType.IsAssignableFrom(type))
						continue;

					ImplementingType entry = GetFallbackEntry(baseType, type);
					int moduleMatch = IsInSelectedModule(type) ? 1 : 0;
					int priority = entry != null ? entry.Priority : DefaultPriority;
					int depth = GetDepth(type);
					if (best == null || moduleMatch > bestModuleMatch ||
						(moduleMatch == bestModuleMatch && (priority > bestPriority ||
						(priority == bestPriority && depth > bestDepth))))
					{
						best = type;
						bestEntry = entry;
						bestModuleMatch = moduleMatch;
						bestPriority = priority;
						bestDepth = depth;
					}
				}
			}
			if (bestEntry != null)
				bestEntry.CheckIfDependencyAssemblyIsUpdated();
			return best;
		}

		/// <summary>
		/// Creates type with its constructor for these arguments, public or not.
		/// </summary>
		public static object CreateInstance(Type type, params object[] args)
		{
			return Activator.CreateInstance(type,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
				args != null && args.Length > 0 ? args : null, null);
		}

		private static IEnumerable<Type> GetTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				return ex.Types.Where(type => type != null);
			}
		}

		/// <summary>
		/// The AssemblyFallbackList entry naming type for the base type's short name, if any.
		/// </summary>
		private static ImplementingType GetFallbackEntry(Type baseType, Type type)
		{
			if (implementingTypeMap == null)
			{
				var map = new Dictionary<string, List<ImplementingType>>();
				AssemblyFallbackList.FillExtraAssemblyTypeMap(map);
				implementingTypeMap = map;
			}
			List<ImplementingType> list;
			if (implementingTypeMap.TryGetValue(baseType.Name, out list))
				foreach (ImplementingType entry in list)
					if (entry.TypeName == type.FullName)
						return entry;
			return null;
		}

		/// <summary>
		/// True when the type's namespace names one of the graphic, input, audio, video or physics
		/// modules chosen in the debug settings.
		/// </summary>
		private static bool IsInSelectedModule(Type type)
		{
			DebugSettings debug = Settings.Debug;
			string typeNamespace = "." + type.Namespace + ".";
			foreach (string moduleList in new[] { debug.GraphicModule, debug.InputModule,
				debug.AudioModule, debug.VideoModule, debug.PhysicsModule })
				if (moduleList != null)
					foreach (string module in moduleList.Split(','))
						if (module.Trim().Length > 0 && typeNamespace.Contains("." + module.Trim() + "."))
							return true;
			return false;
		}

		private static int GetDepth(Type type)
		{
			int depth = 0;
			for (; type != null; type = type.BaseType)
				depth++;
			return depth;
		}
		#endregion
	}
}
