/*
 * Code-behind for a WPF content control whose constructor only loads its XAML-defined layout; it
 * adds no members of its own.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;
using QUARATOR.Classes.Description;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for OesRejectEventEditView.xaml
    /// </summary>
    public partial class OesRejectEventEditView : RContentControl
    {
        public OesRejectEventEditView()
        {
            InitializeComponent();
        }
    }
}
