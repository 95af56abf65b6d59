using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using QUARATOR.Collection;

namespace QUARATOR.AccountPlan.Applications.ViewModels
{
    /// <summary>
    /// A kind of accounting object that has accounts (standard collection
    /// StandardObjectTypesHaveAccount): a root of the group name tree. AcgnCollection shows the
    /// group names of this kind, sorted by Name, filtered by the owner collection's Filter while
    /// it IsFiltered.
    /// </summary>
    public class StdObjectWithAccount : INotifyPropertyChanged
    {
        private readonly int _id;
        private readonly string _name;

        public StdObjectWithAccount(int id)
        {
            _id = id;
            RStandardCollectionItem item = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.StandardObjectTypesHaveAccount).FindByID(id);
            _name = item != null ? item.Name : string.Empty;
        }

        internal StdObjectWithAccount(IStandardCollectionItem item, StdObjectWithAccountCollection owner)
        {
            _id = item.ID;
            _name = item.Name;
            Owner = owner;
        }

        internal StdObjectWithAccountCollection Owner { get; private set; }

        public int ID
        {
            get { return _id; }
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// A fresh view on every read, so PropertyChanged("AcgnCollection") rebuilds a bound tree.
        /// </summary>
        public ICollectionView AcgnCollection
        {
            get
            {
                ICollectionView view = new ListCollectionView(SimpleAcgnCollection.GetSimpleAcgnCollection(false));
                view.Filter = new Predicate<object>(AcgnFilter);
                view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                return view;
            }
        }

        private bool AcgnFilter(object o)
        {
            RSimpleAcgn acgn = o as RSimpleAcgn;
            if (acgn == null || acgn.MemberType != _id)
            {
                return false;
            }
            if (Owner != null && Owner.IsFiltered && Owner.Filter != null)
            {
                return Owner.Filter(o);
            }
            return true;
        }

        public void NotifyAcgnCollection()
        {
            NotifyPropertyChanged("AcgnCollection");
        }

        public override string ToString()
        {
            return _name;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName = "")
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }

    /// <summary>
    /// The kinds of accounting objects that have accounts, one root each in the group name tree.
    /// </summary>
    public class StdObjectWithAccountCollection : List<StdObjectWithAccount>
    {
        private bool _isFiltered;

        public StdObjectWithAccountCollection()
        {
            foreach (IStandardCollectionItem item in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.StandardObjectTypesHaveAccount))
            {
                Add(new StdObjectWithAccount(item, this));
            }
        }

        /// <summary>
        /// Applied to the group names of every kind while IsFiltered is set.
        /// </summary>
        public Predicate<object> Filter { get; set; }

        /// <summary>
        /// Switching it rebuilds the group name lists of every kind.
        /// </summary>
        public bool IsFiltered
        {
            get { return _isFiltered; }
            set
            {
                if (_isFiltered != value)
                {
                    _isFiltered = value;
                    ForEach(itm => itm.NotifyAcgnCollection());
                }
            }
        }
    }
}
