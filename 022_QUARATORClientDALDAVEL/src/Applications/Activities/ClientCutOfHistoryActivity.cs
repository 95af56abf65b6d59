/*
 * Shows a natural person as of a version from history. The version ID is bound from the
 * "clientlist" parameter, and the stage passes itself to ClientCutOfHistoryViewModel, shown in
 * ClientView. The IClientActivity members are plain auto-properties with no parameter binding,
 * except WorkingMode, which is fixed at View.
 */
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Этап действия для модификации физического лица по состоянию на дату из истории
    /// </summary>
    public class ClientCutOfHistoryActivity : RBasePhaseActivity, IClientActivity
    {
        public ClientCutOfHistoryActivity(IScriptState scriptState) : base(scriptState) { }

        #region Параметры

        /// <summary>
        /// ID версии из истории
        /// </summary>
        [ActivityParameter(AlternativeName = "clientlist")]
        public NumberWrapper CutOfHistoryID { get; set; }

        #endregion

        #region Переопределенные методы

        protected override IViewModel OnGetViewModel()
        {
            // The view model receives this activity and so can read CutOfHistoryID and the person
            // properties.
            return new ViewModels.ClientCutOfHistoryViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new Presentation.ClientView();
        }
        #endregion

        #region IClientActivity Members


        public decimal? NewDocumentType
        {
            get;
            set;
        }

        public bool ChangesInStopLists
        {
            get;
            set;
        }
        public QUARATOR.ViewModel.Core.ViewModelEditMode WorkingMode
        {
            // Always View; the empty setter discards any assignment, so callers cannot switch this
            // stage into edit or create mode.
            get{ return ViewModelEditMode.View; }
            set{}

        }
        public decimal? PhysicalPersonId
        {
            get;
            set;
        }
        public decimal? PhysicalPersonTypeId
        {
            get;
            set;
        }
        #endregion

    }
}
