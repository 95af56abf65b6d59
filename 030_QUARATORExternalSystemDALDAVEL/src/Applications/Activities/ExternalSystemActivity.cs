/*
 * Opens the external-system view for a script step and chooses read-only or editable display from
 * the Режим parameter. It also requires exactly one operation document. OnStarting sets the flag
 * on the view model built by OnGetViewModel, then checks the documents, then hands over to the
 * base start-up.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    #region Using Directives
    using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;
    using QUARATOR.ExternalSystem.DALDAVEL.Applications.Presentation;
    using QUARATOR.Activity.Core;
    using QUARATOR.ExternalSystem.DataAccess;
    using QUARATOR.ExternalSystems.Business.Entities;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;
    #endregion

    /// <summary>
    /// Библиотека для работы с взаимодействующей системой
    /// </summary> 
    internal class ExternalSystemActivity : RBasePhaseActivity
    {
        #region Attributes
        
        /// <summary>
        /// Backing field for Mode. The getter replaces a null with an empty wrapper, so callers
        /// never get null.
        /// </summary>
        private NumberWrapper objWorkMode = null;

        #endregion Attributes

        #region Constructors

        public ExternalSystemActivity(IScriptState p_objScriptState): base(p_objScriptState)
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
        #endregion Activity parameters

        #region Methods

        protected override IView OnGetView()
        {
            return new ExternalSystemView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new ExternalSystemViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // An unset mode falls back to 1, so a script that omits Режим opens read-only.
            if (this.Mode.IsNull)
            {
                this.Mode.Value = 1;
            }
            
            // проверка на режим "Просмотр"
            if (this.Mode.Value == 1)
            {
                ((ExternalSystemViewModel)this.ViewModel).IsEditMode = false;
            }
            else
            {
                ((ExternalSystemViewModel)this.ViewModel).IsEditMode = true;
            }
            // Проверка платежа
            if (this.ScriptState.OperationDocuments.Count == 0)
            {
                // With no documents, error VBS04 is added with the operation id and the step is
                // terminated. The remaining lines still run because there is no return.
                this.ScriptState.AddError("VBS04", this.ScriptState.OPID.ToString());
                this.Terminate();
            }
            else if (this.ScriptState.OperationDocuments.Count > 1)
            {
                // More than one document gives OPERDOC004 instead, for example when two documents
                // are attached to one operation.
                this.ScriptState.AddError("OPERDOC004", this.ScriptState.OPID.ToString());
                this.Terminate();
            }
            
            // Reached even after Terminate, since neither error branch returns.
            base.OnStarting(activityParameters);
        }

        #endregion Methods
    }
}
