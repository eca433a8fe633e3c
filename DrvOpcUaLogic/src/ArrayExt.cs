/*
 * Returns an array of exactly the requested length, cutting extra items or padding the end with a
 * fill value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scada.Comm.Drivers.DrvOpcUa.Logic
{
    internal static class ArrayExt
    {
        internal static T[] AdjustArrayLength<T>(this IEnumerable<T> source, int targetLength, T paddingValue = default(T))
        {
            IEnumerator<T> retEnumerator = source.Take(targetLength).GetEnumerator();
            List<T> ret = new List<T>();
            while (retEnumerator.MoveNext())
            {
                ret.Add(retEnumerator.Current);
            }
            // For example, {1,2} with length 4 and padding 0 gives {1,2,0,0}; a zero or negative
            // length gives an empty array.
            while (ret.Count < targetLength)
            {
                ret.Add(paddingValue);
            }
            return ret.ToArray();
        }
    }
}
