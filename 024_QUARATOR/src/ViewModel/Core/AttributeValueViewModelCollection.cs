/*
 * Holds attribute value view models and gives WPF one cached collection view that hides items
 * marked Deleted. OnCollectionChanged subscribes to each added item's PropertyChanged and
 * unsubscribes removed ones, so adds, removals and Deleted changes all refresh the view. Other
 * members pass one call to every item: disposal, read-only state and gathering filter matches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

using QUARATOR.Core;

namespace QUARATOR.ViewModel.Core
{
	internal class AttributeValueViewModelCollection : ObservableCollection<AttributeValueViewModel>, ICollectionViewFactory
	{
		private ICollectionView m_CollectionView;

		public ICollectionView CreateView()
		{
			// The view is built on first request and reused, so later calls return the same
			// instance with its filter.
			if (m_CollectionView == null)
			{
				m_CollectionView = new QUARATOR.Collection.RListCollectionView(this);
				m_CollectionView.Filter = NonDeletedFilter;
			}
			return m_CollectionView;
		}

		private Boolean NonDeletedFilter(Object item)
		{
			// Items that are not AttributeValueViewModel stay visible.
			var result = true;
			var avvm = item as AttributeValueViewModel;
			if (avvm != null)
			{
				result = !avvm.Deleted;
			}
			return result;
		}

		internal void Dispose()
		{
			foreach (var item in this)
			{
				item.Dispose();
			}
		}

		internal void SetIsReadOnly(Boolean val)
		{
			foreach (var item in this)
			{
				item.IsReadOnly = val;
			}
		}

		internal ICollection<AttributeValueViewModel> GetAttributeValueViewModelsByFilter(String filter)
		{
			var result = new List<AttributeValueViewModel>();
			// A null, empty or whitespace filter yields an empty list rather than matching
			// everything.
			if (!String.IsNullOrWhiteSpace(filter))
			{
				foreach (var avvm in this)
				{
					var temp = avvm.GetAttributeValueViewModelsByFilter(filter);
					if (temp != null)
					{
						result.AddRange(temp);
					}
				}
			}
			return result;
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnCollectionChanged(e);
			var newItems = e.NewItems;
			if (newItems != null)
			{
				foreach (ObservableObject item in newItems)
				{
					item.PropertyChanged += Item_PropertyChanged;
				}
			}
			var oldItems = e.OldItems;
			if (oldItems != null)
			{
				foreach (ObservableObject item in oldItems)
				{
					item.PropertyChanged -= Item_PropertyChanged;
				}
			}
			// Before CreateView is first called there is no view to refresh.
			if (m_CollectionView != null)
			{
				m_CollectionView.Refresh();
			}
		}

		private void Item_PropertyChanged(Object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(AttributeValueViewModel.Deleted))
			{
				if (m_CollectionView != null)
				{
					m_CollectionView.Refresh();
				}
			}
		}
	}
}
