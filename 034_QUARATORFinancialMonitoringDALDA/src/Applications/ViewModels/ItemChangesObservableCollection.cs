/*
 * Observable collection that reports a PropertyChanged from any element as a Replace notification
 * for that element. InsertItem and RemoveItem keep the element's handler subscribed while it is in
 * the collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Коллекция, которая сообщает об изменении свойства элемента как о замене этого элемента
    /// (Replace), по одному элементу за раз.
    /// </summary>
    public abstract class ItemChangesObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        protected ItemChangesObservableCollection(List<T> items)
            : base(items)
        {
            // The base constructor copies the list without calling InsertItem, so the starting
            // elements are subscribed here.
            foreach (T item in items)
                item.PropertyChanged += Item_PropertyChanged;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item.PropertyChanged += Item_PropertyChanged;
        }

        protected override void RemoveItem(int index)
        {
            this[index].PropertyChanged -= Item_PropertyChanged;
            base.RemoveItem(index);
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            T item = (T)sender;
            // IndexOf gives the first position of the item, so an element that appears twice
            // reports only its first index.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, item, IndexOf(item)));
        }
    }
}
