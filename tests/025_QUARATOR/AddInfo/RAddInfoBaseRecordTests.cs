/*
 * Checks that a record of category 'M' with FormatOrViewer '@Internal@' needs no external viewer
 * and keeps that value.
 */
using NUnit.Framework;
using QUARATOR.AddInfo;

namespace QUARATOR.Tests.Framework.AddInfo
{
	[TestFixture]
	public class RAddInfoBaseRecordTests
	{
		[Test]
		public void TheInternalViewerOfBinaryDataIsWrittenBackAsRead()
		{
			var record = new RAddInfoBaseRecord();
			record.CategoryTypeText = "M";
			record.FormatOrViewer = "@Internal@";

			Assert.IsFalse(record.NeedExternalViewer());
			Assert.AreEqual("@Internal@", record.FormatOrViewer);
		}
	}
}
