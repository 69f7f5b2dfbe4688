using System;
using System.Collections.Generic;
using System.Reflection;

namespace Delta.Utilities.Helpers
{
	/// <summary>
	/// Numbers the kinds of a class family: every concrete class deriving from a base class gets a
	/// dense identifier, 0 to count - 1, in the order of their full names.
	/// </summary>
	public static class IdentifierHelper
	{
		#region Constants
		private const BindingFlags StaticMember =
			BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
		#endregion

		#region Methods
		/// <summary>
		/// Finds every concrete class deriving from T in the loaded assemblies, sets each one's
		/// own static field identifierField to its number, and sets T's static fields countField
		/// (the number of classes) and typeMapField (the classes in number order).
		/// </summary>
		public static void AssignIdentifiers<T>(string identifierField, string countField, string typeMapField)
		{
			var types = new List<Type>();
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] assemblyTypes;
				try
				{
					assemblyTypes = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException ex)
				{
					assemblyTypes = ex.Types;
				}
				foreach (Type type in assemblyTypes)
					if (type != null && type.IsClass && !type.IsAbstract && typeof(T).IsAssignableFrom(type))
						types.Add(type);
			}
			types.Sort((a, b) => string.CompareOrdinal(a.FullName, b.FullName));

			for (int index = 0; index < types.Count; index++)
				GetStaticField(types[index], identifierField, true).SetValue(null, index);
			GetStaticField(typeof(T), countField, false).SetValue(null, types.Count);
			GetStaticField(typeof(T), typeMapField, false).SetValue(null, types.ToArray());
		}

		/// <summary>
		/// The static field of this name; declaredOnly asks for one the type declares itself.
		/// </summary>
		private static FieldInfo GetStaticField(Type type, string name, bool declaredOnly)
		{
			FieldInfo field = type.GetField(name, declaredOnly ? StaticMember | BindingFlags.DeclaredOnly : StaticMember);
			if (field == null)
				throw new MissingFieldException(type.FullName, name);
			return field;
		}
		#endregion
	}
}
