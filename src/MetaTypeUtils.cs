namespace TELRAVIK.Wia.Toolbox
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Meta type class.
    /// </summary>
    public static class MetaTypeUtils
    {
        /// <summary>
        /// Adds multiple.
        /// </summary>
        /// <typeparam name="TThis">The type of this.</typeparam>
        /// <typeparam name="T">The type.</typeparam>
        /// <param name="self">The self.</param>
        /// <param name="collection">The collection.</param>
        public static void AddMultiple<TThis, T>(this ICollection<TThis> self, IEnumerable<T> collection)
            where T : TThis
        {
            foreach (var item in collection)
            {
                self.Add(item);
            }
        }

        /// <summary>
        /// Lasts the specified list.
        /// </summary>
        /// <typeparam name="T">The type of list.</typeparam>
        /// <param name="self">The self.</param>
        /// <returns>The last element of the list.</returns>
        /// <exception cref="System.InvalidOperationException">The list is empty.</exception>
        public static T Last<T>(this IList<T> self)
        {
            // Checked explicitly so that an empty list throws InvalidOperationException rather
            // than ArgumentOutOfRangeException.
            if (self.Count == 0)
            {
                throw new InvalidOperationException("The list is empty");
            }

            return self[self.Count - 1];
        }

        /// <summary>
        /// Gets the value or null.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="self">The self.</param>
        /// <param name="key">The key.</param>
        /// <returns>The value or null.</returns>
        public static TValue GetValueOrNull<TKey, TValue>(this IDictionary<TKey, TValue> self, TKey key)
            where TValue : class
        {
            // A key that is present but holds null also returns null, so the two cases cannot be
            // told apart. The method does two lookups.
            return self.ContainsKey(key) ? self[key] : null;
        }
    }
}
