/*
 * Starts the gateway view for a script step in one of three modes taken from the Режим parameter.
 * WorkMode turns the raw number into a mode. OnStarting validates the inputs for that mode and
 * sets the view-model flags. The public ID properties then read either the ТипСоздаваемогоОбъекта
 * parameter (create) or the single operation document (view and edit), so they rely on the
 * OnStarting checks having passed.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;
    using QUARATOR.ExternalSystem.DALDAVEL.Applications.Presentation;

    using QUARATOR.Activity.Core;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.Business.External;
    using QUARATOR.Business.BankOperation;

    /// <summary>
    /// Библиотека для работы с Внешней системы ПЭП
    /// </summary> 
    internal class ExternalSystemsGatewaysActivity : RBasePhaseActivity
    {
        #region Nested Types

        /// <summary>
        /// The implicit values Create = 0, View = 1 and Edit = 2 are what the numeric Режим
        /// parameter is cast to.
        /// </summary>
        private enum WorkModes
        {
            Create, View, Edit
        }
        #endregion Nested Types

        #region Attributes
        
        /// <summary>
        /// Backing field for Mode. It is replaced by an empty wrapper on first read if it is still
        /// null.
        /// </summary>
        private NumberWrapper objWorkMode = null;
        /// <summary>
        /// Stays null unless the script supplies ТипСоздаваемогоОбъекта, and CheckType treats that
        /// as missing.
        /// </summary>
        private NumberWrapper objNewExternalSystemGatewayTypeID = null;

        #endregion Attributes

        #region Constructors

        public ExternalSystemsGatewaysActivity(IScriptState p_objScriptState): base(p_objScriptState)
        {
        }

        #endregion Constructors

        #region Activity parameters

        [ActivityParameter(AlternativeName = "Режим")]
        public NumberWrapper Mode
        {
            get
            {
                if (this.objWorkMode == null)
                {
                    this.objWorkMode = new NumberWrapper();
                }
                return this.objWorkMode;
            }
            set
            {
                this.objWorkMode = value;
            }
        }
        [ActivityParameter(AlternativeName = "ТипСоздаваемогоОбъекта")]
        private NumberWrapper NewExternalSystemGatewayTypeID
        {
            get
            {
                return this.objNewExternalSystemGatewayTypeID;
            }
            set
            {
                this.objNewExternalSystemGatewayTypeID = value;
            }
        }

        #endregion Activity parameters

        #region Public methods

		#endregion Public methods

        #region Protected internal methods

        protected override IView OnGetView()
        {
            return new ExternalSystemsGatewaysView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new ExternalSystemsGatewaysViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Create needs the type parameter but no document. Every other mode needs exactly one
            // operation document.
            switch (this.WorkMode)
            {
                case WorkModes.Create: 
                    this.CheckType();
                    break;
                default: 
                    this.CheckSingleOperationDocuments();
                    break;
            }

            ((ExternalSystemsGatewaysViewModel)this.ViewModel).IsEditMode = this.WorkMode != WorkModes.View;
            ((ExternalSystemsGatewaysViewModel)this.ViewModel).IsCreateMode = this.WorkMode == WorkModes.Create;
            
            // By here the flags are set: Edit turns edit on and create off, Create turns both on,
            // and View turns both off. Base start-up runs even after Terminate.
            base.OnStarting(activityParameters);
        }

        #endregion Protected internal methods

        #region Public properties

        public long ExternalSystemGatewayTypeID 
        {
            get
            {
                // In Create mode the type comes from the parameter, so ТипСоздаваемогоОбъекта = 12
                // returns 12. Otherwise it is the primary object type of the only document.
                if (this.WorkMode == WorkModes.Create)
                {
                    return (long)this.NewExternalSystemGatewayTypeID.Value.Value;
                }
                return (long)this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
            }
        }

        public decimal? ExternalSystemGatewayID
        {
            get
            {
                // No object exists yet in Create mode, so no ID is returned.
                if (this.WorkMode == WorkModes.Create)
                {
                    return null;
                }
                // The document must implement IDraftOperationDocument, or the cast throws.
                return ((IDraftOperationDocument)this.ScriptState.OperationDocuments[0]).PrimaryObjectID;
            }
        }

        #endregion Public properties

        #region Private methods
        
        private WorkModes WorkMode
        {
            get
            {
                // A null value, or one outside 0..3, becomes View. For example, Mode = 7 and an
                // unset Mode both give View, while Mode = 2 gives Edit.
                return this.Mode != null 
                    ? Mode.Value >= 0 && Mode.Value <= 3 
                        ? (WorkModes)(int)this.Mode.Value
                        : WorkModes.View
                    : WorkModes.View;
            }
        }

        private void CheckSingleOperationDocuments()
        {
            // Zero documents add VBS04 and several add OPERDOC004, each with the operation id.
            // Terminate is called, but the caller continues afterwards.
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

        private void CheckType()
        {
            // A missing wrapper and a wrapper with no value both count as unset.
            if (this.NewExternalSystemGatewayTypeID == null
                || this.NewExternalSystemGatewayTypeID.Value == null)
            {
                this.ScriptState.AddError("ERROR_PARAMS", "Не задан параметр 'ТипСоздаваемогоОбъекта'");
                this.Terminate();
            }
        }

        #endregion Private methods
    }
}
