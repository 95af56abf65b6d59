using QUARATOR.Activity.Core;
using QUARATOR.Address.DALDAVEL.Applications.ViewModels;
using QUARATOR.Address.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Address.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Фильтр поиска по отчёту ФИАС: edits the report's parameters and hands them to OnCloseAction
    /// when the filter is closed.
    /// </summary>
    public class FIASFilterActivity : RBaseEditableVisualActivity
    {
        public string ReportName { get; set; }

        public string ReportParameters { get; set; }

        public string Title { get; set; }

        public OnCloseFIASFilterDelegate OnCloseAction { get; set; }

        protected override IView OnGetView()
        {
            return new FIASFilterView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new FIASFilterViewModel(this, ReportName, ReportParameters, Title, OnCloseAction);
        }
    }
}
