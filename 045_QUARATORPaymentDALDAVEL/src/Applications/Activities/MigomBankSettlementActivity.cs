/*
 * Interface step that supplies a fixed view and a view model built around this activity. It
 * exposes one numeric step parameter, AccountGroupNameID, under its alternative name. No start-up
 * checks or defaults are added, so the value may arrive empty.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    internal class MigomBankSettlementActivity : RBasePhaseActivity
    {
        /// <summary>
        /// идентификатор счета
        /// </summary>
        [ActivityParameter(AlternativeName = "ГрупповоеИмяСчета")]
        public NumberWrapper AccountGroupNameID { get; set; }


        /// <summary>
        /// конструктор действия
        /// </summary>
        /// <param name="scriptState">состояние сценария</param>
        public MigomBankSettlementActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }





        protected override IView OnGetView()
        {
            return new MigomBankSettlementView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new MigomBankSettlementModel(this);
        }


    }
}
