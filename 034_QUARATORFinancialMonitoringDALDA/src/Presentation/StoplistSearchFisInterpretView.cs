/*
 * Code-behind for a content control whose layout is defined in XAML. The constructor only loads
 * that layout through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation.Core;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    public partial class StoplistSearchFisInterpretView : RContentControl
    {
        public StoplistSearchFisInterpretView()
        {
            this.InitializeComponent();
        }
    }
}
