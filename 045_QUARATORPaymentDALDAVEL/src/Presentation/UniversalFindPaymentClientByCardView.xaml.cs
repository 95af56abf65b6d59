/*
 * Code-behind for a WPF view built wholly from XAML; the class only loads that markup at
 * construction.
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
    /// Interaction logic for UniversalFindPaymentClientByCardView.xaml
    /// </summary>
    public partial class UniversalFindPaymentClientByCardView : RContentControl
    {
        public UniversalFindPaymentClientByCardView()
        {
            // Creates the declared element tree; skipping it would leave the control without its
            // XAML content.
            InitializeComponent();
        }
    }
}
