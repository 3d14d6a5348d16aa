/*
 * Extends ObservableCollection so that a batch of items can be added, removed or replaced with one
 * change notification instead of one per item. Each public method checks reentrancy and edits the
 * protected Items list directly, which bypasses the base class's per-item events. It then calls
 * one Notify helper, which raises Count and Item[] property changes followed by a single
 * CollectionChanged event. AddRange reports an Add with its starting index or a Reset, RemoveRange
 * reports a Remove or a Reset, and ReplaceRange always reports a Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Qualatra.Core.Helpers
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Collections.ObjectModel.ObservableCollection`1"/> class.
        /// </summary>
        public ObservableRangeCollection() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Collections.ObjectModel.ObservableCollection`1"/> class that contains elements copied from the specified collection and has sufficient capacity to accommodate the number of elements copied.
        /// </summary>
        /// <param name="collection">The collection whose elements are copied to the new list.</param>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="collection"/> parameter cannot be null.</exception>
        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>
        /// Adds the elements of the specified collection to the end of the <see cref="T:System.Collections.ObjectModel.ObservableCollection`1"/>.
        /// </summary>
        /// <param name="collection">
        /// The collection whose elements should be added to the end of the <see cref="T:System.Collections.ObjectModel.ObservableCollection`1"/>.
        /// The collection itself cannot be null, but it can contain elements that are null, if type <typeparamref name="T"/> is a reference type.
        /// </param>
        /// <param name="notificationMode">
        /// Mode at which notifications will be sent (as a single aggregated NotifyCollectionChangedAction.Reset or as an Add for every item)
        /// </param>
        /// <exception cref="ArgumentNullException"><paramref name="collection"/> is null.</exception>
        public void AddRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Add)
        {
            // Only Add and Reset are accepted, and any other action throws ArgumentException
            // before the collection is touched. Because the null check sits inside the switch, an
            // unsupported mode is reported even when collection is null.
            switch (notificationMode)
            {
                case NotifyCollectionChangedAction.Reset:
                    if (collection == null)
                        throw new ArgumentNullException(nameof(collection));
                    break;
                case NotifyCollectionChangedAction.Add:
                    if (collection == null)
                        throw new ArgumentNullException(nameof(collection));
                    break;
                default:
                    throw new ArgumentException($"Mode {NotifyCollectionChangedAction.Remove} or {NotifyCollectionChangedAction.Replace} not supported in {nameof(AddRange)}.", nameof(notificationMode));
            }

            // Throws if a CollectionChanged handler tries to change the collection while an event
            // is being raised to more than one handler, so a batch never starts mid-notification.
            CheckReentrancy();

            // Captured before adding so the Add event points at the first new item. With 3
            // existing items and 2 added, the event reports index 3.
            var startIndex = Count;

            // An empty input adds nothing and raises no notification at all.
            if (!DoAddRange(collection))
                return;

            if (notificationMode == NotifyCollectionChangedAction.Reset)
            {
                NotifyReset();
                return;
            }

            // A List<T> argument is handed to the event as the same instance. Any other enumerable
            // is enumerated a second time to build the list.
            var changedItems = collection is List<T> ? (List<T>)collection : new List<T>(collection);
            NotifyAdd(changedItems, startIndex);
        }

        /// <summary>
        /// Removes the first occurence of each item in the specified collection from <see cref="T:System.Collections.ObjectModel.ObservableCollection`1"/>.
        /// </summary>
        /// <param name="collection">The items to remove.</param>
        /// <param name="notificationMode">Mode at which notifications will be sent</param>
        /// <exception cref="T:ArgumentNullException">
        /// <paramref name="collection" /> is null.</exception>
        public void RemoveRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Reset)
        {
            // Only Remove and Reset are accepted, and Reset is the default.
            switch (notificationMode)
            {
                case NotifyCollectionChangedAction.Remove:
                    if (collection == null)
                        throw new ArgumentNullException(nameof(collection));
                    break;
                case NotifyCollectionChangedAction.Reset:
                    if (collection == null)
                        throw new ArgumentNullException(nameof(collection));
                    break;
                default:
                    throw new ArgumentException($"Mode {NotifyCollectionChangedAction.Add} or {NotifyCollectionChangedAction.Replace} not supported in {nameof(RemoveRange)}.", nameof(notificationMode));
            }

            CheckReentrancy();

            if (notificationMode == NotifyCollectionChangedAction.Remove)
            {
                // Works on a copy so that entries can be dropped. An item that is not found is
                // removed from the copy and i is stepped back to revisit the shifted slot. For
                // example, with collection [a, b] and input [b, x], b is removed and the event
                // reports only [b].
                var itemsToRemove = new List<T>(collection);
                for (var i = 0; i < itemsToRemove.Count; i++)
                {
                    if (Items.Remove(itemsToRemove[i]) == false)
                    {
                        itemsToRemove.RemoveAt(i);
                        i--;
                    }
                }

                // Nothing in the input was found, so no event is raised.
                if (itemsToRemove.Count == 0)
                    return;

                // The Remove event carries the removed items without an index, since they may have
                // come from scattered positions.
                NotifyRemove(itemsToRemove);
                return;
            }
         
            // In Reset mode the first occurrence of each input item is removed. Reset is raised
            // whenever the input was non-empty, even if none of its items were present.
            bool itemRemoved = false;
            foreach (var item in collection)
            {
                Items.Remove(item);
                itemRemoved = true;
            }

            if (itemRemoved)
                NotifyReset();
        }

        /// <summary>
        /// Clears the current collection and replaces it with the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Replace(T item) => ReplaceRange(new T[] { item });

        /// <summary>
        /// Clears the current collection and replaces it with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public void ReplaceRange(IEnumerable<T> collection)
        {
            // Null input throws before anything is cleared.
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));

            CheckReentrancy();

            // Recorded before clearing so that a collection that was empty and stays empty raises
            // no notification.
            var previouslyEmpty = Items.Count == 0;

            Items.Clear();

            DoAddRange(collection);

            var currentlyEmpty = Items.Count == 0;

            if (previouslyEmpty && currentlyEmpty)
                return;

            NotifyReset();
        }

        /// <summary>
        /// Appends directly to Items and reports whether at least one element was added. The input
        /// is enumerated exactly once here.
        /// </summary>
        private bool DoAddRange(IEnumerable<T> collection)
        {
            var itemAdded = false;
            foreach (var i in collection)
            {
                Items.Add(i);
                itemAdded = true;
            }

            return itemAdded;
        }

        private void NotifyAdd(List<T> changedItems, int startIndex)
        {
            //Linq support for backward compatibililty
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            // "Item[]" is the name used for the indexer, so bindings to indexed items refresh.
            // Both property changes are raised before CollectionChanged.
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, changedItems, startIndex));
        }

        private void NotifyRemove(List<T> changedItems, int startIndex = -1)
        {
            //Linq support for backward compatibililty
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            // A startIndex of -1 means no position is known, so the index-less Remove constructor
            // is used. RemoveRange always calls it that way.
            OnCollectionChanged(startIndex == -1 ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, changedItems)
                                                                        : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, changedItems, startIndex));
        }

        private void NotifyReset()
        {
            //Linq support for backward compatibililty
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            // Reset tells listeners to re-read the whole collection rather than apply an
            // incremental change.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

}
