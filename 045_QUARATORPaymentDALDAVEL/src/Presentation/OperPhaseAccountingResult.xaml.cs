/*
 * Exposes a retail operation-phase view model as a bindable dependency property on a WPF content
 * control, and builds the control's visual tree from its XAML when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for OperPhaseAccountingResult.xaml
    /// </summary>
    public partial class OperPhaseAccountingResult : RObservableContentControl
    {
        /// <summary>
        /// Registered without metadata, so the default is null and no change callback runs; the
        /// name string must match the wrapper property for XAML bindings to resolve.
        /// </summary>
        public static readonly DependencyProperty BaseViewModelProperty =
            DependencyProperty.Register("BaseViewModel", typeof(RRetailOperPhaseViewModel), typeof(OperPhaseAccountingResult));
        public RRetailOperPhaseViewModel BaseViewModel
        {
            // Returns null until a value is set or bound.
            get { return (RRetailOperPhaseViewModel)GetValue(BaseViewModelProperty); }
            set { SetValue(BaseViewModelProperty, value); }
        }

        public OperPhaseAccountingResult()
        {
            // Loads the markup, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
