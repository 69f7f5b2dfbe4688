using System;

namespace BralaVan.Dynamic.Attributes
{
	/// <summary>
	/// Marks a class as a setting item of the given kind; the flag tells whether the item can be
	/// chosen in the settings.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class SettingAttribute : Attribute
	{
		public SettingItems Item { get; private set; }
		public bool IsSelectable { get; private set; }

		public SettingAttribute(SettingItems setItem)
			: this(setItem, false)
		{
		}

		public SettingAttribute(SettingItems setItem, bool setIsSelectable)
		{
			Item = setItem;
			IsSelectable = setIsSelectable;
		}
	}
}
