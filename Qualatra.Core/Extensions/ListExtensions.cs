/*
 * Extension helpers that run an action on each element of a sequence and append items from one
 * collection to an IList through the target's own Add method.
 */
using System;
using System.Collections.Generic;

namespace Qualatra.Core.Extensions
{
	public static class ListExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        public static void ForEach<T>(this IList<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
        
        public static void AddAll<T>(this IList<T> self, IEnumerable<T> items)
        {
            // A null items argument is ignored, and the target is left unchanged.
            if (items != null) items.ForEach(self.Add);
        }

        public static void AddAll<T>(this IList<T> self, IList<T> items, bool clearBeforeAdd = false)
        {
            if (items != null)
            {
                // Clearing happens only when items is non-null, so a null source never empties the
                // target.
                if (clearBeforeAdd)
                {
                    self.Clear();
                }
                items.ForEach(self.Add);
            }
        }
    }
}
