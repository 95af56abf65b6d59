using NUnit.Framework;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Reports;

namespace QUARATOR.Tests.Reports
{
    /// <summary>
    /// A report's output to Word: without Word it goes to OpenOffice, and where neither office
    /// program is installed it stops at once and its progress says so.
    /// </summary>
    [TestFixture]
    public class WordReportingTests
    {
        [Test]
        public void WithoutWordOrOpenOfficeTheOutputStopsWithAnError()
        {
            ProgressRefl progress = new ProgressRefl(null);
            bool? hasWingdings = null;

            WordReporting.ExecuteReport(null, new CYDALIXCollection((IExpression)null), "template.doc", progress, "out.doc",
                new ExportFormatType(0, "DOC", ".doc"), new ExportDirection(ExportDirection.DirectionType.File, new WordExportFormatTypes()),
                false, 1, false, ref hasWingdings);

            Assert.IsTrue(progress.Error);
            Assert.AreEqual("На компьютере не установлен Word или OpenOffice", progress.ProgressDescr);
        }
    }
}
