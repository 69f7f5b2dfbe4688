/*
 * Pairs a stored value with a reference count, both publicly writable fields.
 */
namespace Delta.Utilities.Helpers.CacheHelper {
	internal class CachedData<V>
	{
		public CachedData(V data, int initialReferenceCount)
		{
			this.Data = data;
			this.ReferenceCount = initialReferenceCount;
		}

		public int ReferenceCount;
		public V Data;
	}
}
