/*
 * Code-behind for a view that only loads its XAML content in the constructor and adds no members
 * of its own.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for StoplistEditView.xaml
    /// </summary>
    public partial class StoplistEditView : RContentControl
    {
        public StoplistEditView()
        {
            InitializeComponent();
        }
    }
}
