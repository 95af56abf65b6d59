using QUARATOR.Activity.Core;
using QUARATOR.Business.Address.DALDAVEL.Applications.Presentation;
using QUARATOR.Business.Address.DALDAVEL.Applications.ViewModels;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Интерактивный процесс страны: view (0), edit (1) or create (2) a country
    /// </summary>
    public class CountryActivity : RBasePhaseActivity
    {
        public CountryActivity(IScriptState scriptState) : base(scriptState) { }

        /// <summary>
        /// Mode: 0 is view, 1 is edit, 2 is create.
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkRegime { get; set; }

        protected override IView OnGetView()
        {
            return new CountryView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new CountryViewModel(this);
        }

        /// <summary>
        /// Режим работы
        /// </summary>
        public CountryWorkMode WorkMode
        {
            get { return WorkRegime == null || WorkRegime.Value == null ? CountryWorkMode.View : (CountryWorkMode)WorkRegime.Value.Value; }
        }
    }
}

namespace QUARATOR.Business.Address.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Режим работы со страной
    /// </summary>
    public enum CountryWorkMode
    {
        View = 0,
        Edit = 1,
        Create = 2
    }
}
