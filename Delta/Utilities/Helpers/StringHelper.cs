using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Delta.Utilities.Helpers
{
	/// <summary>
	/// String helpers: splitting, writing lists of values as text and reading values from text.
	/// </summary>
	public static class StringHelper
	{
		#region Constants
		/// <summary>
		/// Separator WriteArrayData uses when none is given, e.g. "hi, there, whats, up".
		/// </summary>
		public const string DefaultArraySeparator = ", ";
		#endregion

		#region Split
		/// <summary>
		/// Splits text at every occurrence of separator, keeping empty parts, so "a,,b" split at
		/// "," gives {"a", "", "b"}. Null or empty text gives an empty array, text without the
		/// separator gives one part.
		/// </summary>
		public static string[] Split(string text, string separator)
		{
			if (string.IsNullOrEmpty(text))
				return new string[0];
			if (string.IsNullOrEmpty(separator))
				return new[] { text };
			return text.Split(new[] { separator }, StringSplitOptions.None);
		}

		/// <summary>
		/// Splits a list of names as written by hand or by WriteArrayData ("a, b;c") into its
		/// names: commas and semicolons separate, spaces around a name are removed and empty
		/// names are left out. Null or empty text gives an empty array.
		/// </summary>
		public static string[] SplitStringToStringList(string text)
		{
			if (string.IsNullOrEmpty(text))
				return new string[0];
			var names = new List<string>();
			foreach (string part in text.Split(',', ';'))
			{
				string name = part.Trim();
				if (name.Length > 0)
					names.Add(name);
			}
			return names.ToArray();
		}
		#endregion

		#region WriteArrayData
		/// <summary>
		/// Writes every item of a list or array with ", " between them, e.g. {1, 2, 3} gives
		/// "1, 2, 3". Null gives an empty string.
		/// </summary>
		public static string WriteArrayData(IEnumerable list)
		{
			return WriteArrayData(list, DefaultArraySeparator);
		}

		/// <summary>
		/// Writes every item with the given separator between them. Numbers are written with the
		/// invariant culture so ArrayHelper.ConvertStringTo...Array can read them back; null
		/// items are written as empty text.
		/// </summary>
		public static string WriteArrayData(IEnumerable list, string separator)
		{
			if (list == null)
				return "";
			var text = new StringBuilder();
			bool first = true;
			foreach (object item in list)
			{
				if (first == false)
					text.Append(separator);
				first = false;
				var formattable = item as IFormattable;
				text.Append(formattable != null
					? formattable.ToString(null, CultureInfo.InvariantCulture)
					: (item == null ? "" : item.ToString()));
			}
			return text.ToString();
		}
		#endregion

		#region Determine
		/// <summary>
		/// Turns text into a value of type T: enum members by name (ignoring case) or number,
		/// other types through Convert with the invariant culture. Text that does not fit gives
		/// default(T) and logs a warning, so a caller never has to catch.
		/// </summary>
		public static T Determine<T>(string text)
		{
			Type type = typeof(T);
			if (text != null)
			{
				text = text.Trim();
				try
				{
					if (type.IsEnum)
					{
						object enumValue;
						if (Enum.TryParse(type, text, true, out enumValue))
							return (T)enumValue;
					}
					else if (type == typeof(string))
						return (T)(object)text;
					else
						return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {}
				catch (InvalidCastException) {}
				catch (OverflowException) {}
			}
			Log.Warning("Unable to determine " + type.Name + " from '" + text + "', using " +
				default(T), false);
			return default(T);
		}
		#endregion
	}
}
