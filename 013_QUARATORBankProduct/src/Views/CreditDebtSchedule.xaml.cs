/*
 * Code-behind for a WPF content control deriving from RObservableContentControl; its constructor
 * runs the base constructor, then InitializeComponent, which loads the control's XAML markup.
 */
using QUARATOR.View.Core;
using System.Windows.Controls;
using QUARATOR.View.FormsControls;
using QUARATOR.Core.ValidationRules;
using QUARATOR.View.Validation;
using QUARATOR.XamlControls;
using QUARATOR.BankProduct.DALDAVEL.ViewModels;
using QUARATOR.Collection;

namespace QUARATOR.BankProduct.Views
{
    public partial class CreditDebtSchedule : RObservableContentControl
    {
        public CreditDebtSchedule()
            : base()
        {
            InitializeComponent();
        }
    }
}
