/*
 * Base for collections that report property changes of their items. ItemPropertyChanged is
 * attached to each item as it enters by insert or replace, and detached as it leaves by remove,
 * replace or clear, so subclasses hear only from current members. ClearItems detaches before
 * base.ClearItems, while the items can still be enumerated.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SituationBoard.Stores
{
    public abstract class ExtendedObservableCollection<T> : ObservableCollection<T>
        where T : INotifyPropertyChanged
    {
        protected override void ClearItems()
        {
            foreach (T item in this.Items)
                item.PropertyChanged -= ItemPropertyChanged;

            base.ClearItems();
        }

        protected override void InsertItem(int index, T item)
        {
            item.PropertyChanged += ItemPropertyChanged;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].PropertyChanged -= ItemPropertyChanged;
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            this[index].PropertyChanged -= ItemPropertyChanged;
            item.PropertyChanged += ItemPropertyChanged;
            base.SetItem(index, item);
        }

        protected abstract void ItemPropertyChanged(object sender, PropertyChangedEventArgs e);
    }
}
