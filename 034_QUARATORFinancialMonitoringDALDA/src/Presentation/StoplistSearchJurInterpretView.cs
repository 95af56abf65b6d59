/*
 * Code-behind for a content control. It holds no logic of its own; the constructor just calls
 * InitializeComponent to build the control's XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation.Core;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for StoplistSearchJurInterpretView.xaml
    /// </summary>
    public partial class StoplistSearchJurInterpretView : RContentControl
    {
        public StoplistSearchJurInterpretView()
        {
            this.InitializeComponent();
        }
    }
}
