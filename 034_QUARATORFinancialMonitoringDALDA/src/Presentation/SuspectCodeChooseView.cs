/*
 * Code-behind for the view that SuspectCodeChooseActivity creates. Its constructor only loads the
 * XAML layout.
 */
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for SuspectCodeChooseView.xaml
    /// </summary>
    public partial class SuspectCodeChooseView : RContentControl
    {
        public SuspectCodeChooseView()
        {
            this.InitializeComponent();
        }
    }
}
