using System;
using System.Collections.Generic;

namespace Delta.Utilities.Helpers.CacheHelper
{
	/// <summary>
	/// Shares one value per key: the first Get creates it with the create function, every later
	/// Get of the same key returns that same value. Each Get counts as a use; Release gives a use
	/// back and the value is disposed with the dispose function when no use is left. Safe to call
	/// from several threads.
	/// </summary>
	public class SimpleCache<TKey, TValue>
	{
		#region Variables
		private readonly Func<TKey, TValue> create;
		private readonly Action<TValue> dispose;
		private readonly Dictionary<TKey, CachedData<TValue>> entries =
			new Dictionary<TKey, CachedData<TValue>>();
		#endregion

		#region Constructor
		/// <summary>
		/// create builds the value for a key that is not cached yet; dispose (may be null) frees
		/// a value that is no longer used.
		/// </summary>
		public SimpleCache(Func<TKey, TValue> setCreate, Action<TValue> setDispose)
		{
			if (setCreate == null)
				throw new ArgumentNullException("setCreate");
			create = setCreate;
			dispose = setDispose;
		}
		#endregion

		#region Methods
		/// <summary>
		/// The cached value for key, created on first use. If create throws, nothing is cached and
		/// the next Get tries again.
		/// </summary>
		public TValue Get(TKey key)
		{
			lock (entries)
			{
				CachedData<TValue> entry;
				if (entries.TryGetValue(key, out entry))
				{
					entry.ReferenceCount++;
					return entry.Data;
				}
				entry = new CachedData<TValue>(create(key), 1);
				entries.Add(key, entry);
				return entry.Data;
			}
		}

		/// <summary>
		/// Gives back one use of key. When the last use is given back the value leaves the cache
		/// and is disposed. Unknown keys are ignored.
		/// </summary>
		public void Release(TKey key)
		{
			CachedData<TValue> entry;
			lock (entries)
			{
				if (entries.TryGetValue(key, out entry) == false || --entry.ReferenceCount > 0)
					return;
				entries.Remove(key);
			}
			if (dispose != null)
				dispose(entry.Data);
		}

		/// <summary>
		/// Disposes every cached value, used or not, and empties the cache.
		/// </summary>
		public void Clear()
		{
			List<CachedData<TValue>> removed;
			lock (entries)
			{
				removed = new List<CachedData<TValue>>(entries.Values);
				entries.Clear();
			}
			if (dispose != null)
				foreach (CachedData<TValue> entry in removed)
					dispose(entry.Data);
		}
		#endregion
	}
}
