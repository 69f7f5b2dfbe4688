using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Delta.Utilities.Testing
{
	/// <summary>
	/// Checks for the engine's own Tests classes. Each check that fails throws an
	/// InvalidOperationException whose message names the check and shows both values, so a
	/// failing test says what went wrong without a debugger.
	/// </summary>
	public static class Assert
	{
		#region Constants
		/// <summary>
		/// Allowed difference for NearlyEqual, the same 0.0001 that Point and Size use in Equals.
		/// For values above 1 it grows with the value, so large numbers get the same relative
		/// precision.
		/// </summary>
		private const float NearlyEqualEpsilon = 0.0001f;
		#endregion

		#region Equal and NotEqual
		/// <summary>
		/// Passes if both are equal by their own Equals (so Point and Size compare with their
		/// tolerance). Collections other than strings are compared element by element.
		/// </summary>
		public static void Equal<T>(T expected, T actual)
		{
			if (AreEqual(expected, actual) == false)
				throw new InvalidOperationException("Assert.Equal failed: expected " +
					Describe(expected) + ", actual " + Describe(actual));
		}

		/// <summary>
		/// Passes if the two differ, by the same rules Equal uses.
		/// </summary>
		public static void NotEqual<T>(T notExpected, T actual)
		{
			if (AreEqual(notExpected, actual))
				throw new InvalidOperationException("Assert.NotEqual failed: both are " +
					Describe(actual));
		}
		#endregion

		#region True and False
		public static void True(bool condition)
		{
			True(condition, "");
		}

		/// <summary>
		/// Passes if condition is true; otherwise the message says why it should have been.
		/// </summary>
		public static void True(bool condition, string message)
		{
			if (condition == false)
				throw new InvalidOperationException("Assert.True failed" + WithMessage(message));
		}

		public static void False(bool condition)
		{
			False(condition, "");
		}

		public static void False(bool condition, string message)
		{
			if (condition)
				throw new InvalidOperationException("Assert.False failed" + WithMessage(message));
		}
		#endregion

		#region NearlyEqual
		/// <summary>
		/// Passes if the floats differ by at most 0.0001 (relative for values above 1), which
		/// absorbs rounding such as 90.00001 from an Atan.
		/// </summary>
		public static void NearlyEqual(float actual, float expected)
		{
			float scale = Math.Max(1.0f, Math.Max(Math.Abs(actual), Math.Abs(expected)));
			if (Math.Abs(actual - expected) > NearlyEqualEpsilon * scale)
				throw new InvalidOperationException("Assert.NearlyEqual failed: " +
					actual.ToString(CultureInfo.InvariantCulture) + " is not nearly " +
					expected.ToString(CultureInfo.InvariantCulture));
		}
		#endregion

		#region NotNull
		public static void NotNull(object value)
		{
			if (value == null)
				throw new InvalidOperationException("Assert.NotNull failed: the value is null");
		}
		#endregion

		#region Throws
		/// <summary>
		/// Passes if code throws an exception of exceptionType or of a type derived from it.
		/// Other exceptions fail the check and are kept as its inner exception.
		/// </summary>
		public static void Throws(Type exceptionType, Action code)
		{
			try
			{
				code();
			}
			catch (Exception exception)
			{
				if (exceptionType.IsInstanceOfType(exception))
					return;
				throw new InvalidOperationException("Assert.Throws failed: expected " +
					exceptionType.Name + ", but " + exception.GetType().Name + " was thrown", exception);
			}
			throw new InvalidOperationException("Assert.Throws failed: expected " +
				exceptionType.Name + ", but nothing was thrown");
		}
		#endregion

		#region Private helpers
		private static bool AreEqual(object expected, object actual)
		{
			if (expected == null || actual == null)
				return expected == null && actual == null;

			var expectedList = expected as IEnumerable;
			var actualList = actual as IEnumerable;
			if (expected is string == false && expectedList != null && actualList != null)
			{
				IEnumerator expectedItems = expectedList.GetEnumerator();
				IEnumerator actualItems = actualList.GetEnumerator();
				while (true)
				{
					bool hasExpected = expectedItems.MoveNext();
					bool hasActual = actualItems.MoveNext();
					if (hasExpected != hasActual)
						return false;
					if (hasExpected == false)
						return true;
					if (AreEqual(expectedItems.Current, actualItems.Current) == false)
						return false;
				}
			}

			return expected.Equals(actual);
		}

		private static string Describe(object value)
		{
			if (value == null)
				return "null";
			if (value is string)
				return "\"" + value + "\"";
			var list = value as IEnumerable;
			if (list != null)
			{
				var items = new List<string>();
				foreach (object item in list)
					items.Add(Describe(item));
				return "{ " + string.Join(", ", items) + " }";
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private static string WithMessage(string message)
		{
			return string.IsNullOrEmpty(message) ? "" : ": " + message;
		}
		#endregion
	}
}
