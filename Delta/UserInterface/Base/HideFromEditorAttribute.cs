/*
 * Marker attribute for classes, structs and interfaces, with a helper that reports whether a given
 * type carries it.
 */
using System;

namespace Delta.UserInterface.Base
{

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
	public class HideFromEditorAttribute : Attribute
	{
		public HideFromEditorAttribute()
		{
		}

		public static bool IsTypeHiddenFromEditor(Type wantedType)
		{
			// Passing false means an attribute on a base type does not count.
			object[] attributeArray = wantedType.GetCustomAttributes(
				typeof(HideFromEditorAttribute), false);

			return attributeArray.Length > 0;
		}
	}

}
