/*
 * Runs an interactive phase that shows RExternalMessageView bound to an RExternalMessageViewModel
 * built around this activity. Before the phase starts, it requires the operation to carry exactly
 * one operation document. With none it records error VBS04, and with more than one it records
 * OPERDOC004, each parameterised with the operation ID, and then terminates the activity.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;
using QUARATOR.ExternalSystem.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    internal class RExternalMessageActivity : RBasePhaseActivity
    {
        #region Инициализация и финализация
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Текущее состояние операции</param>
        public RExternalMessageActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IView OnGetView()
        {
            return new RExternalMessageView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RExternalMessageViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // The document count is checked before base.OnStarting, so a wrong count is reported
            // ahead of the normal start logic.
            CheckSingleOperationDocuments();
            base.OnStarting(activityParameters);
        }

        #endregion

        #region Проверка атрибутов

        /// <summary>
        /// Проверка наличия у операции документа без первичного объекта 
        /// </summary>
        private void CheckSingleOperationDocuments()
        {
            // Zero and more than one are separate errors; exactly one document passes with no
            // error added.
            if (ScriptState.OperationDocuments.Count == 0)
            {
                ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                Terminate();
            }
            else if (ScriptState.OperationDocuments.Count > 1)
            {
                ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                Terminate();
            }
        }

        #endregion
    }
}
