/*
 * Represents one account as a node in a tree-shaped account plan, for binding in a WPF view. An
 * instance is filled either from explicit values or from one data-reader row, where text codes are
 * turned into enums and flags. Setters raise PropertyChanged, and some also raise the names of
 * read-only properties that are computed from them. Child accounts are not stored on the node.
 * AccCollection builds a filtered, sorted view over the shared account collection, holding only
 * the accounts whose IdParent equals this ID. Filter and NotifyAccPlanCollection walk those views
 * recursively, so a change applies to the whole subtree below the account.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using QUARATOR.Collection;
using QUARATOR.AccountPlan.Models;
using QUARATOR.AccountPlan.Interface;
using QUARATOR.Common;

namespace QUARATOR.AccountPlan.Applications.ViewModels
{
    public class RSimpleAccPlanAccount : INotifyPropertyChanged
    {

        #region PrivateMember

        private decimal _id;
        /// <summary>
        /// The parent id defaults to -1. CustomFilter matches children by IdParent == ID, so an
        /// account made with the parameterless constructor is listed only under an account whose ID
        /// is -1.
        /// </summary>
        private decimal _idParent = -1;
        private string _name;
        private string _description;
        private decimal _intAccountStatus;
        private QUARATOR.AccountPlan.Models.ActivePassiveStates _activePassiveState;
        private DateTime? _accountNodeBeginDate;
        private DateTime? _accountNodeEndDate;
        private bool _isPhisical;
        private bool _isJuridical;
        private bool _isOnlyRub;
        private RRezidentStatusCoaAccount _rezidentStatus;
        private int _intElementLevel;

        /// <summary>
        /// Set from outside through ParentAccount. Nothing in this class reads it to build the
        /// tree, which is done by id matching in CustomFilter.
        /// </summary>
        private RSimpleAccPlanAccount _parentAccount;

        /// <summary>
        /// These three fields are read by CustomFilter each time a view built by AccCollection
        /// evaluates an item. _isFiltered and _filter decide whether the extra predicate runs.
        /// </summary>
        private bool _isFiltered;
        private ICollectionView _view;
        /// <summary>
        /// Holds the filter the new view had before CustomFilter replaced it, captured each time
        /// AccCollection is read.
        /// </summary>
        private Predicate<object> _oldFilter;
        private Predicate<object> _filter;
        
        #endregion

        #region Constructors

        public RSimpleAccPlanAccount()
        {

        }

        /// <summary>
        /// Values go through the property setters, so each one raises PropertyChanged. No handler
        /// can be attached yet during construction, so those calls do nothing.
        /// </summary>
        public RSimpleAccPlanAccount(
            decimal ID,
            decimal IdParent,
            string Name,
            string Description,
            decimal IntAccountStatus,
            ActivePassiveStates ActivePassiveState,
            DateTime? AccountNodeBeginDate,
            DateTime? AccountNodeEndDate,
            bool IsPhisical,
            bool IsJuridical,
            bool IsOnlyRub,
            RRezidentStatusCoaAccount RezidentStatus,
            int intElementLevel)
        {

            this.ID = ID;
            this.IdParent = IdParent;
            this.Name = Name;
            this.Description = Description;
            
            
            this.IntAccountStatus = IntAccountStatus;
            this.ActivePassiveState = ActivePassiveState;

            // The AccountNodeBeginDate and AccountNodeEndDate parameters are stored as BeginDate
            // and EndDate.
            this.BeginDate = AccountNodeBeginDate;
            this.EndDate = AccountNodeEndDate;

            this.IsPhisical = IsPhisical;
            this.IsJuridical = IsJuridical;
            this.IsOnlyRub = IsOnlyRub;

            this.RezidentStatus = RezidentStatus;

            this.IntElementLevel = intElementLevel;
        }

        /// <summary>
        /// Reads the columns ID, ParentId, Name, Descrip, Status, ActPas, BeginDate, EndDate,
        /// Phisical, Juridical, Rezident and ElementLevel. Convert.ToDecimal throws
        /// InvalidCastException when a numeric column holds DBNull, while ToString on DBNull gives
        /// an empty string.
        /// </summary>
        public RSimpleAccPlanAccount(IRDataReader reader)
        {
           
            ID = Convert.ToDecimal(reader["ID"]);
            IdParent = Convert.ToDecimal(reader["ParentId"]);
            Name = reader["Name"].ToString();
            Description = reader["Descrip"].ToString();

            IntAccountStatus = Convert.ToDecimal(reader["Status"]);
            string strActPas = reader["ActPas"].ToString();
            // Any text other than "1" or "2" falls to the shared "0"/default branch. For example,
            // "3" yields ActivePassiveStates.None.
            switch (strActPas)
            {
                case "0":
                default:
                        ActivePassiveState = ActivePassiveStates.None;
                        break;
                    case "1":
                        ActivePassiveState = ActivePassiveStates.Active;
                        break;
                    case "2":
                        ActivePassiveState = ActivePassiveStates.Passive;
                        break;
                    };

            // The as-cast yields null for DBNull or for any value that is not a DateTime, so these
            // two columns never throw.
            BeginDate = reader["BeginDate"] as DateTime?;
            EndDate = reader["EndDate"] as DateTime?;

            string strPhisical = reader["Phisical"].ToString();
            // Only the exact text "1" gives true. Values such as "True" or " 1" give false.
            IsPhisical = strPhisical == "1";

            string strJuridical = reader["Juridical"].ToString();
            IsJuridical = (strJuridical == "1");

            string strOnlyRub = reader["Juridical"].ToString();
            IsOnlyRub = (strOnlyRub == "1");

            string strRezident = reader["Rezident"].ToString();
            // Mapped the same way as ActPas: "1" gives RezidentOnly, "2" gives NotRezidentOnly,
            // and anything else gives None.
            switch (strRezident)
            {
                case "0":
                default:
                    RezidentStatus = RRezidentStatusCoaAccount.None;
                    break;
                case "1":
                    RezidentStatus = RRezidentStatusCoaAccount.RezidentOnly;
                    break;
                case "2":
                    RezidentStatus = RRezidentStatusCoaAccount.NotRezidentOnly;
                    break;
            }
            
            string strElementLevel = reader["ElementLevel"].ToString();
            // Convert.ToInt32 on a string throws FormatException when the text is not an integer.
            IntElementLevel = Convert.ToInt32(strElementLevel); 
        }

        #endregion

        #region Properties

        public decimal ID
        {
            get { return _id; }
            set 
            { 
                _id = value;
                NotifyPropertyChanged("ID");
            }
        }

        public decimal IdParent
        {
            get { return _idParent; }
            set 
            { 
                _idParent = value;
                NotifyPropertyChanged("IdParent");
            }
        }

        public string Name
        {
            get { return _name; }
            set 
            { 
                _name = value;
                NotifyPropertyChanged("Name");
                // FullName is derived from Name, so bound views of FullName are told to re-read it
                // as well.
                NotifyPropertyChanged("FullName");
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                NotifyPropertyChanged("Description");
            }
        }



        public decimal IntAccountStatus
        {
            get { return _intAccountStatus; }
            set 
            { 
                _intAccountStatus = value;
                NotifyPropertyChanged("IntAccountStatus");
            }
        }

        public ActivePassiveStates ActivePassiveState
        {
            get { return _activePassiveState; }
            set
            {
                // Unlike the other setters, this one raises the event only when the value actually
                // changes.
                if (_activePassiveState != value)
                {
                    _activePassiveState = value;
                    NotifyPropertyChanged("ActivePassiveState");
                }
            }
        }

        public DateTime? BeginDate
        {
            get { return _accountNodeBeginDate; }
            set
            {
                _accountNodeBeginDate = value;
                NotifyPropertyChanged("BeginDate");
            }
        }

        public DateTime? EndDate
        {
            get { return _accountNodeEndDate; }
            set
            {
                _accountNodeEndDate = value;
                NotifyPropertyChanged("EndDate");
            }
        }

        public bool IsPhisical
        {
            get { return _isPhisical; }
            set 
            { 
                _isPhisical = value;
                NotifyPropertyChanged("IsPhisical");
            }
        }

        public bool IsJuridical
        {
            get { return _isJuridical; }
            set 
            { 
                _isJuridical = value;
                NotifyPropertyChanged("IsJuridical");
            }
        }

        public bool IsOnlyRub
        {
            get { return _isOnlyRub; }
            set 
            { 
                _isOnlyRub = value;
                NotifyPropertyChanged("IsOnlyRub");
            }
        }

        public RRezidentStatusCoaAccount RezidentStatus
        {
            get { return _rezidentStatus; }
            set 
            { 
                _rezidentStatus = value;
                NotifyPropertyChanged("RezidentStatus");
            }
        }

        public int IntElementLevel
        {
            get { return _intElementLevel; }
            set 
            { 
                _intElementLevel = value;
                NotifyPropertyChanged("IntElementLevel");
                // ElementLevel and StrElementLevel are both computed from this value, so their
                // change is announced here.
                NotifyPropertyChanged("ElementLevel");
                NotifyPropertyChanged("StrElementLevel");
            }
        }

        public RStandardCollectionItem ElementLevel
        {
            get
            {
                // Looks up the level by IntElementLevel in the shared
                // RAccountingPlanAccount.ElementLevels list. If that id is not found, it falls
                // back to the entry with ID 0.
                return RAccountingPlanAccount.ElementLevels.FindByID(IntElementLevel) ?? RAccountingPlanAccount.ElementLevels.FindByID(0);
            }
        }

        public string StrElementLevel
        {
            get
            {
                return ElementLevel.Name;
            }
        }



        

        public string AccountNumberAndName
        {
            // String.Format prints null as an empty string. For example, Name "01" with a null
            // Description gives "01 " with a trailing space.
            get { return String.Format("{0} {1}", Name, Description); }
        }

        public string FullName
        {
            get
            {
                string strRes = String.Empty;

                // Empty and null are treated alike. Name "01" and Description "Cash" give "01 -
                // Cash", Name "01" alone gives "01", and both empty give String.Empty.
                if (!String.IsNullOrEmpty(Name) || !String.IsNullOrEmpty(Description))
                {
                    if (String.IsNullOrEmpty(Description))
                    {
                        strRes = Name;
                    }
                    else
                        if (String.IsNullOrEmpty(Name))
                    {
                        strRes = Description;
                    }
                    else
                    {
                        strRes = String.Format("{0} - {1}", Name, Description);
                    }
                }

                return strRes;
            }
        }

        public RSimpleAccPlanAccount ParentAccount
        {
            get { return _parentAccount; }
            set 
            { 
                _parentAccount = value;
                NotifyPropertyChanged("ParentAccount");
            }
        }

      

        public ICollectionView AccCollection
        {
            get
            {
                // Every read creates a new view over the collection returned by
                // GetSimpleAccPlanCollection(false). It installs CustomFilter and sorts by Name
                // ascending. Raising "AccCollection" therefore makes a binding fetch a fresh view,
                // which picks up the current filter state.
                ICollectionView view = RSimpleAccPlanAccountCollection.GetSimpleAccPlanCollection(false).CreateView();
                _oldFilter = view.Filter;
                view.Filter = new Predicate<object>(this.CustomFilter);
                view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                return view;
            }
        }

        /// <summary>
        /// Raises AccCollection for this node. Then, by default, it recurses into each child
        /// visible through a new view, so the whole subtree rebuilds its views. Passing false
        /// refreshes only this node. The recursion stops at accounts that have no visible children.
        /// </summary>
        public void NotifyAccPlanCollection(bool IsRefreshChild = true)
        {
            NotifyPropertyChanged("AccCollection");

            //чтобы перестроить вложенные представления
            if (IsRefreshChild)
            {
                foreach (RSimpleAccPlanAccount item in AccCollection)
                {
                   
                     item.NotifyAccPlanCollection(true);
                   
                }
            }
        }

        /// <summary>
        /// An item passes only if it is an RSimpleAccPlanAccount whose IdParent equals this ID.
        /// When IsFiltered is true and a Filter is set, that item must also satisfy _filter. For
        /// example, on an account with ID 5, an item with IdParent 5 passes and is then tested by
        /// _filter.
        /// </summary>
        private bool CustomFilter(Object o)
        {
            bool result = true;
            if (_oldFilter != null)
            {
                result = _oldFilter(o);
            }

            RSimpleAccPlanAccount op = o as RSimpleAccPlanAccount;

            result = op != null && op.IdParent == this.ID;

            bool isOkToFilter = _isFiltered && _filter != null;

            if (result)
            {
                if (isOkToFilter)
                {
                    result = this._filter(o);
                }
            }
            return result;
        }

        public bool IsFiltered
        {
            get { return _isFiltered; }

            set 
            {
                // Raises AccCollection rather than IsFiltered, so bound child lists are rebuilt
                // with the predicate switched on or off.
                _isFiltered = value;
                NotifyPropertyChanged("AccCollection");
            }
        }

        public Predicate<Object> Filter
        {
            get
            { return _filter; }
            set
            {
                // Runs only when a different delegate is assigned. _filter is stored first and
                // then passed to each child in a new view. Each child's setter passes it on to its
                // own children. The children are enumerated through CustomFilter with the new
                // _filter in place, so with IsFiltered on, only the children it accepts receive
                // the predicate.
                if (_filter != value)
                {
                    _filter = value;
                    foreach (RSimpleAccPlanAccount item in AccCollection)
                    {
                       
                            item.Filter = _filter;
                        
                    }
                     NotifyPropertyChanged("AccCollection");
                }
            }
        }


        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no handler is attached. Callers pass the names of both stored and
        /// derived properties.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName = "")
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion



    }
}
