using System.IO;
using NUnit.Framework;
using QUARATOR.Business.Core;
using QUARATOR.Client.DALDAVEL.Presentation;
using QUARATOR.Common;

namespace QUARATOR.Tests.Client.DALDAVEL.Presentation
{
	/// <summary>
	/// The files attached to an identity document: in the controller's mode a pending file passes
	/// only once the controller has decided on it; in the edit mode files are added, replaced and
	/// deleted, and the save turns those into the states that are stored.
	/// </summary>
	[TestFixture]
	public class RImageFileHelperTests
	{
		private static RImageFileHelper Helper(ImageFilesWorkModes mode)
		{
			return new RImageFileHelper(mode, mode != ImageFilesWorkModes.Edit, null, false, null, null, string.Empty, true);
		}

		// A file as the document's links hold it, not read again from the database.
		private static RFileObject Stored()
		{
			return new RFileObject { New = false, DisableAutoLoad = true };
		}

		private static string FileOnDisk()
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path, "scan");
			return path;
		}

		[Test]
		public void APendingFilePassesOnceTheControllerApprovesItAndIsThenAdded()
		{
			RImageFileHelper helper = Helper(ImageFilesWorkModes.Controller);
			ROwnerFileObjectCollection files = new ROwnerFileObjectCollection();
			RFileObject file = new RFileObject { New = true, Name = "scan.jpg" };
			file.ApplicationState = RFileObjectStates.New;
			files.Add(file);

			RErrorCollection refused = new RErrorCollection();
			helper.Validate(files, refused);
			helper.SetControllerAction(file, ControllerDocAttachedFilesAction.Approve);
			RErrorCollection passed = new RErrorCollection();
			helper.Validate(files, passed);
			helper.PrepareToSave(files);

			Assert.AreEqual(1, refused.Count);
			Assert.AreEqual(0, passed.Count);
			Assert.AreEqual(RFileObjectStates.Added, file.ApplicationState);
		}

		[Test]
		public void AnAddedFileIsAddedAndADeletedStoredFileIsDeletedOnSave()
		{
			RImageFileHelper helper = Helper(ImageFilesWorkModes.Edit);
			ROwnerFileObjectCollection files = new ROwnerFileObjectCollection();
			RFileObject stored = Stored();
			files.Add(stored);

			RFileObject added = helper.AddFile(files, FileOnDisk());
			helper.DeleteFile(files, stored);
			helper.PrepareToSave(files);

			Assert.AreEqual(2, files.Count);
			Assert.AreEqual("scan", added.GetPlaintBody());
			Assert.AreEqual(RFileObjectStates.Added, added.ApplicationState);
			Assert.IsTrue(stored.Deleted);
		}

		[Test]
		public void AReplacedStoredFileWaitsForItsLinkToCloseAndANewOneIsDropped()
		{
			RImageFileHelper helper = Helper(ImageFilesWorkModes.Edit);
			ROwnerFileObjectCollection files = new ROwnerFileObjectCollection();
			RFileObject stored = Stored();
			files.Add(stored);

			RFileObject replacement = helper.ReplaceFile(files, stored, FileOnDisk());
			helper.ReplaceFile(files, replacement, FileOnDisk());

			Assert.AreEqual(RFileObjectStates.Updated, stored.ApplicationState);
			Assert.AreEqual(2, files.Count);
			Assert.IsFalse(files.Contains(replacement));
		}
	}
}
