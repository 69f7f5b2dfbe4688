/*
 * Copies a list into a new list through an array, turning null or empty input into an empty list;
 * elements themselves are shared, not cloned.
 */
using System.Collections.Generic;
namespace Delta.ContentSystem.Server
{
    // some helper classes 
    public static class ServerClassesExtensions
    {
        public static List<T> Clone<T>(this List<T> anyList)
        {
            if (anyList == null || anyList.Count == 0)
                return new List<T>();

            var tempArray = new T[anyList.Count];
            anyList.CopyTo(tempArray);
            return new List<T>(tempArray);
        }
    }
}
