/*
 * Models a group of report forms linked to a department and an accounting plan, with its own state
 * and comment. The form list is loaded lazily into a collection that this group watches: adding or
 * removing forms, or changing a form's State, sets a need-to-save flag that NeedToSave combines
 * with the base check. Saving writes the form list before the group itself, and the flag is
 * cleared only on commit.
 */
namespace QUARATOR.AnalyticalSign.Models {
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Core;
    using QUARATOR.Common;
    using QUARATOR.ABS.Interfaces;
    using System.Collections.Specialized;
    using System.Linq.Expressions;

    [RSavedClassProperty("p_nRGID", "p_nRGID", "ID", LoadOraType = DbParameterType.OracleNumber, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.OracleNumber, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "p_New", "New", SavedOraType = DbParameterType.OracleNumber, SavedDirection = ParameterDirection.Input)]
    [RDeleteProcedure("ANALYTICAL_SIGN.DeleteReportFormGroup")]
    [RSavedClassProperty("F02RGNM", "p_sRGNM", "Name")]
    [RLoadProcedure("ANALYTICAL_SIGN.GetReportFormGroup")]
    [RSavedProcedure("ANALYTICAL_SIGN.SaveReportFormGroup")]
    public class RReportDescriptionGroup : RObject {
        #region Private Members

        private int m_nState;
        private string m_sComment;
        private IDepartment objDepartment;
        private IAccountingPlan objAccountPlan;

        private RReportDescriptionCollection objDescriptionCollection;

        #endregion Private Members

        #region Constructors

        public RReportDescriptionGroup() {
            this._needToSaveReportDescriptionList = false;
            Initialize();
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Loaded once through StdGet and cached; saved through the plan's ID.
        /// </summary>
        [RSavedProperty("F02APID", "p_nAPID", "ID")]
        public IAccountingPlan AccountPlan {
            get {
                CheckLoad();
                if (objAccountPlan == null) {
                    objAccountPlan = (IAccountingPlan)StdGet(objAccountPlan, "AccountPlan");
                }
                return objAccountPlan;
            }
            set {
                objAccountPlan = value;
                NotifyPropertyChanged("AccountPlan");
            }
        }      

        /// <summary>
        /// Unlike the other setters here, neither IntState nor State raises a change notification.
        /// </summary>
        [RSavedProperty("F02STAT", "p_nSTAT")]
        protected int IntState {
            get {
                CheckLoad();
                return m_nState;
            }
            set {
                m_nState = value;
            }
        }

        /// <summary>
        /// A null comment is turned into an empty string on read and stored that way.
        /// </summary>
        [RSavedProperty("F02COMM", "p_sCOMM")]
        public string Comment {
            get {
                CheckLoad();
                if (m_sComment == null)
                    m_sComment = string.Empty;
                return m_sComment;
            }
            set {
                m_sComment = value;
                NotifyPropertyChanged("Comment");
            }
        }

        public RReportDescriptionGroupStatus State {
            get {
                return (RReportDescriptionGroupStatus)IntState;
            }
            set {
                IntState = (int)value;
            }
        }

        /// <summary>
        /// Loaded once through StdGet and cached; saved through the department's ID.
        /// </summary>
        [RSavedProperty("F02OWID", "p_nOWID", "ID")]
        public IDepartment Department {
            get {
                CheckLoad();
                if (objDepartment == null) {
                    objDepartment = (IDepartment)StdGet(objDepartment, "Department");
                }
                return objDepartment;
            }
            set {
                objDepartment = value;
                NotifyPropertyChanged("Department");
            }
        }        

        /// <summary>
        /// On first read the stored forms are fetched and copied into a fresh collection whose
        /// CollectionChanged handler is attached before AddRange, so each loaded form gets a
        /// PropertyChanged subscription. AddRange itself sets the need-to-save flag through that
        /// handler, which is why the flag is reset to false right after.
        /// </summary>
        [RLinkCollectionProperty("GroupID", "ID")]
        public RReportDescriptionCollection ReportDescriptionList {

            get {
                if (this.objDescriptionCollection == null) {
                    CheckLoad();
                    var descriptionCollection = (RReportDescriptionCollection)StdGet(this.objDescriptionCollection, "ReportDescriptionList");
                    this.objDescriptionCollection = new RReportDescriptionCollection();
                    this.objDescriptionCollection.CollectionChanged += DescriptionCollectionOnCollectionChanged;
                    this.objDescriptionCollection.AddRange(descriptionCollection);
                    this.NeedToSaveReportDescriptionList = false;
                }
                return this.objDescriptionCollection;
            }
            // An assigned collection gets no CollectionChanged handler, so later adds, removes or
            // State changes in it do not set the need-to-save flag.
            set {
                this.objDescriptionCollection = value;
                this.NotifyPropertyChanged<RReportDescriptionCollection>(() => this.ReportDescriptionList);
            }
        }

        /// <summary>
        /// Added forms are subscribed to and asked to raise their own need-to-save notice; removed
        /// forms raise it before being unsubscribed. Any collection change, including a reset with
        /// no item lists, marks the list as changed.
        /// </summary>
        private void DescriptionCollectionOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs Args) {
            if (Args.NewItems != null) {
                foreach (var newItem in Args.NewItems) {
                    var setts = (RReportDescription)newItem;
                    setts.PropertyChanged += ReportDescriptionOnPropertyChanged;
                    setts.RaiseNeedToSavePropertyChanged();
                }
            }
            if (Args.OldItems != null) {
                foreach (var newItem in Args.OldItems) {
                    var setts = (RReportDescription)newItem;
                    setts.RaiseNeedToSavePropertyChanged();
                    setts.PropertyChanged -= ReportDescriptionOnPropertyChanged;
                }
            }
            this.NeedToSaveReportDescriptionList = true;
        }

        public override bool NeedToSave {
            get {
                return base.NeedToSave || this.NeedToSaveReportDescriptionList;
            }
        }

        private bool _needToSaveReportDescriptionList;
        /// <summary>
        /// The private setter raises the need-to-save notification only when the value actually
        /// changes, so repeated marks fire once.
        /// </summary>
        public bool NeedToSaveReportDescriptionList {
            get {
                return this._needToSaveReportDescriptionList;
            }
            private set {
                if (this._needToSaveReportDescriptionList != value) {
                    this._needToSaveReportDescriptionList = value;
                    RaiseNeedToSavePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Only a form's State change counts; RReportDescription.State raises IntState and then
        /// State, so one state change marks the list once.
        /// </summary>
        private void ReportDescriptionOnPropertyChanged(object sender, PropertyChangedEventArgs property) {
            if (property.PropertyName == "State") {
                this.NeedToSaveReportDescriptionList = true;
            }
        }

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// Reading ReportDescriptionList here loads it if needed; the forms are saved before the
        /// group's own record.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection) {
            this.ReportDescriptionList.Save(pConnection);
            base.VirtSave(pConnection);
        }

        /// <summary>
        /// The form list counts as saved only once the transaction is committed.
        /// </summary>
        protected override void VirtOnCommit() {
            // The base commit runs first, then the flag is cleared, raising a notification if it
            // was set.
            base.VirtOnCommit();
            this.NeedToSaveReportDescriptionList = false;
        }

        #endregion Protected Methods

    }
}
