/*
 * Supplies the view and view model for adding an accept issued in advance. Its parameters are
 * plain auto-properties with no defaults, so they stay null until they are assigned. The view
 * model is built only when a positive object id is present or the work mode is not 0. Otherwise
 * error INAA0001 is recorded and null is returned.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.Card;
using QUARATOR.Business.ExternalSystemConnection;
using QUARATOR.CardFile.DALDAVEL.Presentation;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Framework.Presentation.MetaData;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.CardFile.DALDAVEL.Applications.ViewModels;
using QUARATOR.BankOperation;

namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность для добавление акцепта заранее выданного.
    /// </summary>
    public class AcceptDocumentInAdvanceGivenOutActivity : RBasePhaseActivity
    {
        #region Properties
        /// <summary>
        /// Режим работы (Договор/По клиенту).
        /// </summary>
        public NumberWrapper WorkModeID { get; set; }
        /// <summary>
        /// ID созданного акцепта
        /// </summary>
        public NumberWrapper AcceptID { get; set; }
        /// <summary>
        /// Получает ID объекта (платежного документа)
        /// </summary>
        public NumberWrapper ObjectIDPar { get; set; }
        /// <summary>
        /// Получает ID типа объекта (платежного документа)
        /// </summary>
        public NumberWrapper ObjectTypeIDPar { get; set; }
        #endregion
        #region Конструкторы

        public AcceptDocumentInAdvanceGivenOutActivity(IScriptState scriptState)
            : base(scriptState)
        {

        }
        #endregion

        #region Перегрузки
        protected override IView OnGetView()
        {
            return new AcceptDocumentInAdvanceGivenOutView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // Both parts must hold for the error. There must be no positive ObjectIDPar, and
            // WorkModeID must equal 0. For example, WorkModeID 1 with no ObjectIDPar still builds
            // the view model, and ObjectIDPar 15 with WorkModeID 0 also passes.
            if ((ObjectIDPar == null || ObjectIDPar.Value == null || ObjectIDPar.Value <= 0) && WorkModeID.Value == 0)
            {
                this.ScriptState.AddError("INAA0001", "Не выбран договор. Добавление заранее выданного акцепта невозможно.");
                return null;
            }
            return new AcceptDocumentInAdvanceGivenOutViewModel(this);
        }
        #endregion
    }
}
