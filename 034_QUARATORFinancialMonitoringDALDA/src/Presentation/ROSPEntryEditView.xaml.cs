/*
 * Code-behind for a WPF content control whose only code is the constructor that loads its XAML
 * layout.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for OspEntryEditView.xaml
    /// </summary>
    public partial class ROSPEntryEditView : RContentControl
    {
        public ROSPEntryEditView()
        {
            InitializeComponent();
        }
    }
}
