/*
 * Base for observable collections of IBaseObject items that saves or deletes the items through an
 * IRSaveProvider and removes deleted items from the collection only after the provider commits.
 * m_DeletedObjects also marks a pending cycle: Save or Delete creates it and subscribes OnCommit
 * and OnRollback, and either handler sets it back to null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.Collection
{
    public abstract class BaseObjectCollectionAdvanced<T> : ObservableCollectionWithViewFactory<T>
        where T : IBaseObject
    {
        public BaseObjectCollectionAdvanced(): base()
        { }


        public BaseObjectCollectionAdvanced(IEnumerable<T> collection)
            : base(collection)
        { }

        public BaseObjectCollectionAdvanced(List<T> list)
            : base(list)
        { }

        /// <summary>
        /// True as soon as any item reports NeedToSave, so an empty collection counts as unchanged.
        /// </summary>
        protected override bool IsChanged
        {
            get
            {
                bool retVal = false;
                foreach (T item in this)
                {
                    if (item.NeedToSave)
                    {
                        retVal = true;
                        break;
                    }
                }
                return retVal;
            }
        }

        /// <summary>
        /// Items to remove from the collection on commit; the field is null when no save or delete
        /// is pending.
        /// </summary>
        private List<T> m_DeletedObjects;
        private bool IsSaveAlreadyCalled
        {
            get
            {
                return m_DeletedObjects != null;
            }
        }

        /// <summary>
        /// Works only once per commit or rollback, and later calls before then do nothing. Deleted
        /// items are saved before the rest. Only deleted items that were not New are queued for
        /// removal, so a new item marked deleted stays in the collection after commit.
        /// </summary>
        public override void Save(IRSaveProvider provider)
        {
            if (!IsSaveAlreadyCalled)
            {
                m_DeletedObjects = new List<T>();
                provider.OnCommit += new EventHandler(OnCommit);
                provider.OnRollback += new EventHandler(OnRollback);

                // Сначала удаляем
                foreach (T item in this)
                {
                    if (!item.New && item.Deleted)
                    {
                        m_DeletedObjects.Add(item);
                    }

                    if (item.Deleted)
                    {
                        item.Save(provider);
                    }

                    
                }

                // Потом сохраняем остальные
                foreach (T item in this)
                {
                    if (!item.Deleted)
                    {
                        item.Save(provider);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike Save, this still runs while a cycle is open: it adds every item to the same
        /// removal list and calls Delete on each one.
        /// </summary>
        public override void Delete(IRSaveProvider provider)
        {
            if (!IsSaveAlreadyCalled)
            {
                m_DeletedObjects = new List<T>();
                provider.OnCommit += new EventHandler(OnCommit);
                provider.OnRollback += new EventHandler(OnRollback);
            }

            foreach (T item in this)
            {
                m_DeletedObjects.Add(item);                
                item.Delete(provider);
            }
        }

        private void OnCommit(object sender, EventArgs args)
        {
            foreach (T item in m_DeletedObjects)
            {
                base.Remove(item);
            }

            m_DeletedObjects = null;
        }

        /// <summary>
        /// Only forgets the queue, so after a rollback all items stay in the collection.
        /// </summary>
        private void OnRollback(object sender, EventArgs args)
        {
            m_DeletedObjects = null;
        }

    }
}
