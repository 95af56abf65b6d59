/*
 * A content control whose only behaviour is loading its paired XAML markup, with no logic of its
 * own.
 */
using QUARATOR.View.Core;

namespace QUARATOR.ReportGeneration
{
    /// <summary>
    /// Логика взаимодействия для RenameReportDialog.xaml
    /// </summary>
    public partial class RenameReportDialogView : RContentControl
    {
        public RenameReportDialogView()
        {
            InitializeComponent();
        }
    }
}
