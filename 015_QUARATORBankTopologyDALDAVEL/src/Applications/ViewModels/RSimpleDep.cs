/*
 * A light department record used to build a department tree. Its data comes from a database row
 * through VirtLoad, from a full RDepartment, or from constructor arguments. Status is kept in the
 * base TypeID and State in its own field, and each is exposed both as a number and as an enum. The
 * object holds no tree links: parent and children are looked up by ID in the static
 * RSimpleDepCollection caches, so they reflect what AllDepartments last loaded. Accounts load
 * lazily and are replaced as a whole by RefreshAccounts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Business.BankTopology;
using QUARATOR.BankTopology.DALDAVEL.Presentation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.Legal;
using QUARATOR.Collection;
using QUARATOR.Common;


namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public class RSimpleDep : RObject
    {
        decimal _intDepartmentState = 0;
        decimal _parentId = 0;
        List<RSimpleDep> _departments = null;
        RSimpleAccCollection _simpleAccounts = null;

        public RSimpleDep()
            : base()
        {
            _bankCode = string.Empty;
            this.New = true;
        }

        public RSimpleDep(decimal id, string name, decimal status, decimal state, decimal parentId)
            : base()
        {
            _bankCode = string.Empty;
            this.New = true;
            this.SetID(id);
            this.Name = name;
            this.IntDepartmentStatus = status;
            this.IntDepartmentState = state;
            this.ParentId = parentId;
        }

        string _bankCode = string.Empty;
        
        /// <summary>
        /// A null argument, or one that is not an RDepartment, leaves default values, because the
        /// cast yields null and LoadFromRDepartment returns at once.
        /// </summary>
        public RSimpleDep(IDepartment dep)
        {
            LoadFromRDepartment(dep as RDepartment);
        }

        /// <summary>
        /// The status is stored as the base TypeID. Convert.ToInt64 rounds a fractional decimal to
        /// the nearest even integer, so 2.5 becomes 2.
        /// </summary>
        public decimal IntDepartmentStatus
        {
            get { return TypeID; }
            set
            {
                if (TypeID != value)
                {
                    this.SetTypeID(Convert.ToInt64(value));
                }
            }
        }

        public RDepartmentStatus Status
        {
            get
            {
                // Unlike State, the status getter calls CheckLoad before casting.
                CheckLoad();
                return (RDepartmentStatus)IntDepartmentStatus;
            }
            set
            {
                IntDepartmentStatus = (decimal)value;
            }
        }

        public decimal IntDepartmentState
        {
            get
            {
                return _intDepartmentState;
            }
            set
            {
                // Both the numeric and the enum notifications are raised on every assignment, even
                // when the value is unchanged.
                _intDepartmentState = value;
                RaisePropertyChanged(() => this.IntDepartmentState);
                RaisePropertyChanged(() => this.State);
            }
        }

        public RDepartmentState State
        {
            get
            {
                return (RDepartmentState)IntDepartmentState;
            }
            set
            {
                IntDepartmentState = (decimal)value;
                RaisePropertyChanged(() => this.State);
            }
        }

        /// <summary>
        /// The save attribute maps this property to column T28OWCD and parameter p_nOWCD.
        /// </summary>
        [RSavedProperty("T28OWCD", "p_nOWCD")]
        public string BankCode
        {
            get { return _bankCode; }
            set
            {
                if (_bankCode != value)
                {
                    _bankCode = value;
                    RaisePropertyChanged(() => this.BankCode);
                }
            }
        }

        public decimal ParentId
        {
            get
            {
                return _parentId;
            }
            set
            {
                _parentId = value;
                this.NotifyPropertyChanged(() => this.ParentId);
            }
        }

        /// <summary>
        /// Looks the parent up in the shared AllDepartments cache. A ParentId of 0 or below,
        /// including the -1 given to roots, returns null without a lookup.
        /// </summary>
        public RSimpleDep GetParent()
        {
            RSimpleDep parent = null;
            if (this.ParentId > 0)
            {
                parent = RSimpleDepCollection.AllDepartments.FirstOrDefault(dep => dep.ID == this.ParentId);
            }
            return parent;
        }

        public RSimpleDepCollection Departments
        {
            get
            {
                // Goes through the per-parent cache, so repeated reads return the same collection
                // until RefreshChilds or RefreshAllDepartments.
                return RSimpleDepCollection.GetChilds(this.ID);
            }

        }

        /// <summary>
        /// Rebuilds this department's cached children from the in-memory AllDepartments, not from
        /// the database, then tells bindings to re-read Departments.
        /// </summary>
        public void RefreshChilds()
        {
            RSimpleDepCollection.GetChilds(this.ID, true);
            this.NotifyPropertyChanged(() => this.Departments);
        }

        public RSimpleAccCollection SimpleAccounts
        {
            get
            {
                if (_simpleAccounts == null)
                {
                    // Accounts are selected by both the department ID and its status (TypeID).
                    _simpleAccounts = new RSimpleAccCollection(this.ID, this.TypeID);
                    _simpleAccounts.Load();
                }
                return _simpleAccounts;
            }
            set
            {
                _simpleAccounts = value;
                NotifyPropertyChanged(() => SimpleAccounts);
            }
        }

        public void RefreshAccounts()
        {
            // A fresh collection is loaded and then assigned, so bindings swap the whole list
            // through the SimpleAccounts setter notification.
            RSimpleAccCollection accColl = new RSimpleAccCollection(this.ID, this.TypeID);
            accColl.Load();
            this.SimpleAccounts = accColl;

        }

        public void LoadFromRDepartment(QUARATOR.Business.BankTopology.RDepartment dep)
        {
            if (dep == null)
            {
                return;
            }
            this.New = true;
            this.SetID(dep.ID);
            this.Name = dep.Name;
            this.IntDepartmentStatus = (decimal)dep.Status;
            this.IntDepartmentState = (decimal)dep.State;
            if (dep.Parent != null)
            {
                this.ParentId = dep.Parent.ID;
            }
            else
            {
                // A department with no parent gets -1, which GetParent treats as no parent and
                // GetChilds(-1) uses to find roots.
                this.ParentId = -1;
            }
        }

        /// <summary>
        /// Maps the columns of one department-structure row. BankCode is read only here, not in
        /// LoadFromRDepartment.
        /// </summary>
        protected override void VirtLoad(IDataRecord reader)
        {
            this.SetID(Convert.ToDecimal(reader["t28owid"]));
            this.Name = reader["T28OWNM"].ToString();
            this.BankCode = reader["T28OWCD"].ToString();
            this.IntDepartmentStatus = Convert.ToDecimal(reader["T28OWST"]);
            this.IntDepartmentState = Convert.ToDecimal(reader["T28SCDE"]);
            this.ParentId = Convert.ToDecimal(reader["t28part"]);
        }
    }
}
