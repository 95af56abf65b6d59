/*
 * A list view that sorts items by name with RNameComparer when the source holds IName objects.
 * Sorting is switched on either at construction or when the first IName items are added later.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.Collection
{
    public class RBaseObjectCollectionView : RListCollectionView
    {
        public RBaseObjectCollectionView(IList collection)
            : base(collection)
        {
            // One IName item anywhere in the source is enough to sort the whole view by name.
            bool hasNames = false;
            if (collection != null)
            {
                foreach (object item in collection)
                {
                    if (item is IName)
                    {
                        hasNames = true;
                        break;
                    }
                }
            }

            if (hasNames)
            {
                CustomSort = RNameComparer.NameComparer;
            }
        }

        /// <summary>
        /// ListCollectionView throws if DeferRefresh is called during an AddNew or EditItem
        /// transaction, so a pending new item or edit is committed first.
        /// </summary>
        public override IDisposable DeferRefresh()
        {
            IEditableCollectionView editableView = this;
            if (editableView != null)
            {
                if (editableView.IsAddingNew || editableView.IsEditingItem)
                {
                    if (editableView.IsAddingNew)
                    {
                        editableView.CommitNew();
                    }
                    else if (editableView.IsEditingItem)
                    {
                        editableView.CommitEdit();
                    }
                }
            }

            return base.DeferRefresh();
        }

        protected override void ProcessCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            base.ProcessCollectionChanged(args);

            // Name sorting is added only when no sort of any kind is set and the first added item
            // is IName. A pending add or edit is committed first, because setting CustomSort
            // during such a transaction throws.
            if (args.Action == NotifyCollectionChangedAction.Add && CustomSort == null && this.SortDescriptions.Count == 0)
            {
                IList newItems = args.NewItems;
                if (newItems != null && newItems.Count > 0 && newItems[0] is IName)
                {
                    if (IsAddingNew)
                    {
                        CommitNew();
                    }
                    else if (IsEditingItem)
                    {
                        CommitEdit();
                    }

                    CustomSort = RNameComparer.NameComparer;
                }
            }
        }
    }
}
