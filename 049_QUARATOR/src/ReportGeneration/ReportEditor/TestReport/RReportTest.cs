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
    /// Checks a report test can run; the flag is stored per RReportTest.
    /// </summary>
    public enum RRunReportTestFlag
    {
        CheskMainSql,
        CheskParamSql,
        CheskAllForm,
        CheskFormExist,
        CheskXamlForm,
        CheskCrystalForm,
        CheskGuptaForm,
        CheskTransitions
    }
}
