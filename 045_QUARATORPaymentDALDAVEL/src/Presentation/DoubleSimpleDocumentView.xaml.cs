/*
 * Code-behind for a WPF view: what it shows comes from the paired XAML, and this part of the class
 * declares no state or handlers.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Core.DALDAVEL.Report;
using QUARATOR.View;
using QUARATOR.View.Core;
using QUARATOR.BankTopology;
using System.ComponentModel.DataAnnotations;
using QUARATOR.Core;
using QUARATOR.Core.DALDAVEL.Report;
using QUARATOR.Financial;
using QUARATOR.Address;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для DoubleSimpleDocumentView.xaml
    /// </summary>
    public partial class DoubleSimpleDocumentView
    {
        public DoubleSimpleDocumentView()
        {
            // Loads the XAML markup, which is the only work this class does when it is
            // constructed.
            InitializeComponent();
        }
    }
}
