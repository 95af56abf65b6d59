/*
 * Opens the object subscription view for a script step after checking that the operation carries
 * exactly one document. OnStarting turns the Режим parameter into a WorkMode that other code reads
 * through the public property. That property has a private setter, so only start-up sets it.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;

    using QUARATOR.ExternalSystem.DALDAVEL.Presentation;
    using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;
    using QUARATOR.ExternalSystem.DataAccess;

    /// <summary>
    /// Библиотека для работы с подписками на опубликованные объекты внешней системы
    /// </summary> 
    internal class RObjectSubscriptionActivity : RBasePhaseActivity
    {
        #region Attributes

        /// <summary>
        /// Backing field for Mode, replaced by an empty wrapper on first read.
        /// </summary>
        private NumberWrapper objWorkMode;
        /// <summary>
        /// Holds default(WorkModeType) until OnStarting assigns it.
        /// </summary>
        private WorkModeType enumWorkMode;

        #endregion Attributes

        #region Constructors

        public RObjectSubscriptionActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #endregion Constructors

        #region Activity parameters

        [ActivityParameter(AlternativeName = "Режим")]
        private NumberWrapper Mode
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

        #region Protected internal methods

        protected override IView OnGetView()
        {
            return new RObjectSubscriptionView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RObjectSubscriptionViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Zero documents give VBS04 and several give OPERDOC004, each with the operation id.
            // Terminate does not end the method, so the mode is still set.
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

            // Режим
            this.WorkMode = this.Mode != null && this.Mode.Value == 2
                ? WorkModeType.Edit
                : WorkModeType.View;

            // Before this line the mode is Edit only when Режим is exactly 2. An unset value, 1, 0
            // or any other value gives View.
            base.OnStarting(activityParameters);
        }

        #endregion Protected internal methods

        #region Public properties

        public WorkModeType WorkMode
        {
            get { return this.enumWorkMode; }
            // Private, so WorkMode changes only in OnStarting.
            private set { this.enumWorkMode = value; }
        }

        #endregion Public properties
    }
}
