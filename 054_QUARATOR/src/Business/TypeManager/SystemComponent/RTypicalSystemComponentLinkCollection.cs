/*
 * Holds a component's dependency links and shows them to a tree view in two levels: one group per
 * linked component type, with the links of that type under it. The group list and the count of
 * non-deleted links are both computed lazily and cached. OnCollectionChanged clears both caches.
 * It also keeps a PropertyChanged subscription on each added link, so that a change to a link's
 * Deleted flag refreshes LinkedCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Data;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using System.Collections;
using QUARATOR.Business.TypeManager.TypeDeclaration.DatabaseTable;
using QUARATOR.Business.TypeManager.TypeDeclaration.DatabaseType;
using QUARATOR.Business.TypeManager.TypeDeclaration.PLSQLPackage;
using QUARATOR.Business.TypeManager.TypeDeclaration.TypicalPhase;
using System.Collections.Specialized;
using QUARATOR.Business.TypeManager.TypeDeclaration.TypicalPhaseBody;
using QUARATOR.Business.TypeManager.TypeDeclaration.Subsystem;
using QUARATOR.Business.TypeManager.TypeDeclaration.DeploymentProduct;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Представляет коллекцию связей типового компонента ИС
    /// </summary>
    internal class RTypicalSystemComponentLinkCollection : QUARATOR.Collection.BaseObjectCollectionAdvanced<ITypicalSystemComponentLink>, ITypicalSystemComponentLinkCollection, ITreeModel
    {
        /// <summary>
        /// Groups a link by the name of its linked component's type, and puts links with no linked
        /// component under the empty name.
        /// </summary>
        private class RTypicalSystemComponentLinkDescription : GroupDescription
        {
            public override object GroupNameFromItem(object item, int level, System.Globalization.CultureInfo culture)
            {
                string typeName = string.Empty;
                RTypicalSystemComponentLink link = (RTypicalSystemComponentLink)item;
                if (link.LinkedComponent != null)
                    typeName = link.LinkedComponent.MetadataObject.Name;

                return typeName;
            }

            /// <summary>
            /// Two strings match if they are equal ignoring case under the invariant culture; any
            /// other pair falls back to object.Equals.
            /// </summary>
            public override bool NamesMatch(object groupName, object itemName)
            {
                string groupNameString = groupName as string;
                string itemNameString = itemName as string;
                if (groupNameString != null && itemNameString != null)
                    return string.Equals(groupNameString, itemNameString, StringComparison.InvariantCultureIgnoreCase);
                return object.Equals(groupName, itemName);
            }
        }


        /// <summary>
        /// Subscribes to added links and unsubscribes from removed ones, so that Deleted changes on
        /// held links reach Link_PropertyChanged.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (RTypicalSystemComponentLink link in e.NewItems)
                        link.PropertyChanged += new PropertyChangedEventHandler(Link_PropertyChanged);
                    break;
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                    // OldItems may be null, so it is checked before handlers are detached.
                    if (e.OldItems != null)
                        foreach (RTypicalSystemComponentLink link in e.OldItems)
                            link.PropertyChanged -= new PropertyChangedEventHandler(Link_PropertyChanged);
                    break;
            }
            base.OnCollectionChanged(e);
            // Any change can add or remove a type, so the cached groups are dropped and rebuilt on
            // the next root GetChildren call.
            m_Groups = null;
            ResetLinkedCount();
        }

        /// <summary>
        /// Clears the cached count and raises LinkedCount, so that views bound to it read the
        /// property again and trigger a recount.
        /// </summary>
        private void ResetLinkedCount()
        {
            m_LinkedCount = null;
            OnPropertyChanged(new PropertyChangedEventArgs("LinkedCount"));
        }

        private void Link_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the Deleted flag, compared ignoring case, affects the count; other property
            // changes are ignored.
            if (string.Compare(e.PropertyName, "Deleted", true) == 0)
                ResetLinkedCount();
        }

        private List<IObject> m_Groups;
        /// <summary>
        /// Orders links by the ID of the linked component's type, then by component name ignoring
        /// case. When either link has no linked component, the pair compares equal.
        /// </summary>
        private class RTypicalSystemComponentLinkComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                int diff = 0;
                RTypicalSystemComponentLink linkX = x as RTypicalSystemComponentLink;
                RTypicalSystemComponentLink linkY = y as RTypicalSystemComponentLink;
                ITypicalSystemComponent componentX = linkX.LinkedComponent;
                ITypicalSystemComponent componentY = linkY.LinkedComponent;

                if (componentX != null && componentY != null)
                {
                    diff = componentX.MetadataObject.ID.CompareTo(componentY.MetadataObject.ID);
                    if (diff == 0)
                        diff = string.Compare(componentX.Name, componentY.Name, true);
                }

                return diff;
            }
        }

        private void EnsureGroups()
        {
            if (m_Groups == null)
            {
                // The set merges links that share a type into one entry, so each type yields one
                // group. The set's order does not matter, because GetChildren sorts the groups by
                // Name.
                HashSet<IType> groups = new HashSet<IType>();

                m_Groups = new List<IObject>();
                using (IEnumerator<ITypicalSystemComponentLink> iLink = GetEnumerator())
                {
                    while (iLink.MoveNext())
                    {
                        RTypicalSystemComponentLink link = (RTypicalSystemComponentLink)iLink.Current;
                        if (link.LinkedComponent != null)
                            groups.Add(link.LinkedComponent.MetadataObject as IType);
                    }
                }

                foreach (IType group in groups)
                    m_Groups.Add(new RTypicalSystemComponentLinkGroup(group));

            }
        }

        private int? m_LinkedCount;
        private void EnsureLinkedCount()
        {
            if (!m_LinkedCount.HasValue)
            {
                // Links marked deleted stay in the collection but are not counted; the result is
                // cached until a link's Deleted flag or the collection changes.
                m_LinkedCount = 0;
                using (IEnumerator<ITypicalSystemComponentLink> iLink = GetEnumerator())
                {
                    while (iLink.MoveNext())
                    {
                        RTypicalSystemComponentLink link = (RTypicalSystemComponentLink)iLink.Current;

                        if (((RBaseObject)link).Deleted == false)
                            m_LinkedCount++;
                    }
                }
            }
        }

        /// <summary>
        /// Reading the count triggers a recount whenever the cache is empty.
        /// </summary>
        public int LinkedCount
        {
            get
            {
                EnsureLinkedCount();
                return (int)m_LinkedCount;
            }
        }

        #region ITreeModel

        IEnumerable ITreeModel.GetChildren(object parent)
        {
            IEnumerable children = null;

            ListCollectionView firstChildren = null;

            // A null parent means the tree root, whose children are the cached groups sorted by
            // Name.
            if (parent == null)
            {
                EnsureGroups();
                firstChildren = new ListCollectionView(m_Groups);
                firstChildren.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                children = firstChildren;
            }
            else
            {
                // Any non-null parent is expected to be a group; any other object makes this cast
                // throw.
                RTypicalSystemComponentLinkGroup Group = (RTypicalSystemComponentLinkGroup)parent;
                IType type = Group.TypeDeclaration;
                // The cap of 500 affects only the initial allocation; the list still grows to hold
                // every match.
                List<IObject> list = new List<IObject>(Math.Min(500, this.Count));
                using (
                    IEnumerator<ITypicalSystemComponentLink> iChildren =
                        GetEnumerator())
                {
                    while (iChildren.MoveNext())
                    {
                        RTypicalSystemComponentLink child = (RTypicalSystemComponentLink)iChildren.Current;
                        // Links are matched to the group by reference equality of the type object,
                        // and each call builds a new filtered list.
                        if (child.LinkedComponent != null && child.LinkedComponent.MetadataObject == type)
                            list.Add(child);
                    }
                }
                firstChildren = new ListCollectionView(list);
                firstChildren.SortDescriptions.Add(new SortDescription("LinkedComponent.Name", ListSortDirection.Ascending));
                children = firstChildren;

            }
            return children;
        }

        /// <summary>
        /// Only groups report children; links are leaves, and a null root returns false.
        /// </summary>
        bool ITreeModel.HasChildren(object parent)
        {
            bool hasChildren = false;
            RTypicalSystemComponentLinkGroup group = parent as RTypicalSystemComponentLinkGroup;
            if (group != null)
                hasChildren = true;
            return hasChildren;
        }

        #endregion
    }
}
