using NUnit.Framework;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Reports;

namespace QUARATOR.Tests.Reports
{
    /// <summary>
    /// A report's output to a text document through OpenOffice, which the Word output falls back to:
    /// where the office program is not installed the output stops at once and its progress says why.
    /// </summary>
    [TestFixture]
    public class ROpenOfficeReportTests
    {
        [Test]
        public void WithoutTheOfficeProgramTheOutputStopsWithAnError()
        {
            ProgressRefl progress = new ProgressRefl(null);

            ROpenOfficeReport.ExecuteReport(null, new CYDALIXCollection((IExpression)null), "template.odt", progress, "out.odt",
                new ExportFormatType(0, "ODT", ".odt"), new ExportDirection(ExportDirection.DirectionType.File, new OpenOfficeExportFormatTypes()),
                false, 1, false, null);

            Assert.IsTrue(progress.Error);
            Assert.AreEqual("Не установлен OpenOffice", progress.ProgressDescr);
        }
    }
}
