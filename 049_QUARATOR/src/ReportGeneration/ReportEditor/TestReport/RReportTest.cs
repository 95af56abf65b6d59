using System;
using QUARATOR.Common;
using System.Windows.Forms;

namespace QUARATOR.ReportGeneration.ReportEditor.TestReport
{
    /// <summary>
    /// A single report test keyed by report name and check flag; Ok and TestEnded hold its outcome
    /// for listeners.
    /// </summary>
    public class RReportTest
    {
        public bool Ok { get; set; }
        public event EventHandler TestEnded;
        private string _reportName;
        private RRunReportTestFlag _testFlag;
        
        public RReportTest(string reportName, RRunReportTestFlag testFlag)
        {
            _reportName = reportName;
            _testFlag = testFlag;
        }

        internal void run()
        {
        }
    }

    /// <summary>
    /// Checks of a report test; each takes a bit of its own, as the test settings set and clear them
    /// one by one.
    /// </summary>
    public enum RRunReportTestFlag
    {
        CheskMainSql = 1,
        CheskParamSql = 2,
        CheskAllForm = 4,
        CheskFormExist = 8,
        CheskXamlForm = 16,
        CheskCrystalForm = 32,
        CheskGuptaForm = 64,
        CheskTransitions = 128
    }
}
