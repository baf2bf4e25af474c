using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Alrano.IO
{
    /// <summary>
    /// Add new behavior to Microsoft .NET objects.
    /// </summary>
    public static class MicrosoftObjectsExtensions
    {
        /// <summary>
        /// Used to see if there is a member in the list that matches the predicate.
        /// </summary>
        /// <typeparam name="T">The type of objects in the collection.</typeparam>
        /// <param name="observableCollection">Collection object.</param>
        /// <param name="match">The predicate to match.</param>
        /// <returns>True - The collection contains the member matching the predicate.</returns>
        public static bool Exists<T>(this Collection<T> observableCollection, Predicate<T> match)
        {
            // A null collection reports no match instead of throwing.
            if (observableCollection == null)
            {
                return false;
            }

            // The copy to a List is what makes List.Exists available; it costs one pass over the
            // items per call.
            return observableCollection.ToList().Exists(match);
        }

        /// <summary>
        /// Returns the index of the first occurrence of an object in the collection.
        /// </summary>
        /// <typeparam name="T">The type of objects in the collection.</typeparam>
        /// <param name="observableCollection">Collection object.</param>
        /// <param name="match">The predicate to match.</param>
        /// <returns>The index of the first occurrence of the object, otherwise -1.</returns>
        public static int FindIndex<T>(this Collection<T> observableCollection, Predicate<T> match)
        {
            if (observableCollection == null)
            {
                // A null collection returns -1, the same value as "not found".
                return -1;
            }

            return observableCollection.ToList().FindIndex(match);
        }

        /// <summary>
        /// Removes any object from the collection matching a specific predicate.
        /// </summary>
        /// <typeparam name="T">The type of objects in the collection.</typeparam>
        /// <param name="collection">Collection object.</param>
        /// <param name="match">The predicate to match.</param>
        public static void RemoveAny<T>(this Collection<T> collection, Predicate<T> match)
        {
            if (collection == null)
            {
                return;
            }

            // A null predicate is ignored, so nothing is removed.
            if (match == null)
            {
                return;
            }

            // Iterate over a snapshot so removing items does not break the enumeration of the live
            // collection.
            foreach (var item in collection.ToList())
            {
                if (match(item))
                {
                    // Remove drops the first equal item, so with duplicates each match removes one
                    // copy per pass.
                    collection.Remove(item);
                }
            }
        }
    }
}
