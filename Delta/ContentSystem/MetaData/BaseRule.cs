using System;
using System.Collections.Generic;
using System.Reflection;

namespace Delta.ContentSystem.MetaData
{
	/// <summary>
	/// A meta data rule. Each kind of rule is a class deriving from this one that declares its
	/// own "public static int EnumIdentifier" and a public parameterless constructor; RuleSet
	/// numbers the kinds through IdentifierHelper.AssignIdentifiers, which sets EnumIdentifier,
	/// EnumCount and TypeMap.
	/// </summary>
	public abstract class BaseRule
	{
		#region Variables
		/// <summary>
		/// Number of rule kinds.
		/// </summary>
		public static int EnumCount;

		/// <summary>
		/// The rule kinds, in the order of their EnumIdentifier.
		/// </summary>
		public static IEnumerable<Type> TypeMap = new Type[0];
		#endregion

		#region Properties
		/// <summary>
		/// The EnumIdentifier of this rule's kind, its slot in a RuleSet.
		/// </summary>
		public int InstanceEnumIdentifier
		{
			get
			{
				return (int)GetType().GetField("EnumIdentifier",
					BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			}
		}
		#endregion
	}
}
