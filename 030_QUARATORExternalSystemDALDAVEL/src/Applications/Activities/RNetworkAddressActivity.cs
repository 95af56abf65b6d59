/*
 * Opens the network address view for a script step in a work mode taken from РежимРаботы.
 * OnStarting validates the inputs for that mode: New needs ТипСоздаваемогоОбъекта, and every other
 * mode needs exactly one operation document. NetworkAddressTypeID and NetworkAddressID then take
 * their values from the parameter or from that document, so they rely on those checks having
 * passed.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Business.BankOperation;

    using QUARATOR.ExternalSystem.DALDAVEL.Presentation;
    using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;
    using QUARATOR.ExternalSystem.DataAccess;

    /// <summary>
    /// Библиотека для работы с сетевыми адресами внешней системы
    /// </summary> 
    internal class RNetworkAddressActivity : RBasePhaseActivity
    {
        #region Attributes

        /// <summary>
        /// Backing field for WorkModeID. A missing wrapper is replaced by one holding 0.
        /// </summary>
        private NumberWrapper objWorkMode;
        /// <summary>
        /// Stays null unless the script passes ТипСоздаваемогоОбъекта.
        /// </summary>
        private NumberWrapper objNewNetworkAddressTypeID = null;

        #endregion Attributes

        #region Constructors

        public RNetworkAddressActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #endregion Constructors

        #region Activity parameters

        [ActivityParameter(AlternativeName = "РежимРаботы")]
        private NumberWrapper WorkModeID
        {
            get
            {
                if (this.objWorkMode == null)
                {
                    // Without РежимРаботы, the mode is whichever WorkModeType member has the value
                    // 0.
                    this.objWorkMode = new NumberWrapper(0);
                }
                return this.objWorkMode;
            }
            set
            {
                this.objWorkMode = value;
            }
        }

        [ActivityParameter(AlternativeName = "ТипСоздаваемогоОбъекта")]
        private NumberWrapper NewNetworkAddressTypeID
        {
            get
            {
                return this.objNewNetworkAddressTypeID;
            }
            set
            {
                this.objNewNetworkAddressTypeID = value;
            }
        }

        #endregion Activity parameters

        #region Protected internal methods

        protected override IView OnGetView()
        {
            return new RNetworkAddressView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RNetworkAddressViewModel(this); 
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Every mode other than New needs exactly one document. None gives VBS04 and several
            // give OPERDOC004, both with the operation id.
            if (this.WorkMode != WorkModeType.New)
            {
                if (this.ScriptState.OperationDocuments.Count == 0)
                {
                    this.ScriptState.AddError("VBS04", this.ScriptState.OPID.ToString());
                    this.Terminate();
                }
                else if (this.ScriptState.OperationDocuments.Count > 1)
                {
                    this.ScriptState.AddError("OPERDOC004", this.ScriptState.OPID.ToString());
                    this.Terminate();
                }
            }
            else 
            {
                // New mode instead needs the type parameter. A missing wrapper and an empty value
                // both count as unset.
                if (this.NewNetworkAddressTypeID == null
                    || this.NewNetworkAddressTypeID.Value == null)
                {
                    this.ScriptState.AddError("ERROR_PARAMS", "Не задан параметр 'ТипСоздаваемогоОбъекта'");
                    this.Terminate();
                }
            }

            // Reached even after Terminate, since no branch returns.
            base.OnStarting(activityParameters);
        }

        #endregion Protected internal methods

        #region Public properties

        public WorkModeType WorkMode
        {
            // The number is cast straight to WorkModeType, so РежимРаботы = 2 yields the member
            // whose value is 2.
            get { return (WorkModeType)(int)this.WorkModeID.Value; }
        }

        public long NetworkAddressTypeID
        {
            get
            {
                if (this.WorkMode == WorkModeType.New)
                {
                    // New mode has no document yet, so the type comes from the parameter; for
                    // example, 40 gives 40.
                    return (long)this.NewNetworkAddressTypeID.Value.Value;
                }
                return (long)this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
            }
        }
        
        public decimal? NetworkAddressID
        {
            get
            {
                // No object exists before creation, so the ID is null in New mode. Otherwise it is
                // the primary object ID of the only document, which must implement
                // IDraftOperationDocument.
                if (this.WorkMode == WorkModeType.New)
                {
                    return null;
                }
                return ((IDraftOperationDocument)this.ScriptState.OperationDocuments[0]).PrimaryObjectID;
            }
        }

        #endregion Public properties

        #region Private methods
        
        #endregion Private methods
    }
}
