/*
 * A stage for a natural person as of a history version whose ID is bound from the HTID parameter.
 * It shows ClientPODFTCutOfHistoryView with ClientPODFTCutOfHistoryViewModel, and in OnStarting it
 * checks that the ID is set.
 */
using System.Collections.Generic;
using QUARATOR.BankOperation.DO;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Этап действия для модификации физического лица по состоянию на дату из истории
    /// </summary>
    public class ClientPODFTCutOfHistoryActivity : RBasePhaseActivity
    {
        public ClientPODFTCutOfHistoryActivity(IScriptState scriptState) : base(scriptState) { }

        #region Параметры

        #region Входящие

        /// <summary>
        /// ID версии из истории
        /// </summary>
        [ActivityParameter(AlternativeName = "HTID")]
        public NumberWrapper CutOfHistoryID { get; set; }

        #endregion

        #endregion

        #region Переопределенные методы

        protected override IViewModel OnGetViewModel()
        {
            // The view model receives this activity and so can read CutOfHistoryID.
            return new ViewModels.ClientPODFTCutOfHistoryViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new Presentation.ClientPODFTCutOfHistoryView();
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            try
            {
                // A missing HTID is recorded in the script's error collection and the stage is
                // terminated, instead of the exception escaping.
                if (CutOfHistoryID.IsNull)
                    throw new RGeneralException("Не задан параметр HTID");
            }
            catch (RGeneralException ex)
            {
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                // Прерывание выполнения действия 
                Terminate();
            }
            // Runs whether or not the check above terminated the stage.
            base.OnStarting(parameters);
        }

        #endregion
    }
}
