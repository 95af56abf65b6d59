// Stand-in for CrystalDecisions.Windows.Forms, the Windows Forms viewer of the Crystal Reports
// renderer. The renderer can't be had here: the viewer keeps its report source, shows nothing and
// prints nothing.
using System.Windows.Forms;

namespace CrystalDecisions.Windows.Forms
{
    public class CrystalReportViewer : Control
    {
        public object ReportSource { get; set; }

        public void PrintReport()
        {
        }
    }
}
