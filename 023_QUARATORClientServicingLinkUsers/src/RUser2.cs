#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Common;

#endregion

namespace QUARATOR.ClientServicing.LinkUsersOfAccounts {
    /// <summary>
    /// An employee as the account distribution screen shows them: the user, the accounts linked
    /// to them (links of type 182), the accounts assigned in this session and the acts of
    /// assignment still to print.
    /// </summary>
    public class RUser2 : INotifyPropertyChanged {
        /// <summary>
        /// Typical link "employee serving the account".
        /// </summary>
        public const decimal ServingLinkTypeID = 182;

        private RUser _User;
        private List<decimal> _AccountIDCollectionOld;
        private readonly ObservableCollection<decimal> _AccountIDCollectionNew = new ObservableCollection<decimal>();
        private readonly List<IDAccountPrint> _AccountIDCollectionPrint = new List<IDAccountPrint>();
        private int? _Count;
        private DateTime? _ExpirationDate;
        private DateTime? _ExpirationDate2;

        public RUser2() {
            // An account assigned in this session gets an act to print; taking the assignment
            // back drops its act.
            _AccountIDCollectionNew.CollectionChanged += AccountIDCollectionNew_CollectionChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public RUser User {
            get { return _User; }
            set {
                _User = value;
                OnPropertyChanged("User");
            }
        }

        /// <summary>
        /// Accounts that were linked to the user before the screen opened.
        /// </summary>
        public List<decimal> AccountIDCollectionOld {
            get {
                if (_AccountIDCollectionOld == null) {
                    _AccountIDCollectionOld = ServingLinks().Select(o => o.Member.ID).ToList();
                }
                return _AccountIDCollectionOld;
            }
            set {
                _AccountIDCollectionOld = value;
                OnPropertyChanged("AccountIDCollectionOld");
            }
        }

        /// <summary>
        /// Accounts assigned to the user on this screen.
        /// </summary>
        public ObservableCollection<decimal> AccountIDCollectionNew {
            get { return _AccountIDCollectionNew; }
        }

        /// <summary>
        /// Acts of assignment of the accounts assigned on this screen, and whether each is printed.
        /// </summary>
        public List<IDAccountPrint> AccountIDCollectionPrint {
            get { return _AccountIDCollectionPrint; }
        }

        /// <summary>
        /// Number of acts not printed yet.
        /// </summary>
        public int IsExistsNewAccount {
            get { return _AccountIDCollectionPrint.Count(o => !o.IsPrint); }
        }

        /// <summary>
        /// Number of accounts linked to the user; null makes the next read count them again.
        /// </summary>
        public int? Count {
            get {
                if (_Count == null) {
                    _Count = ServingLinks().Count();
                }
                return _Count;
            }
            set {
                _Count = value;
                OnPropertyChanged("Count");
            }
        }

        /// <summary>
        /// End date of the links that the next assignment creates.
        /// </summary>
        public DateTime? ExpirationDate {
            get { return _ExpirationDate; }
            set {
                _ExpirationDate = value;
                OnPropertyChanged("ExpirationDate");
            }
        }

        /// <summary>
        /// End date of the user's link to the account looked at.
        /// </summary>
        public DateTime? ExpirationDate2 {
            get { return _ExpirationDate2; }
            set {
                _ExpirationDate2 = value;
                OnPropertyChanged("ExpirationDate2");
            }
        }

        /// <summary>
        /// Tells the view that every property may have changed.
        /// </summary>
        public void RaisePropertyChangeThisClass() {
            OnPropertyChanged(string.Empty);
        }

        private IEnumerable<IObjectLink> ServingLinks() {
            if (_User == null || _User.ID <= 0 || _User.ObjectLinkCollection == null) {
                return Enumerable.Empty<IObjectLink>();
            }
            return _User.ObjectLinkCollection.Where(o => o.TypicalLink != null && o.TypicalLink.ID == ServingLinkTypeID);
        }

        private void AccountIDCollectionNew_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.NewItems != null) {
                foreach (decimal id in e.NewItems) {
                    if (!_AccountIDCollectionPrint.Exists(o => o.ID == id)) {
                        _AccountIDCollectionPrint.Add(new IDAccountPrint(id));
                    }
                }
            }
            if (e.OldItems != null) {
                foreach (decimal id in e.OldItems) {
                    _AccountIDCollectionPrint.RemoveAll(o => o.ID == id);
                }
            }
        }

        private void OnPropertyChanged(string name) {
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>
    /// Act of assignment of one account, and whether it is printed.
    /// </summary>
    public class IDAccountPrint {
        public IDAccountPrint(decimal id) {
            ID = id;
        }

        public decimal ID { get; private set; }

        public bool IsPrint { get; set; }
    }

    /// <summary>
    /// Employees listed on the account distribution screen.
    /// </summary>
    public class RUsers2 : ObservableCollection<RUser2> {
        public RUsers2() {
        }

        public RUsers2(IEnumerable<RUser2> users)
            : base(users) {
        }

        public void Sort(Comparison<RUser2> comparison) {
            List<RUser2> sorted = this.ToList();
            sorted.Sort(comparison);
            for (int i = 0; i < sorted.Count; i++) {
                int old = IndexOf(sorted[i]);
                if (old != i) {
                    Move(old, i);
                }
            }
        }
    }

    /// <summary>
    /// The bank's active employees, read once and shared by the screens.
    /// </summary>
    public static class UsersStaticCollection {
        private static RUsers2 _All;

        public static RUsers2 All {
            get {
                if (_All == null) {
                    var users = new RUsers();
                    users.Department = REnvironment.Current.User.RegistrationDepartment;
                    users.HierarchyDirection = DepartmentHierarchyDirection.EntireList;
                    users.UserState = UserState.Active;
                    users.Load();
                    _All = new RUsers2(users.OfType<RUser>().Select(u => new RUser2 { User = u }));
                }
                return _All;
            }
        }
    }
}
