/*
 * Code-behind for a WPF view whose content is declared entirely in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.Core.DataLoader;
using QUARATOR.Core.RViewManager;
using System.ServiceModel;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for CashOrderPaymentSourceDocView.xaml
    /// </summary>
    public partial class CashOrderPaymentSourceDocView : RContentControl
    {
        public CashOrderPaymentSourceDocView()
        {
            // Loads the XAML-declared element tree; without it the view renders empty.
            InitializeComponent();
        }
    }
}
