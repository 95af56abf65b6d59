/*
 * Checks export format lookups. Finding a format by code ignores case and returns null for an
 * unknown code. The Crystal format value maps back to its library format, and GetRealPath sets the
 * file extension.
 */
using NUnit.Framework;
using QUARATOR.Reports;

namespace QUARATOR.Tests.Reports
{
    [TestFixture]
    public class ExportFormatTypeTests
    {
        [Test]
        public void SavedFormatIsFoundInFileDirectionWhatEverItsCase()
        {
            var direction = new ExportDirection(ExportDirection.DirectionType.File, new ThreeCardRExportFormatTypes());

            var format = direction.ExportFormatTypeCollection.FindBy3CardRId("pdf");

            Assert.IsNotNull(format);
            Assert.AreEqual("PDF", format.TreeCardRId);
            Assert.AreEqual(7, format.Value);
            Assert.IsNull(direction.ExportFormatTypeCollection.FindBy3CardRId("XPS"));
        }

        [Test]
        public void CrystalFormatCodeMapsBackToItsFormat()
        {
            // the matrix printer path asks for code 9 and expects plain text
            var text = new CrystalExportFormatTypes().FindBy3CardRId("TXT");

            Assert.AreEqual(9, text.Value);
            Assert.AreEqual(CrystalDecisions.Shared.ExportFormatType.Text, CrystalExportFormatTypes.GetFormat(text.Value));
        }

        [Test]
        public void RealPathTakesTheFormatExtension()
        {
            var pdf = new ThreeCardRExportFormatTypes().FindBy3CardRId("PDF");

            // An extension that differs from the format's is replaced, and a missing one is added.
            // An extension that already matches in another case is kept as written, and a null
            // path stays null.
            Assert.AreEqual("report.pdf", pdf.GetRealPath("report.tmp"));
            Assert.AreEqual("report.pdf", pdf.GetRealPath("report"));
            Assert.AreEqual("report.PDF", pdf.GetRealPath("report.PDF"));
            Assert.IsNull(pdf.GetRealPath(null));
        }
    }
}
