/*
 * MinBy and MaxBy share one pass through By. By keeps the first element as best and replaces it
 * only when a later key compares strictly smaller (sign 1) or strictly larger (sign -1), so ties
 * keep the earliest element.
 */
using System;
using System.Collections.Generic;

namespace ZalmeVan.Optimization
{
    public static class EnumerableExtensions
    {
        /// <summary>The element with the smallest key; the first of them on ties.</summary>
        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> key)
        {
            return By(source, key, 1);
        }

        /// <summary>The element with the largest key; the first of them on ties.</summary>
        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> key)
        {
            return By(source, key, -1);
        }

        private static TSource By<TSource, TKey>(IEnumerable<TSource> source, Func<TSource, TKey> key, int sign)
        {
            Comparer<TKey> comparer = Comparer<TKey>.Default;
            using (IEnumerator<TSource> e = source.GetEnumerator())
            {
                // An empty sequence throws instead of returning a default.
                if (!e.MoveNext())
                    throw new InvalidOperationException("The sequence is empty.");
                TSource best = e.Current;
                TKey bestKey = key(best);
                while (e.MoveNext())
                {
                    TKey current = key(e.Current);
                    // sign reverses the comparison. For keys 3, 1, 1, MinBy replaces 3 with the
                    // first 1 and keeps it, because the second 1 compares equal.
                    if (sign * comparer.Compare(bestKey, current) > 0)
                    {
                        best = e.Current;
                        bestKey = current;
                    }
                }
                return best;
            }
        }
    }
}
