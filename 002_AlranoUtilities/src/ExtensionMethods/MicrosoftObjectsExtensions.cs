using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Alrano.Utilities.ExtensionMethods
{
    public static class MicrosoftObjectsExtensions
    {
        /// <summary>
        /// Moves the current item to moveToIndex and keeps it current. The index applies after the
        /// item is removed, so it counts positions in the shorter list.
        /// </summary>
        public static void Move(this BindingSource source, int moveToIndex)
        {
            object current = source.Current;
            source.RemoveCurrent();
            source.Insert(moveToIndex, current);
            source.Position = moveToIndex;
        }
        /// <summary>
        /// <see cref="GetRange"/> returns a collection containing the requested range of items.
        /// </summary>
        public static System.Collections.ObjectModel.Collection<T> GetRange<T>(this IList<T> collection, int startPosition, int length)
        {
            Collection<T> result = new Collection<T>();

            // Copies indexes startPosition through startPosition + length - 1. For example, start
            // 2 and length 3 copy items 2, 3 and 4. A length of zero returns an empty collection.
            for (int i = startPosition; i < (length + startPosition); i++)
                result.Add(collection[i]);

            return result;
        }

        /// <summary>
        /// Duplicates are judged by ToString text, not by Equals. Two different objects with the
        /// same text count as one. The first occurrence is kept and the original order is
        /// preserved.
        /// </summary>
        public static ObservableCollection<T> RemoveDuplicates<T>(this ObservableCollection<T> collection)
        {
            Dictionary<string, int> lookup = new Dictionary<string, int>();
            ObservableCollection<T> newCollection = new ObservableCollection<T>();

            foreach (T item in collection)
            {
                if (!lookup.ContainsKey(item.ToString()))
                {
                    lookup.Add(item.ToString(), 0);
                    newCollection.Add(item);
                }
            }
            return newCollection;

        }

        /// <summary>
        /// The same duplicate rule for any sequence.
        /// </summary>
        public static Collection<T> RemoveDuplicates<T>(this IEnumerable<T> collection)
        {
            return new Collection<T>(new ObservableCollection<T>(collection).RemoveDuplicates());
        }

        /// <summary>
        /// A new collection holding the same items.
        /// </summary>
        public static Collection<T> Clone<T>(this Collection<T> collection)
        {
            return new Collection<T>(new List<T>(collection));
        }

        /// <summary>
        /// Packs the bits eight to a byte, bit 0 in the lowest bit of the first byte.
        /// </summary>
        public static byte[] ToByteArray(this BitArray bits)
        {
            byte[] bytes = new byte[(bits.Count + 7) / 8];
            bits.CopyTo(bytes, 0);
            return bytes;
        }

        /// <summary>
        /// True when bit bitIndex (0 = lowest) of the byte is set.
        /// </summary>
        public static bool GetBitValue(this byte value, int bitIndex)
        {
            return ((value >> bitIndex) & 1) == 1;
        }

        public static bool IsNull(this object value)
        {
            return value == null;
        }

        public static bool IsNotNull(this object value)
        {
            return value != null;
        }

        /// <summary>
        /// <see cref="Reverse"/> returns a collection in reverse order of the original.
        /// </summary>
        public static Collection<T> Reverse<T>(this Collection<T> collection)
        {
            Collection<T> result = new Collection<T>();

            // Inserting each item at index 0 reverses the order. Every insert shifts the earlier
            // items, so the cost grows with the square of the count.
            foreach (T item in collection)
                result.Insert(0, item);

            return result;
        }

        /// <summary>
        /// Creates a list that converts the observable collection to a list
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<T> ToList<T>(this System.Collections.ObjectModel.ObservableCollection<T> observableCollection)
        {
            // Returns a new ObservableCollection copy. The source collection is left unchanged.
            return new ObservableCollection<T>(observableCollection);
        }

        public static void ForEach<T>(this global::System.Collections.Generic.ICollection<T> observableCollection, Action<T> action)
        {
            foreach (T item in observableCollection)
            {
                action(item);
            }
        }

        public static T Find<T>(this ICollection<T> observableCollection, Predicate<T> match)
        {
            // Returns default(T) when nothing matches, as List<T>.Find does.
            List<T> result = observableCollection.ToList();

            return result.Find(match);
        }

        public static ObservableCollection<T> FindAll<T>(this Collection<T> observableCollection, Predicate<T> match)
        {
            List<T> result = observableCollection.ToList();

            return new ObservableCollection<T>(result.FindAll(match));
        }

        public static void InsertRange<T>(this Collection<T> observableCollection, int index, IEnumerable<T> collection)
        {
            // The collection is cleared and then refilled one item at a time. Observers therefore
            // see a Clear followed by one Add per item. index must be between 0 and Count.
            List<T> result = observableCollection.ToList();

            result.InsertRange(index, collection);

            observableCollection.Clear();

            result.ForEach(i => observableCollection.Add(i));
        }

        public static void InsertClonedRange<T>(this Collection<T> observableCollection, int index, IEnumerable<T> collection) where T : ICloneable
        {
            // Each inserted item is cloned, so the target never shares instances with the input
            // sequence. The clear-and-refill behaves as in InsertRange.
            List<T> result = observableCollection.ToList();

            List<T> input = new List<T>();

            foreach (T item in collection)
                input.Add((T)item.Clone());

            result.InsertRange(index, input);

            observableCollection.Clear();

            result.ForEach(i => observableCollection.Add(i));
        }

        public static void AddRange<T>(this ICollection<T> observableCollection, IEnumerable<T> collection)
        {
            foreach (T item in collection)
                observableCollection.Add(item);
        }

        public static void AddIfNotNull<T>(this Collection<T> list, T item)
        {
            if (item != null)
                list.Add(item);
        }

        public static T[] ToArray<T>(this Collection<T> observableCollection)
        {
            return observableCollection.ToList().ToArray();
        }

        /// <summary>
        /// Determines if two collections have the same elements
        /// </summary>
        /// <typeparam name="T">Comparison Type</typeparam>
        /// <param name="list1">List 1 in Comparison</param>
        /// <param name="list2">List 2 in Comparison</param>
        /// <returns><c>True</c> if the collections have equal elements, <c>False</c> if the collections have different elements</returns>
        public static bool ElementsEqual<T>(this IEnumerable<T> list1, IEnumerable<T> list2)
        {
            // Order is ignored, and each element must occur equally often in both sequences.
            // {1,2} against {2,1} gives the result true.
            var cnt1 = list1.Count();
            var lookup2 = list2.ToLookup(x => x);
            return ((cnt1 == list2.Count()) && list1.GroupBy(x => x).All(g => lookup2[g.Key].Count() == g.Count()));
        }

        public static void Remove<T>(this IList<T> list, Predicate<T> elementComparison)
        {
            // Resolves to the ICollection<T> Find above. Only the first match is removed, and
            // nothing happens when none is found.
            var itemToRemove = list.Find(elementComparison);

            if (itemToRemove != null && elementComparison(itemToRemove))
            {
                list.Remove(itemToRemove);
            }
        }


        /// <summary>
        /// Runs updater on input and returns the same instance, so it can be used inside
        /// expressions.
        /// </summary>
        public static TSource Set<TSource>(this TSource input, Action<TSource> updater)
        {
            updater(input);
            return input;
        }

    }
}
