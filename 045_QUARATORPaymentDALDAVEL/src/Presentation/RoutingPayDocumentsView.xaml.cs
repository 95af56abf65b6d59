using System.Collections;
using System.Windows.Controls;
using System.Windows.Input;
using QUARATOR.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for RoutingPayDocumentsView.xaml
    /// </summary>
    public partial class RoutingPayDocumentsView : RContentControl
    {
        /// <summary>
        /// Starts in automatic mode, which matches the XAML where column1 begins at width 0.
        /// </summary>
        private bool m_IsCheckedAuto = true;

        public RoutingPayDocumentsView()
        {
            InitializeComponent();
        }

        public bool IsCheckedAuto
        {
            get
            {
                return m_IsCheckedAuto;
            }
            set
            {
                m_IsCheckedAuto = value;
                // The change is raised so the two-way IsChecked binding on the auto radio button
                // stays in sync.
                RaisePropertyChanged("IsCheckedAuto");
            }
        }
	    
        public ICommand CheckedRadioButton
        {
            get
            {
                // A new command instance is built on every read of this property.
                return new RDelegateCommand(() => checkedRadioButton());
            }
        }

        /// <summary>
        /// Hides the second grid column in automatic mode and sizes it to its content in manual
        /// mode. Both radio buttons bind here, so either click re-evaluates the layout.
        /// </summary>
        private void checkedRadioButton()
        {
            // Guards against a call made before InitializeComponent has created the named column.
            if (column1 != null)
            {
                // IsChecked is a bool?, so a null state is treated the same as manual.
                if (CheckedAutoRadioButton.IsChecked == true)
                    column1.Width = new System.Windows.GridLength(0);
                else
                    column1.Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Auto);
            }
        }

        /// <summary>
        /// The routing takes the documents chosen in the grid; the grid offers them only as a
        /// read-only list, so a copy is handed to the view model on each change.
        /// </summary>
        private void dtgr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RoutingPayDocumentsViewModel viewModel = DataContext as RoutingPayDocumentsViewModel;
            if (viewModel != null)
                viewModel.PayDocuments.SelectedCollectionDocument = new ArrayList(dtgr.SelectedItems);
        }
	    
    }
}
