/*
 * Tests the static helpers of RWriteFilesToBDHelper. These compute the target path in a sibling
 * folder, move a file there, and read string and number parameters from an ROperationDocument.
 */
using System;
using System.IO;
using NUnit.Framework;
using QUARATOR.BankOperation;
using QUARATOR.Core;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;

namespace QUARATOR.Tests.ExternalSystem.Applications.Activities
{
	/// <summary>
	/// The rules that the steps writing files to the database and back share: where a processed
	/// file goes, how it is moved there, and how the file names and ids are read from the
	/// operation document's parameters.
	/// </summary>
	[TestFixture]
	public class RWriteFilesToBDHelperTests
	{
		[Test]
		public void TheNewFolderTakesThePlaceOfTheFilesParentFolder()
		{
			string folder;
			// The file's parent folder is replaced by the new name: C:\post\in\f.txt with correct
			// gives C:\post\correct\f.txt, and that folder is also returned through out.
			string name = RWriteFilesToBDHelper.GetNewFileName(@"C:\post\in\f.txt", "correct", out folder);

			Assert.AreEqual(@"C:\post\correct\f.txt", name);
			Assert.AreEqual(@"C:\post\correct", folder);
		}

		[Test]
		public void MovingAFileCreatesTheFolderItGoesTo()
		{
			// A uniquely named temporary root, deleted with its contents in finally even when an
			// assertion fails.
			string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(root);
			try
			{
				string source = Path.Combine(root, "f.txt");
				File.WriteAllText(source, "data");
				string target = Path.Combine(Path.Combine(root, "correct"), "f.txt");

				// The correct folder does not exist yet, so MoveFile has to create it before
				// moving the file.
				RWriteFilesToBDHelper.MoveFile(source, target);

				Assert.IsFalse(File.Exists(source));
				Assert.AreEqual("data", File.ReadAllText(target));
			}
			finally
			{
				Directory.Delete(root, true);
			}
		}

		[Test]
		public void ParametersAreReadFromTheOperationDocument()
		{
			ROperationDocument document = new ROperationDocument();
			document["InputFileName"] = new StringWrapper(@"C:\post\in\f.txt");
			document["InputFileID"] = new NumberWrapper(15m);

			Assert.AreEqual(@"C:\post\in\f.txt", RWriteFilesToBDHelper.GetOperDocStringParameter(document, "InputFileName"));
			Assert.AreEqual(15m, RWriteFilesToBDHelper.GetOperDocNumberParameter(document, "InputFileID"));
		}

		[Test]
		public void AnEmptyParameterGivesNoNameAndNoId()
		{
			ROperationDocument document = new ROperationDocument();
			// Wrappers are created without a value. The string reader turns that into an empty
			// string, and the number reader turns it into null.
			document["OutputFileName"] = new StringWrapper();
			document["OutputFileID"] = new NumberWrapper();

			Assert.AreEqual(string.Empty, RWriteFilesToBDHelper.GetOperDocStringParameter(document, "OutputFileName"));
			Assert.IsNull(RWriteFilesToBDHelper.GetOperDocNumberParameter(document, "OutputFileID"));
		}
	}
}
