using System.Collections.Generic;
using System.IO;
using NUnit.Framework;
using QUARATOR.ExternalSystem;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Tests.ExternalSystem.Applications.ViewModels
{
	/// <summary>
	/// The report parameters that the post folder scan hands to the conversion operation it starts:
	/// the senders, the file formats and the file names of the files it found, each listed once.
	/// </summary>
	[TestFixture]
	public class RReceivingExchangeFileCollectionTests
	{
		[Test]
		public void EachSenderFormatAndFileNameIsListedOnce()
		{
			RExchangeFileTypeSetting setting = new RExchangeFileTypeSetting(7m, "TXT");
			setting.New = true;
			setting.ConfigDirectoryName = "DirMAIL";
			RReceivingExchangeFile first = new RReceivingExchangeFile(setting, 11m, string.Empty);
			first.ReceiveFiles.Add(new FileInfo("a.txt"));
			first.ReceiveFiles.Add(new FileInfo("b.txt"));
			RReceivingExchangeFile second = new RReceivingExchangeFile(setting, 12m, string.Empty);
			second.ReceiveFiles.Add(new FileInfo("a.txt"));
			string senders, formats, names;

			RReceivingExchangeFileCollection.GetReportParameters(new List<RReceivingExchangeFile> { first, second }, out senders, out formats, out names);

			Assert.AreEqual("MBID=11,12", senders);
			Assert.AreEqual("EFTP=7", formats);
			Assert.AreEqual("FNAM=a.txt,b.txt", names);
		}

		[Test]
		public void NoFilesGiveNoParameters()
		{
			string senders, formats, names;

			RReceivingExchangeFileCollection.GetReportParameters(new List<RReceivingExchangeFile>(), out senders, out formats, out names);

			Assert.AreEqual(string.Empty, senders + formats + names);
		}
	}
}
