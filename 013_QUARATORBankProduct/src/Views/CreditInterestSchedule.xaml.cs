/*
 * Code-behind for a WPF content control derived from RObservableContentControl; the constructor
 * runs the base constructor and then InitializeComponent to load the XAML markup.
 */
using System.Windows.Controls;
using QUARATOR.View.Core;
using QUARATOR.View.FormsControls;
using QUARATOR.Core.ValidationRules;
using QUARATOR.View.Validation;
using QUARATOR.XamlControls;
using QUARATOR.BankProduct.DALDAVEL.ViewModels;

namespace QUARATOR.BankProduct.Views
{
    public partial class CreditInterestSchedule : RObservableContentControl
    {
        public CreditInterestSchedule()
            : base()
        {
            InitializeComponent();
        }
    }
}
