/*
 * Memoizes a delegate's results per input. A static dictionary maps each delegate instance to a
 * CachedData, which holds an input-to-output dictionary filled on first request. A CachedData is
 * emptied when the time since its last flush exceeds its span, checked on each Get. It is also
 * emptied once added plus updated entries reach 100000, after a warning at exactly 50000. Since
 * lambdas that capture variables can produce a new delegate instance per call, each such instance
 * gets its own cache; the number of caches created is counted and a warning is logged every 500.
 */
using System;
using System.Collections.Generic;

namespace Delta.Utilities.Helpers
{
	/// <summary>
	/// Creates cached data callback instances for each CustomCode delegate and input name (ClassName+"."+Member).
	/// </summary>
	public class Cache<inputType, outputType>
	{
		/// <summary>
		/// Compared to the sum of added and updated entries, so frequent updates of a few keys also
		/// count.
		/// </summary>
		internal const int WarningTooMuchCacheEntries = 50000;
		internal const int ErrorKillCacheWhenReaching = 100000;
		internal const int WarningTooMuchCacheListsGenerated = 500;

		/// <summary>
		/// Keyed by delegate, so the flush span and inputDataName from the first call for a
		/// delegate stay in force for later calls.
		/// </summary>
		private static Dictionary<CustomCodeDelegate, CachedData> cachedDataHelpers =
			new Dictionary<CustomCodeDelegate, CachedData>();

		public const int DefaultFlushHours = 20;

		/// <summary>
		/// If data for input is in the cached data list, returns it otherwise stores 
		/// and runs CustomCode to retrieve the output data. inputDataName can be left empty but must
		/// be unique to the input data or the old data will be overriden due to caching.
		/// </summary>
		public static outputType GetCachedData(inputType input, TimeSpan timeTillNextFlush, string inputDataName,
			CustomCodeDelegate customCode)
		{
			CachedData currentInstance;
			// The lookup and the add are done under one lock, so a second thread finds the entry
			// the first one added.
			lock (cachedDataHelpers)
			if (!cachedDataHelpers.TryGetValue(customCode, out currentInstance))
				try
				{
					currentInstance = new CachedData(customCode, timeTillNextFlush, inputDataName);
					cachedDataHelpers.Add(customCode, currentInstance);
				} catch {}
			
			return currentInstance.Get(input);
		}

		public static outputType GetCachedData(inputType input, int hours, string inputDataName,
			CustomCodeDelegate customCode)
		{
			CachedData currentInstance;
			// This overload also replaces an entry stored as null.
			lock (cachedDataHelpers)
			if (!cachedDataHelpers.TryGetValue(customCode, out currentInstance) || currentInstance == null)
				try
				{
					currentInstance = new CachedData(customCode, new TimeSpan(hours, 0, 0), inputDataName);
					cachedDataHelpers.Add(customCode, currentInstance);
				} catch {}

			return currentInstance.Get(input);
		}

		public static outputType GetCachedData(inputType input, string inputDataName, CustomCodeDelegate customCode)
		{
			return GetCachedData(input, DefaultFlushHours, inputDataName, customCode);
		}

		public static outputType GetCachedData(inputType input, CustomCodeDelegate customCode)
		{
			return GetCachedData(input, DefaultFlushHours, "", customCode);
		}

		/// <summary>
		/// Removes input from every cache registered under this inputDataName, whichever delegate
		/// it belongs to.
		/// </summary>
		public static void KillCachedData(inputType input, string inputDataName)
		{
			try
			{
				foreach (var customCodeCache in cachedDataHelpers.Values)
					if (customCodeCache.inputDataName == inputDataName)
						customCodeCache.Remove(input);

			} catch {}
		}

		public static void Dispose()
		{
			// Forgets all registered caches; later calls create fresh ones.
			cachedDataHelpers.Clear();
		}

		public delegate outputType CustomCodeDelegate(inputType input);

		private class CachedData
		{
			public CachedData(CustomCodeDelegate setCustomCode, TimeSpan setTimeTillNextFlush, string setInputDataName)
			{
				customCode = setCustomCode;
				timeTillNextFlush = setTimeTillNextFlush;
				inputDataName = setInputDataName;
				NumberOfCachesGenerated++;
				if (NumberOfCachesGenerated >= WarningTooMuchCacheListsGenerated)
				{
					NumberOfCachesGenerated = 0;
					Log.Warning("Too many cache lists (over " + WarningTooMuchCacheListsGenerated +
						") were generated, there seems to be a anonymous delegate generation problem!\n\n" + "InputDataName=" +
							inputDataName + ", Method=" + customCode.Method.Name);
				}
			}

			/// <summary>
			/// Static in a type nested in a generic class, so it counts separately for each
			/// inputType/outputType pair.
			/// </summary>
			internal static int NumberOfCachesGenerated;
			public CustomCodeDelegate customCode;
			public TimeSpan timeTillNextFlush;
			public string inputDataName;
			public Dictionary<inputType, outputType> data = new Dictionary<inputType, outputType>();
			public DateTime lastTimeFlushed = DateTime.Now;
			public int addedCacheEntries, updatedCacheEntries;

			public void Add(inputType input, outputType value)
			{
				lock (data)
					if (!data.ContainsKey(input))
					{
						try
						{
							data.Add(input, value);
						} catch {}
						addedCacheEntries++;
					}
					else
					{
						data[input] = value;
						updatedCacheEntries++;
					}
				int cacheEntries = addedCacheEntries + updatedCacheEntries;
				// Returns unless the total is exactly 50000, which only warns, or 100000 or more,
				// which warns and clears below.
				if (cacheEntries != WarningTooMuchCacheEntries && cacheEntries < ErrorKillCacheWhenReaching)
					return;
				Log.Warning("Reached " + cacheEntries + " added or updated cache entries (added: " + addedCacheEntries +
					", updated: " + updatedCacheEntries + "). " + (cacheEntries == WarningTooMuchCacheEntries
						? "This should not happen and the cache will be completely cleared when reaching " +
							ErrorKillCacheWhenReaching + " entries!"
						: "The cache will now be cleared to prevent performance impacts!") + "\nInputDataName=" +
					inputDataName + ", Method=" + customCode.Method.Name + ", NumberOfCachesGenerated=" +
					NumberOfCachesGenerated + ", LastTimeFlushed=" + lastTimeFlushed + " (next in +" + timeTillNextFlush + ")");
				if (cacheEntries >= ErrorKillCacheWhenReaching)
					Clear();
			}

			public void Remove(inputType input)
			{
				if (input == null)
					return;
				lock (data)
					data.Remove(input);
			}

			private void Clear()
			{
				lock (data)
				{
					data.Clear();
					// Resetting the flush time restarts the expiry window from now.
					lastTimeFlushed = DateTime.Now;
					addedCacheEntries = 0;
					updatedCacheEntries = 0;
				}
				GC.Collect();
			}

			public outputType Get(inputType input)
			{
				// A null input gives the default output without calling the delegate.
				if (input == null)
					return default(outputType);

				if (DateTime.Now - lastTimeFlushed > timeTillNextFlush)
					Clear();

				outputType outputData;
				lock (data)
					if (data.TryGetValue(input, out outputData))
						return outputData;

				// The delegate runs outside the lock, so two threads may compute the same input;
				// the second Add then counts as an update.
				outputData = customCode(input);
				Add(input, outputData);
				return outputData;
			}
		}
	}
}
