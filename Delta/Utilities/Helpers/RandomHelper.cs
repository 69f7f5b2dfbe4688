using System;
using System.Security.Cryptography;

namespace Delta.Utilities.Helpers
{
	/// <summary>
	/// Random numbers for gameplay (not for security) and device identifiers. Random.Shared is
	/// used, so it may be called from any thread.
	/// </summary>
	public static class RandomHelper
	{
		#region RandomFloat and RandomInt
		/// <summary>
		/// A float from min (inclusive) to max (exclusive). If max is below min the range is
		/// simply walked backwards.
		/// </summary>
		public static float RandomFloat(float min, float max)
		{
			return min + (float)Random.Shared.NextDouble() * (max - min);
		}

		/// <summary>
		/// An int from min (inclusive) to max (exclusive), so RandomInt(0, array.Length) is
		/// always a valid index. An empty range (max not above min) gives min.
		/// </summary>
		public static int RandomInt(int min, int max)
		{
			if (max <= min)
				return min;
			return Random.Shared.Next(min, max);
		}
		#endregion

		#region GetProbabilityIndex
		/// <summary>
		/// Picks an index with a chance proportional to each entry: { 1, 3 } gives index 1 three
		/// times as often as index 0. Entries of zero (or below) are never picked unless all are.
		/// </summary>
		public static int GetProbabilityIndex(float[] probabilities)
		{
			return GetProbabilityIndex(probabilities, 0);
		}

		/// <summary>
		/// Same as above, with the random value drawn from 0..maxProbability instead of from 0 to
		/// the sum of the entries. A maxProbability of zero or less means the sum. If
		/// maxProbability is above the sum, the rest of the range goes to the last index with a
		/// positive entry. Returns -1 for a null or empty array.
		/// </summary>
		public static int GetProbabilityIndex(float[] probabilities, float maxProbability)
		{
			if (probabilities == null || probabilities.Length == 0)
				return -1;

			float sum = 0;
			for (int index = 0; index < probabilities.Length; index++)
				if (probabilities[index] > 0)
					sum += probabilities[index];

			// Nothing has a positive weight: every index is as likely as any other.
			if (sum <= 0)
				return RandomInt(0, probabilities.Length);

			float randomValue = RandomFloat(0, maxProbability > 0 ? maxProbability : sum);
			float cumulative = 0;
			int lastPickable = 0;
			for (int index = 0; index < probabilities.Length; index++)
			{
				if (probabilities[index] <= 0)
					continue;
				lastPickable = index;
				cumulative += probabilities[index];
				if (randomValue < cumulative)
					return index;
			}

			return lastPickable;
		}
		#endregion

		#region CreateDeviceIdentifier
		/// <summary>
		/// A new random identifier for this device, always above zero. It comes from the
		/// cryptographic generator so two devices practically never get the same one.
		/// </summary>
		public static long CreateDeviceIdentifier()
		{
			var bytes = new byte[8];
			long identifier;
			do
			{
				RandomNumberGenerator.Fill(bytes);
				identifier = BitConverter.ToInt64(bytes, 0) & long.MaxValue;
			} while (identifier == 0);
			return identifier;
		}
		#endregion
	}
}
