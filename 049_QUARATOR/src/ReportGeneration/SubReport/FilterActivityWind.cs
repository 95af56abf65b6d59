using System.Windows;
using System.Windows.Markup;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Controls.Xaml;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ReportGeneration.SubReport
{
    /// <summary>
    /// Activity that shows a report's filter form on its own, over a collection of the report: the
    /// form given, else the report's filter form. Ok or closing the form ends it.
    /// </summary>
    public class FilterActivityWind : FilterActivity
    {
        public FilterActivityWind(CydaLixReport report, string filterForm)
            : base(report, filterForm, new CYDALIXCollection(report), null)
        {
            ParameterViewModel = new ParameterViewModelBase();
        }

        /// <summary>
        /// Title of the filter form.
        /// </summary>
        public string Title { get; set; }

        protected override IView OnGetView()
        {
            RContentControl view = new RContentControl();
            view.Content = XamlReader.Parse(string.IsNullOrEmpty(FilterForm) ? Report.AnyFilterXAML : FilterForm) as FrameworkElement;
            return view;
        }

        protected override IViewModel OnGetViewModel()
        {
            ParameterViewModel.Title = Title;
            return ParameterViewModel;
        }
    }
}
