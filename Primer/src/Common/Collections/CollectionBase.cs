/*
 * Gives derived collections a SortedList store and enumerates its values in key order.
 * GetEnumerator hands the live list to an EnumeratorClass, which yields each value by index rather
 * than keys or entries. Changes made through List therefore show up in later enumerations.
 */
using System.Collections.Generic;
using System.Collections;

namespace Primer.Common.Collections
{
    /// <summary>
    /// Summary description for CollectionBase.
    /// </summary>
    public abstract class CollectionBase : IEnumerable
    {
        protected SortedList sortedList;

        public CollectionBase()
        {
            sortedList = new SortedList();
        }

        public SortedList List
        {
            get { return this.sortedList; }
        }

        /// <summary>
        /// Get an IEnumerator for the wrapping object.
        /// </summary>
        /// <returns>An IEnumerator for the wrapping object an its wrappings.</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return new EnumeratorClass(this.sortedList);
        }

        protected class EnumeratorClass : System.Collections.IEnumerator
        {
            protected SortedList sortedList;
            protected int position = -1;

            public EnumeratorClass(SortedList theSortedList)
            {
                sortedList = theSortedList;
            }

            public object Current
            {
                get { return sortedList.GetByIndex(position); }
            }

            public bool MoveNext()
            {
                // Position starts at -1, so the first call moves to index 0. On an empty list
                // Count - 1 is -1, so the first call returns false.
                if (position < sortedList.Count - 1)
                {
                    position++;
                    return true;
                }
                return false;
            }

            public void Reset()
            {
                position = -1;
            }
        }
    }
}
