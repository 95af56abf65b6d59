using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace QUARATOR.Collection
{
	/// <summary>
	/// Оповещающая коллекция, в которую набор элементов добавляется с одним оповещением об изменении
	/// </summary>
	public class ObservableCollectionAdv<T> : ObservableCollectionWithViewFactory<T>
	{
		public ObservableCollectionAdv() : base() { }

		public ObservableCollectionAdv(IEnumerable<T> collection) : base(collection) { }

		/// <summary>
		/// Добавить элементы; подписчики получают одно оповещение Reset после добавления всех
		/// </summary>
		public new void AddRange(IEnumerable<T> items)
		{
			if (items == null)
			{
				return;
			}

			CheckReentrancy();
			foreach (T item in items)
			{
				Items.Add(item);
			}

			OnPropertyChanged(new PropertyChangedEventArgs("Count"));
			OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Заменить элементы данными; подписчики получают одно оповещение Reset
		/// </summary>
		public void ClearAndAddRange(IEnumerable<T> items)
		{
			CheckReentrancy();
			Items.Clear();
			if (items != null)
			{
				foreach (T item in items)
				{
					Items.Add(item);
				}
			}

			OnPropertyChanged(new PropertyChangedEventArgs("Count"));
			OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
	}
}
