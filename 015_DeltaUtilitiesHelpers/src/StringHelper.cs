using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Delta.Utilities.Helpers
{
	/// <summary>
	/// String helpers: splitting, writing lists of values as text, single characters and the small
	/// CSV format used for tables stored in one XML attribute.
	/// </summary>
	public static class StringHelper
	{
		#region Constants
		/// <summary>
		/// Separator WriteArrayData uses when none is given, e.g. "hi, there, whats, up".
		/// </summary>
		public const string DefaultArraySeparator = ", ";

		/// <summary>
		/// Field and row separators of the CSV text written by ToCSV and read by ArrayFromCSV.
		/// </summary>
		private const char CsvFieldSeparator = ',';
		private const char CsvRowSeparator = '\n';
		private const char CsvQuote = '"';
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

		#region ToUpper and ToLower
		/// <summary>
		/// The upper case form of one character as a string, independent of the device language.
		/// </summary>
		public static string ToUpper(char character)
		{
			return char.ToUpperInvariant(character).ToString();
		}

		/// <summary>
		/// The lower case form of one character as a string, independent of the device language.
		/// </summary>
		public static string ToLower(char character)
		{
			return char.ToLowerInvariant(character).ToString();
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

		#region CSV
		/// <summary>
		/// Writes a table as CSV text: fields separated by ",", rows by a line break. A field
		/// holding a separator, a line break or a quote is quoted with its quotes doubled, so
		/// ArrayFromCSV gives every field back as it was. Null gives an empty string.
		/// </summary>
		public static string ToCSV(this string[][] table)
		{
			if (table == null)
				return "";
			var text = new StringBuilder();
			for (int row = 0; row < table.Length; row++)
			{
				if (row > 0)
					text.Append(CsvRowSeparator);
				string[] fields = table[row] ?? new string[0];
				for (int index = 0; index < fields.Length; index++)
				{
					if (index > 0)
						text.Append(CsvFieldSeparator);
					string field = fields[index] ?? "";
					if (field.IndexOfAny(new[] { CsvFieldSeparator, CsvRowSeparator, '\r', CsvQuote }) >= 0)
						text.Append(CsvQuote).Append(field.Replace("\"", "\"\"")).Append(CsvQuote);
					else
						text.Append(field);
				}
			}
			return text.ToString();
		}

		/// <summary>
		/// Reads CSV text as written by ToCSV back into a table, one array of fields per row.
		/// "\r\n" counts as one line break. With removeEmptyRows, rows without any text are left
		/// out, so an empty string gives an empty table; otherwise every line is a row.
		/// </summary>
		public static string[][] ArrayFromCSV(this string csvText, bool removeEmptyRows)
		{
			var rows = new List<string[]>();
			if (csvText == null)
				return rows.ToArray();

			var fields = new List<string>();
			var field = new StringBuilder();
			bool quoted = false;
			for (int index = 0; index <= csvText.Length; index++)
			{
				bool atEnd = index == csvText.Length;
				char c = atEnd ? CsvRowSeparator : csvText[index];
				if (quoted && atEnd == false)
				{
					if (c != CsvQuote)
						field.Append(c);
					else if (index + 1 < csvText.Length && csvText[index + 1] == CsvQuote)
						field.Append(csvText[++index]);
					else
						quoted = false;
				}
				else if (c == CsvQuote)
					quoted = true;
				else if (c == CsvFieldSeparator)
				{
					fields.Add(field.ToString());
					field.Length = 0;
				}
				else if (c == CsvRowSeparator)
				{
					fields.Add(field.ToString());
					field.Length = 0;
					if (removeEmptyRows == false || fields.Count > 1 || fields[0].Length > 0)
						rows.Add(fields.ToArray());
					fields.Clear();
				}
				else if (c != '\r')
					field.Append(c);
			}
			return rows.ToArray();
		}
		#endregion
	}
}
