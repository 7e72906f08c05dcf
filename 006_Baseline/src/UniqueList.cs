using System.Collections.Generic;

namespace Baseline
{
    /// <summary>
    /// This class extends the default list with extra 
    /// functionality that enures uniqueness of items
    /// </summary>
    /// <typeparam name="T">Stored type</typeparam>
    public class UniqueList<T> : List<T>
    {
        /// <summary>
        /// Shadow new method with new method that checks for
        /// uniqueness
        /// </summary>
        /// <param name="index">Index to insert</param>
        /// <param name="item">Item to insert</param>
        public new void Insert(int index, T item)
        {
            // Duplicates are found with Contains, so equality uses the type's Equals; an item that
            // is already present is dropped without any error.
            if(false == base.Contains(item))
            {
                base.Insert(index, item);
            }
        }

        /// <summary>
        /// Shadow new method with new method that checks for
        /// uniqueness
        /// </summary>
        /// <param name="index">Index to change content</param>
        /// <param name="value">Value to set</param>
        public new T this[int index]
        {
            // Because these members hide the List members instead of overriding them, a call
            // through a List<T> or IList<T> reference skips the uniqueness check. AddRange and
            // InsertRange also skip it.
            get
            {
                return base[index];
            }
            set
            {
                // Setting a slot to the value it already holds is skipped as a duplicate, which
                // leaves the list unchanged either way.
                if(false == base.Contains(value))
                {
                    base[index] = value;
                }
            }
        }

        /// <summary>
        /// Shadow new method with new method that checks for
        /// uniqueness
        /// </summary>
        /// <param name="item">Element to add</param>
        public new void Add(T item)
        {
            if (false == base.Contains(item))
            {
                base.Add(item);
            }
        }
    }
}
