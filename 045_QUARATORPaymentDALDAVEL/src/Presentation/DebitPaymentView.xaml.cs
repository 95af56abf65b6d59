/*
 * Code-behind for a WPF view: its layout lives in the paired XAML, and this class only loads that
 * markup.
 */
#region

using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Core.DALDAVEL.Report;
using QUARATOR.View;
using QUARATOR.View.Core;

#endregion

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    ///     Логика взаимодействия для DebitPaymentView.xaml
    /// </summary>
    public partial class DebitPaymentView
    {
        public DebitPaymentView()
        {
            // Must run first so that the elements named in the XAML exist once the constructor
            // returns.
            InitializeComponent();
        }
    }
}
