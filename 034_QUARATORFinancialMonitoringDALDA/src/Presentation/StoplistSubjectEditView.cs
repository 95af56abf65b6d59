/*
 * Code-behind for an edit content control with no logic beyond its constructor, which loads the
 * XAML layout.
 */
using System.Windows;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation.Core;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for StoplistSubjectEditView.xaml
    /// </summary>
    public partial class StoplistSubjectEditView : RContentControl
    {
        public StoplistSubjectEditView()
        {
            InitializeComponent();
        }
    }
}
