using System.Windows;
using System.Windows.Markup;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection.Builder;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Activity.ReportGeneration
{
    /// <summary>
    /// Activity of the report filter that the service locator gives for IFilterActivity: the filter
    /// form edits the parameter collection it is given in place; Ok ends it with an Ok result,
    /// closing the form with a Cancel result.
    /// </summary>
    public class RFilterActivity : RBaseEditableVisualActivity, IFilterActivity
    {
        public CydaLixReport Report { get; set; }

        public CydaLixParameterCollection ParameterCollection { get; set; }

        public StringWrapper FilterFormXaml { get; set; }

        protected override IView OnGetView()
        {
            RContentControl view = new RContentControl();
            view.Content = XamlReader.Parse(FilterFormXaml.Value) as FrameworkElement;
            return view;
        }

        protected override IViewModel OnGetViewModel()
        {
            ParameterViewModelBase viewModel = new ParameterViewModelBase();
            viewModel.Activity = this;
            viewModel.ParameterCollection = ParameterCollection;
            if (Report != null)
                viewModel.Title = Report.Name;
            viewModel.NextEvent += (sender, e) =>
            {
                SetResult(new RActivityResult(ActivityResultStatus.Ok));
                Terminate();
            };
            viewModel.CloseEvent += (sender, e) =>
            {
                SetResult(new RActivityResult(ActivityResultStatus.Cancel));
                Terminate();
            };
            return viewModel;
        }
    }
}
