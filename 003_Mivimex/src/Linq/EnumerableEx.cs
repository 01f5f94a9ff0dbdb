/*
 * Extension helpers with null argument checks: membership tests over two sequences, a predicate
 * test, eager iteration with an action, and read-only wrapping. Membership uses Contains with
 * default equality, so a test may enumerate the other sequence once for each item, and Count
 * enumerates any sequence that is not a collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Mivimex.Linq
{
    public static class EnumerableEx
    {
        /// <exception cref="System.ArgumentNullException"></exception>
        public static bool ContainsAll<TSource>(this IEnumerable<TSource> source, IEnumerable<TSource> second)
        {
            if(source == null)
                throw new ArgumentNullException("source");

            if (second == null)
                throw new ArgumentNullException("second");

            // A source with fewer items than the second sequence returns false without comparing,
            // e.g. 2 items against 3.
            if (source.Count() < second.Count())
                return false;

            foreach (TSource item in second)
            {
                if (!source.Contains(item))
                    return false;
            }

            return true;
        }

        /// <exception cref="System.ArgumentNullException"></exception>
        public static bool ContainsAny<TSource>(this IEnumerable<TSource> source, IEnumerable<TSource> second)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            if (second == null)
                throw new ArgumentNullException("second");

            // Scans the shorter sequence and looks each item up in the longer one, e.g. for 2
            // source items and 10 others there are only 2 lookups; either order gives the same
            // answer.
            if (source.Count() <= second.Count())
                return source.Any(item => second.Contains(item));
            else
                return second.Any(item => source.Contains(item));
        }

        /// <exception cref="System.ArgumentNullException"></exception>
        public static bool Exists<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            if (predicate == null)
                throw new ArgumentNullException("predicate");

            // Same result as Any, plus the null checks.
            return source.Any(predicate);
        }

        /// <exception cref="System.ArgumentNullException"></exception>
        public static void ForEach<TSource>(this IEnumerable<TSource> source, Action<TSource> action)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            if (action == null)
                throw new ArgumentNullException("action");

            // Runs eagerly in source order and stops at the first exception thrown by the action.
            foreach (TSource item in source)
                action(item);
        }

        public static ReadOnlyCollection<TSource> ToReadOnlyCollection<TSource>(this IEnumerable<TSource> source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            // An IList is wrapped without copying, so later changes to it show through; any other
            // sequence is copied into a list first.
            if (source is IList<TSource>)
                return new ReadOnlyCollection<TSource>((IList<TSource>)source);
            else
                return new ReadOnlyCollection<TSource>(source.ToList());
        }
    }
}
