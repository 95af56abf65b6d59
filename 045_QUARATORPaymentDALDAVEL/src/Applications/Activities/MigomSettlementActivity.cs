/*
 * Interface step that supplies a fixed view and a view model built around this activity. It
 * exposes one string step parameter, ExportFHTPList, under its alternative name. It adds no
 * start-up checks or defaults.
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
    internal class MigomSettlementActivity : RBasePhaseActivity
    {



        /// <summary>
        /// конструктор действия
        /// </summary>
        /// <param name="scriptState">состояние сценария</param>
        public MigomSettlementActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }



        protected override IView OnGetView()
        {
            return new MigomSettlementView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new MigomSettlementViewModel(this);
        }

		/// <summary>
		/// Список жбработанных операционных документов
		/// </summary>
        [ActivityParameter(AlternativeName = "СписокОперДокументовДляВыгрузки")]
        public StringWrapper ExportFHTPList { get; set; }
    }
}
