using System.IO;
using System.Text;
using NUnit.Framework;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.report;

namespace QUARATOR.Tests.ReportGeneration.Compare
{
    /// <summary>
    /// The comparison of two reports' queries writes each query to a temporary .sql file named
    /// after the report, in the code page that saving reads back.
    /// </summary>
    [TestFixture]
    public class CompareReportSqlModelTests
    {
        [Test]
        public void QueryGoesToASqlFileNamedAfterTheReport()
        {
            CydaLixReport report = new CydaLixReport();
            report.ShortName = "ACC_LIST";
            report.Query = "select 'Остаток' from dual";

            string file = CompareReportSqlModel.SaveSelectIntoTmpFile(report);
            try
            {
                StringAssert.EndsWith("ACC_LIST.sql", Path.GetFileName(file));
                Assert.AreEqual(report.Query, File.ReadAllText(file, Encoding.GetEncoding(1251)));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
