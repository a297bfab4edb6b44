/*
 * A keyed collection that tells bindings of its changes: CollectionChanged for every insert,
 * remove, replace and clear, PropertyChanged for Count and the indexer. Looking up a missing key
 * gives null (default) instead of throwing.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace AlteTor.Wpf
{
    public abstract class ObservableKeyedCollection<TKey, TItem> : KeyedCollection<TKey, TItem>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This indexer hides KeyedCollection's only when called through this type; through a
        /// KeyedCollection reference a missing key still throws KeyNotFoundException. A null key
        /// throws from Contains, and for a value-type TItem a missing key gives that type's
        /// default, such as 0.
        /// </summary>
        public new TItem this[TKey key]
        {
            get { return Contains(key) ? base[key] : default(TItem); }
        }

        protected override void InsertItem(int index, TItem item)
        {
            // A duplicate key makes the base throw an ArgumentException before any event is
            // raised.
            base.InsertItem(index, item);
            onCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index), true);
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before removal so the Remove event can carry it with its former
            // index.
            TItem item = Items[index];
            base.RemoveItem(index);
            onCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index), true);
        }

        protected override void SetItem(int index, TItem item)
        {
            TItem old = Items[index];
            base.SetItem(index, item);
            // A replacement keeps Count, so only Item[] is raised before CollectionChanged.
            onCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, old, index), false);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            // Reset carries no items, so listeners must read the whole collection again.
            onCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset), true);
        }

        private void onCollectionChanged(NotifyCollectionChangedEventArgs e, bool countChanged)
        {
            if (countChanged) onPropertyChanged("Count");
            // Item[] is the name WPF bindings watch for indexer changes; both property events go
            // out before CollectionChanged, so property listeners already see the new state.
            onPropertyChanged("Item[]");
            CollectionChanged?.Invoke(this, e);
        }

        protected void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
