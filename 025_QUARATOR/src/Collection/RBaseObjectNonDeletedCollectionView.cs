/*
 * A name-sorting view that hides IBaseObject items whose Deleted is true. It keeps a
 * PropertyChanged handler on each source item, and when Deleted changes, Object_PropertyChanged
 * triggers a refresh that re-runs NonDeletedFilter. Exceptions raised while notifying listeners of
 * collection changes are logged instead of thrown.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.Collection
{
    public class RBaseObjectNonDeletedCollectionView : RBaseObjectCollectionView
    {
        public RBaseObjectNonDeletedCollectionView(IList collection)
            : base(collection)
        {
            // Existing items are subscribed here; items that arrive later are subscribed in
            // ProcessCollectionChanged.
            AttachPropertyChanged(this.SourceCollection);
            this.Filter = new Predicate<object>(NonDeletedFilter);
        }

        /// <summary>
        /// Items that are not IBaseObject always pass the filter, so only objects marked Deleted
        /// are hidden.
        /// </summary>
        private bool NonDeletedFilter(object item)
        {
            bool retVal = true;
            IBaseObject baseObject = item as IBaseObject;
            if (baseObject != null)
            {
                retVal = !baseObject.Deleted;
            }
            return retVal;
        }

        /// <summary>
        /// Items without INotifyPropertyChanged are skipped, here and in AttachPropertyChanged.
        /// </summary>
        private void DetachPropertyChanged(IEnumerable coll)
        {
            INotifyPropertyChanged notifier;
            foreach (object item in coll)
            {
                notifier = item as INotifyPropertyChanged;
                if (notifier != null)
                {
                    notifier.PropertyChanged -= new PropertyChangedEventHandler(Object_PropertyChanged);
                }
            }
        }

        private void AttachPropertyChanged(IEnumerable coll)
        {
            INotifyPropertyChanged notifier;
            foreach (object item in coll)
            {
                notifier = item as INotifyPropertyChanged;
                if (notifier != null)
                {
                    notifier.PropertyChanged += new PropertyChangedEventHandler(Object_PropertyChanged);
                }
            }
        }

        protected override void ProcessCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            // Handlers follow items as they are added, removed or replaced in the source
            // collection, so removed items no longer trigger refreshes.
            switch (args.Action)
            {
                // Only Add, Remove and Replace change subscriptions; Move and Reset leave them as
                // they are.
                case NotifyCollectionChangedAction.Add:
                    if (args.NewItems != null)
                    {
                        AttachPropertyChanged(args.NewItems);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (args.OldItems != null)
                    {
                        DetachPropertyChanged(args.OldItems);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    if (args.OldItems != null)
                    {
                        DetachPropertyChanged(args.OldItems);
                    }
                    if (args.NewItems != null)
                    {
                        AttachPropertyChanged(args.NewItems);
                    }
                    break;
            }

            // Runs after the subscriptions are updated; the base may then commit a pending edit
            // and switch on name sorting.
            base.ProcessCollectionChanged(args);
        }

        /// <summary>
        /// Exceptions thrown by CollectionChanged handlers are written to the protocol and are not
        /// passed back to the code that changed the source.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            try
            {
                base.OnCollectionChanged(args);
            }
            catch (Exception ex)
            {
                REnvironment.Current.Protocol.PutExceptionMessage(ex);
            }
        }

        /// <summary>
        /// The property name is matched without regard to case. RefreshOrDefer refreshes now, or
        /// later if a DeferRefresh is open, so the item is shown or hidden. Changes to other
        /// properties cause no refresh.
        /// </summary>
        protected virtual void Object_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Compare(e.PropertyName, "Deleted", true) == 0)
            {
                this.RefreshOrDefer();
            }
        }
    }
}
