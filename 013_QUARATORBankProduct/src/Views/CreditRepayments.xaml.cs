/*
 * Code-behind whose constructor runs the base RObservableContentControl constructor, then
 * InitializeComponent to load the XAML markup.
 */
using System.Windows.Controls;
using QUARATOR.View.Core;
using QUARATOR.View.FormsControls;
using QUARATOR.XamlControls;

namespace QUARATOR.BankProduct.Views
{
    public partial class CreditRepayments : RObservableContentControl
    {
        public CreditRepayments() 
            : base() 
        {
            InitializeComponent();
        }
    }
}
