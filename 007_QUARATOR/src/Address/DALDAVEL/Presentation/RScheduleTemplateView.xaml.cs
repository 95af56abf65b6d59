using System.Windows.Input;
using QUARATOR.Business.Schedule;
using QUARATOR.View.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    public partial class RScheduleTemplateView : RContentControl
    {
        public RScheduleTemplateView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A double click on a condition parameter puts its short name into the condition at the caret.
        /// </summary>
        private void conditionParameters_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            RScheduleTemplateViewModel viewModel = DataContext as RScheduleTemplateViewModel;
            RScheduleConditionParameter parameter = conditionParameters.SelectedItem as RScheduleConditionParameter;
            if (viewModel != null && parameter != null)
                viewModel.SetConditionFromConditionParameteres(conditionExpression, parameter);
        }
    }
}
