/*
 * Code-behind for an edit content control whose constructor does nothing but load its XAML layout
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.FinancialMonitoring;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation.Core;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    public partial class StoplistSearchMaskLegalClientEditView : RContentControl
    {
        public StoplistSearchMaskLegalClientEditView()
        {
            this.InitializeComponent();
        }
    }
}
