/*
 * Slices, resizes, joins, compares and converts arrays and collections, mostly by returning new
 * arrays or lists; SetBitInByteArray, FillBoolArrayFromCompressedByteArray and Pop are the ones
 * that change what they are given. The conversions go between comma-separated text, little-endian
 * 4-byte integers and bool arrays packed one bit per flag. The bool packing is built on
 * SetBitInByteArray and GetBitInByteArray. Bad input is handled differently per method: some
 * return null, an empty string or the unchanged input, while the collection helpers throw. A
 * private nested Tests class exercises part of the helpers with Assert calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Delta.Utilities.Testing;

namespace Delta.Utilities.Helpers
{
	public static partial class ArrayHelper
	{
		/// <summary>
		/// Copies length items starting at startIndex into a new array. A range that starts or
		/// runs past the end throws ArgumentOutOfRangeException.
		/// </summary>
		public static T[] GetSubArray<T>(this T[] originalData, int startIndex, int length)
		{
			// startIndex equal to Length passes this check, so with length 0 it yields an empty
			// array, e.g. GetSubArray(new[]{1,2}, 2, 0).
			if (startIndex > originalData.Length)
				throw new ArgumentOutOfRangeException("startIndex", "Must be smaller than originalData.Length="
					+ originalData.Length);
			// Example: a 9-element array with startIndex 3 and length 3 covers indices 3 to 5 and
			// passes, since 3 + 3 = 6 is not above 9.
			if (startIndex + length > originalData.Length)
				throw new ArgumentOutOfRangeException("length", "startIndex=" + startIndex
					+ " + length must not be greater than originalData.Length=" + originalData.Length);
			var newData = new T[length];
			Array.Copy(originalData, startIndex, newData, 0, length);
			return newData;
		}

		/// <summary>
		/// Takes everything from startIndex to the end by passing the remaining count, e.g.
		/// startIndex 2 of 5 elements copies 3.
		/// </summary>
		public static T[] GetSubArray<T>(this T[] originalData, int startIndex)
		{
			return GetSubArray(originalData, startIndex, originalData.Length - startIndex);
		}

		public static Array Resize(this Array sourceArray, int newLength)
		{
			// The new array is created from the source's runtime element type, so an int[] stays
			// an int[] and the caller can cast the result back.
			Array newArray = Array.CreateInstance(sourceArray.GetType().GetElementType(), newLength);
			// Only the overlapping part is copied: growing leaves the extra slots at their default
			// value, shrinking drops the tail.
			Array.Copy(sourceArray, 0, newArray, 0, Math.Min(sourceArray.Length, newArray.Length));
			return newArray;
		}

		/// <summary>
		/// Returns a new array, not a list; the list itself is left unchanged.
		/// </summary>
		public static T[] Resize<T>(this List<T> sourceArray, int newLength)
		{
			var newArray = new T[newLength];
			sourceArray.CopyTo(0, newArray, 0, Math.Min(sourceArray.Count, newArray.Length));
			return newArray;
		}

		/// <summary>
		/// No length check is made, so any index past either array throws; a compareLength of 0
		/// returns true.
		/// </summary>
		public static bool Equals(this byte[] arrayA, int offsetA, byte[] arrayB, int offsetB, int compareLength)
		{
			for (int i = 0; i < compareLength; i++)
				if (arrayA[offsetA + i] != arrayB[offsetB + i])
					return false;
			return true;
		}

		public static bool Compare<T>(IList<T> list1, IList<T> list2) where T : IEquatable<T>
		{
			// Two nulls count as unequal too, so Compare(null, null) is false.
			if (list1 == null || list2 == null || list1.Count != list2.Count)
				return false;
			for (int index = 0; index < list1.Count; index++)
				if (!list1[index].Equals(list2[index]))
					return false;

			return true;
		}

		public static bool Compare<T>(T[] list1, T[] list2) where T : IEquatable<T>
		{
			if (list1 == null || list2 == null || list1.Length != list2.Length)
				return false;
			for (int index = 0; index < list1.Length; index++)
				if (!list1[index].Equals(list2[index]))
					return false;

			return true;
		}

		/// <summary>
		/// True when both arrays hold the same numbers the same number of times, in any order,
		/// e.g. {1,2,3} and {2,3,1}. Null on either side counts as unequal, as in Compare.
		/// </summary>
		public static bool IsEqual(int[] array1, int[] array2)
		{
			if (array1 == null || array2 == null || array1.Length != array2.Length)
				return false;
			// The inputs are cloned before sorting so the caller's arrays keep their order.
			var sorted1 = (int[])array1.Clone();
			var sorted2 = (int[])array2.Clone();
			Array.Sort(sorted1);
			Array.Sort(sorted2);
			// After sorting, {2,3,1} and {1,2,3} both become {1,2,3} and compare element by
			// element as equal.
			return Compare(sorted1, sorted2);
		}

		/// <summary>
		/// The result takes array1's element type; array2's elements must be storable in it for
		/// Array.Copy to succeed.
		/// </summary>
		public static Array Add(this Array array1, Array array2)
		{
			var newArray = Array.CreateInstance(array1.GetType().GetElementType(), array1.Length + array2.Length);
			Array.Copy(array1, 0, newArray, 0, array1.Length);
			Array.Copy(array2, 0, newArray, array1.Length, array2.Length);
			return newArray;
		}

		public static byte[] Add(this byte[] array1, byte[] array2)
		{
			var newArray = new byte[array1.Length + array2.Length];
			Array.Copy(array1, 0, newArray, 0, array1.Length);
			Array.Copy(array2, 0, newArray, array1.Length, array2.Length);
			return newArray;
		}

		/// <summary>
		/// The first list is copied into a new list, so neither input is changed.
		/// </summary>
		public static List<T> Add<T>(this List<T> list1, List<T> list2)
		{
			var newList = new List<T>(list1);
			newList.AddRange(list2);
			return newList;
		}

		public static int[] ConvertStringToIntArray(string s)
		{
			// An empty string gives null here, while the float and long converters give a
			// one-element array instead.
			if (s == null || s.Length == 0)
				return null;

			string[] parts = s.Split(',');

			var values = new List<int>();
			for (int index = 0; index < parts.Length; index++)
			{
				int value;
				// int.TryParse with default settings accepts surrounding spaces, so "1, 2" parses
				// to 1 and 2; parts that fail are dropped, so the result can be shorter than the
				// number of parts.
				if (int.TryParse(parts[index], out value))
					values.Add(value);
			}

			return values.ToArray();
		}

		public static float[] ConvertStringToFloatArray(string dataString)
		{
			// Empty input yields a single 0.0f rather than an empty array.
			if (string.IsNullOrEmpty(dataString))
				return new float[1];
			string[] parts = StringHelper.Split(dataString, ",");
			var array = new float[parts.Length];
			// Invariant culture means the decimal point is always '.', and exponents like "1e3"
			// are accepted; thousands separators are not.
			const NumberStyles ValidFloatDataFormats = NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign |
				NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowExponent;
			for (int index = 0; index < array.Length; index++)
				if (
					!float.TryParse(parts[index], ValidFloatDataFormats, CultureInfo.InvariantCulture.NumberFormat,
						out array[index]))
					array[index] = 0.0f;

			return array;
		}

		public static long[] ConvertStringToLongArray(string dataString)
		{
			if (string.IsNullOrEmpty(dataString))
				return new long[1];
			string[] parts = StringHelper.Split(dataString, ",");
			var array = new long[parts.Length];
			// Only signs and surrounding whitespace are allowed, so a part such as "1.5" fails and
			// is stored as 0.
			const NumberStyles ValidFloatDataFormats = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
				NumberStyles.AllowLeadingSign;
			for (int index = 0; index < array.Length; index++)
				if (
					!long.TryParse(parts[index], ValidFloatDataFormats, CultureInfo.InvariantCulture.NumberFormat,
						out array[index]))
					array[index] = 0;

			return array;
		}

		public static string ConvertArrayToString<T>(T[] dataArray)
		{
			if (dataArray == null)
				return "";
			var str = new StringBuilder(dataArray.Length);
			for (int index = 0; index < dataArray.Length; index++)
				str.Append(dataArray[index] + (index < dataArray.Length - 1 ? ", " : ""));
			return str.ToString();
		}

		public static int[] ConvertByteArrayToIntArray(byte[] byteArray)
		{
			// Fewer than 4 bytes give null; trailing bytes beyond a multiple of 4 are ignored,
			// e.g. 6 bytes give one int.
			if (byteArray == null || byteArray.Length < 4)
				return null;
			var intArray = new int[byteArray.Length / 4];
			// Little-endian: the first byte is the lowest. Example: {1,2,0,0} gives 1 + (2 << 8) =
			// 513.
			for (int i = 0; i < intArray.Length; i++)
				intArray[i] = byteArray[i * 4] + (byteArray[i * 4 + 1] << 8) + (byteArray[i * 4 + 2] << 16) +
					(byteArray[i * 4 + 3] << 24);
			return intArray;
		}

		public static byte[] ConvertIntArrayToByteArray(int[] intArray)
		{
			if (intArray == null)
				return null;
			// Each int becomes 4 bytes in the same little-endian order that
			// ConvertByteArrayToIntArray reads back.
			var byteArray = new byte[intArray.Length * 4];
			for (int i = 0; i < byteArray.Length / 4; i++)
			{
				byteArray[i * 4] = (byte)intArray[i];
				byteArray[i * 4 + 1] = (byte)(intArray[i] >> 8);
				byteArray[i * 4 + 2] = (byte)(intArray[i] >> 16);
				byteArray[i * 4 + 3] = (byte)(intArray[i] >> 24);
			}
			return byteArray;
		}

		public static string ConvertByteArrayToString(byte[] byteArray)
		{
			if (byteArray == null)
				return "";
			var str = new StringBuilder(byteArray.Length);
			for (int index = 0; index < byteArray.Length; index++)
				str.Append((char)byteArray[index]);
			return str.ToString();
		}

		public static T[] RemoveIndex<T>(T[] originalArray, int index)
		{
			// Out-of-range indices, null, and arrays of one or zero elements come back as the same
			// instance, so a single-element array is never emptied.
			if (index < 0 || originalArray == null || index >= originalArray.Length || originalArray.Length <= 1)
				return originalArray;

			var newArray = new T[originalArray.Length - 1];
			// Elements before index are copied as they are, and the ones after it shift down by
			// one, e.g. removing index 2 from {1,2,6,3,4} gives {1,2,3,4}.
			for (int i = 0; i < index; i++)
				newArray[i] = originalArray[i];
			for (int i = index; i < newArray.Length; i++)
				newArray[i] = originalArray[i + 1];

			return newArray;
		}

		public static void SetBitInByteArray(byte[] byteArray, int pos, bool val)
		{
			// Bit pos lives in byte pos / 8 at bit pos % 8, e.g. pos 10 is bit 2 of byte 1.
			var index = pos / 8;
			if (index >= byteArray.Length)
				throw new IndexOutOfRangeException("SetBitInByteArray invalid pos=" + pos + " index, byteArray.Length=" +
					byteArray.Length);
			if (val)
				byteArray[index] |= (byte)(1 << pos % 8);
			else
				byteArray[index] &= (byte)~(1 << pos % 8);
		}

		public static bool GetBitInByteArray(byte[] byteArray, int pos)
		{
			var index = pos / 8;
			if (index >= byteArray.Length)
				throw new IndexOutOfRangeException("SetBitInByteArray invalid pos=" + pos + " index, byteArray.Length=" +
					byteArray.Length);
			// A bit is set when masking its byte leaves a nonzero value; the same index range rule
			// as the setter applies.
			return (byteArray[index] & (1 << pos % 8)) != 0;
		}

		public static byte[] BuildCompressedByteArrayFromBoolArray(bool[] boolArray)
		{
			// Bytes needed are 1 + (n - 1) / 8: 8 flags need 1 byte and 9 need 2; an empty array
			// also gets 1 byte, since -1 / 8 truncates to 0.
			var result = new byte[1 + (boolArray.Length - 1) / 8];
			for (int i = 0; i < boolArray.Length; i++)
				SetBitInByteArray(result, i, boolArray[i]);
			return result;
		}

		/// <summary>
		/// The caller sizes boolArray; each flag i reads bit i, and reading past the bytes throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static void FillBoolArrayFromCompressedByteArray(bool[] boolArray, byte[] byteArray)
		{
			for (int i = 0; i < boolArray.Length; i++)
				boolArray[i] = GetBitInByteArray(byteArray, i);
		}

		public static bool AreCollectionsEqual<T>(IEnumerable<T> collection1, IEnumerable<T> collection2)
		{
			// Uses the type's default equality, so element order and count must match exactly.
			return AreCollectionsEqual(collection1, collection2, EqualityComparer<T>.Default);
		}

		public static bool AreCollectionsEqual<T>(IEnumerable<T> collection1, IEnumerable<T> collection2,
			IEqualityComparer<T> equalityComparer)
		{
			if (collection1 == null)
				throw new ArgumentNullException("collection1");

			if (collection2 == null)
				throw new ArgumentNullException("collection2");

			if (equalityComparer == null)
				throw new ArgumentNullException("equalityComparer");

			using (IEnumerator<T> iterator1 = collection1.GetEnumerator())
			using (IEnumerator<T> iterator2 = collection2.GetEnumerator())
			{
				bool d1;
				bool d2;
				// The single & makes both enumerators advance on every pass; with && the second
				// would be skipped once the first ends.
				while ((d1 = iterator1.MoveNext()) & (d2 = iterator2.MoveNext()))
					if (!equalityComparer.Equals(iterator1.Current, iterator2.Current))
						return false;
				// The loop stops when either side runs out; equal only if both ran out together,
				// e.g. 6 against 7 items ends with d1 false and d2 true.
				return d1 == d2;
			}
		}

		public static T[] ToArray<T>(IEnumerable<T> collection)
		{
			if (collection == null)
				throw new ArgumentNullException("collection");

			// Collections that know their count are copied in one CopyTo call; other sequences are
			// buffered through a List first.
			var collectionToCheck = collection as ICollection<T>;
			if (collectionToCheck != null)
			{
				var array = new T[collectionToCheck.Count];
				collectionToCheck.CopyTo(array, 0);
				return array;
			}

			var list = new List<T>(collection);
			return list.ToArray();
		}

		/// <summary>
		/// Being an iterator, the null check runs only when enumeration starts, not at the call.
		/// </summary>
		public static IEnumerable<T> ConcatenateCollections<T>(IEnumerable<T>[] collections)
		{
			if (collections == null)
				throw new ArgumentNullException("collections");

			foreach (IEnumerable<T> collectionItem in collections)
				foreach (T item in collectionItem)
					yield return item;
		}

		public static int Count<T>(IEnumerable<T> collection)
		{
			if (collection == null)
				throw new ArgumentNullException("collection", "Unable to count number of items if no valid collection was given");
			// Collections report their count directly; other sequences are enumerated once to
			// count them.
			var collectionToCheck = collection as ICollection<T>;
			if (collectionToCheck != null)
				return collectionToCheck.Count;
			int counter = 0;
			foreach (T item in collection)
				counter++;

			return counter;
		}

		public static int CountEqual<T>(IEnumerable<T> collection, T find)
		{
			return CountEqual(collection, find, EqualityComparer<T>.Default);
		}

		/// <summary>
		/// Counts items equal to find under the given comparer; a null collection throws
		/// ArgumentException.
		/// </summary>
		public static int CountEqual<T>(IEnumerable<T> collection, T find, IEqualityComparer<T> equalityComparer)
		{
			if (collection == null)
				throw new ArgumentException("collection");

			if (equalityComparer == null)
				throw new ArgumentNullException("equalityComparer");
			
			int count = 0;
			foreach (T item in collection)
				if (equalityComparer.Equals(item, find))
					count++;

			return count;
		}

		public static bool IsValidIndex(int arrayIndex, Array anyArray)
		{
			// Valid indices run from 0 to Length - 1; a null array makes every index invalid.
			return anyArray != null && arrayIndex < anyArray.Length && arrayIndex > -1;
		}
		
		
		
		/// <summary>
		/// Removes and returns the last element, so the list works as a stack; an empty list
		/// throws.
		/// </summary>
		public static T Pop<T>(this List<T> list)
		{
			if (list.Count == 0)
			{
				throw new Exception("The list is empty!");
			}

			var item = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
			return item;
		}

		/// <summary>
		/// Test methods that build small arrays and check the helpers with Assert.
		/// </summary>
		private class Tests
		{
			public void Resize()
			{
				int[] array = new[] { 0, 1 };
				Assert.Equal(6, ArrayHelper.Resize(array, 6).Length);
				var list = new List<int>(new[] { 0, 1 });
				Assert.Equal(6, ArrayHelper.Resize(list, 6).Length);
			}

			public void IsEqual()
			{
				int[] array1 = new[] { 1, 2, 3 };
				int[] array2 = new[] { 2, 3, 1 };
				int[] array3 = new[] { 11, 2, 3 };
				Assert.True(ArrayHelper.IsEqual(array1, array1));
				Assert.True(ArrayHelper.IsEqual(array1, array2));
				Assert.False(ArrayHelper.IsEqual(array1, array3));
			}

			public static void CompareArrays()
			{
				int[] array1 = new[] { 1, 4, 7, 5 };
				int[] array2part1 = new[] { 1, 4 };
				int[] array2part2 = new[] { 7, 5 };
				var array2 = (int[])array2part1.Add(array2part2);
				Assert.True(Compare(array1, array2));
				var list1 = new List<int>(new[] { 4, 8 });
				var list2 = new List<int>();
				list2.Add(4);
				list2.Add(8);
				Assert.True(Compare(list1, list2));
				Assert.True(list1.Contains(8));
				Assert.False(list1.Contains(2));
			}

			public void AddArrays()
			{
				int[] array1 = new[] { 0, 1, 2, 3 };
				int[] array2 = new[] { 4, 5, 3, 1 };
				var array = (int[])array1.Add(array2);
				Assert.Equal(array.Length, array1.Length + array2.Length);
				int[] compareArray = { 0, 1, 2, 3, 4, 5, 3, 1 };
				Assert.True(ArrayHelper.Compare(array, compareArray));
				var list1 = new List<int>(new[] { 0, 1, 2 });
				var list2 = new List<int>(new[] { 6, 5, 4 });
				List<int> list = ArrayHelper.Add(list1, list2);
				Assert.Equal(list.Count, list1.Count + list2.Count);
				Assert.True(Compare(list, new[] { 0, 1, 2, 6, 5, 4 }));
			}

			public void RemoveIndexFromArray()
			{
				int[] array = new[] { 1, 2, 6, 3, 4 };
				int[] compareArray = { 1, 2, 3, 4 };
				Assert.True(ArrayHelper.Compare(ArrayHelper.RemoveIndex(array, 2), compareArray));
			}

			public void CreateSubArray()
			{
				int[] originalArray = new[] { 1, 2, 3, 100, 200, 300, 4, 5, 6 };
				int[] compareArray = { 100, 200, 300 };
				Assert.True(ArrayHelper.Compare(ArrayHelper.GetSubArray(originalArray, 3, 3), compareArray));

				var complexArray = new float[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
				float[] desiredsubArray = ArrayHelper.GetSubArray(complexArray, 2, 4);
				Assert.Equal(new[] { 2.0f, 3.0f, 4.0f, 5.0f }, desiredsubArray);
			}

			public void ConcatenateCollections() {}

			public void AreCollectionsEqual()
			{
				int[] array1 = new[] { 1, 2, 3, 4, 5, 6 };
				int[] array2 = new[] { 1, 2, 3, 4, 5, 6, 7 };
				int[] array3 = new[] { 1, 2, 3, 4, 5, 6 };
				Assert.False(ArrayHelper.AreCollectionsEqual(array1, array2));
				Assert.True(ArrayHelper.AreCollectionsEqual(array1, array3));
			}

			public void CreateArrayFromCollection()
			{
				var collection = new List<string>();
				collection.Add("hi");
				collection.Add("there");
				collection.Add("whats");
				collection.Add("up");
				string[] theArray = ArrayHelper.ToArray(collection);
				Assert.Equal("hi, there, whats, up", StringHelper.WriteArrayData(theArray));
				Assert.True(ArrayHelper.AreCollectionsEqual(collection, theArray));
			}

			public void IsValidIndex()
			{
				int[] array = new int[5];
				Assert.True(ArrayHelper.IsValidIndex(0, array));
				Assert.True(ArrayHelper.IsValidIndex(2, array));
				Assert.True(ArrayHelper.IsValidIndex(4, array));
				Assert.False(ArrayHelper.IsValidIndex(5, array));
				Assert.False(ArrayHelper.IsValidIndex(-1, array));
			}

			public void ConvertStringToIntArray()
			{
				// The spaces after the commas check that parsing tolerates surrounding whitespace.
				var stringData = "1, 2, 3, 4, 10";
				int[] array = ArrayHelper.ConvertStringToIntArray(stringData);
				Assert.Equal(array.Length, 5);
				Assert.Equal(array[0], 1);
				Assert.Equal(array[1], 2);
				Assert.Equal(array[4], 10);
				Assert.Equal(StringHelper.WriteArrayData(array, ", "), stringData);
			}
		}
	}
}
