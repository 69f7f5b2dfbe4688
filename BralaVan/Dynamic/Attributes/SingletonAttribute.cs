using System;

namespace BralaVan.Dynamic.Attributes
{
	/// <summary>
	/// The Factory creates a class marked with this attribute only once and hands the same
	/// instance to every later Create call.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class SingletonAttribute : Attribute
	{
	}
}
