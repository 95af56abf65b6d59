using NUnit.Framework;
using QUARATOR.Business.Document;

namespace QUARATOR.Tests.Business.Document
{
	/// <summary>
	/// The matching folder's own rules: its check's errors block it while warnings do not, its FLAGS
	/// tell a folder made by hand from one made by a real payment order, and a state set by the
	/// screens is what the folder reports and marks it for saving.
	/// </summary>
	[TestFixture]
	public class RClipTests
	{
		private static RClip NewClip()
		{
			return new RClip { New = true };
		}

		[Test]
		public void CheckErrorsMakeTheFolderInvalidAndWarningsDoNot()
		{
			var clip = NewClip();

			clip.AddError("ERROR", "0", false, "warning");
			Assert.IsTrue(clip.IsValid);

			clip.AddError("ERROR", "1", true, "sum differs");
			Assert.IsFalse(clip.IsValid);
			Assert.AreEqual("sum differs", clip.Error);

			clip.RemoveError("ERROR");
			Assert.IsTrue(clip.IsValid);
		}

		[Test]
		public void FlagsTellAManualFolderFromARealPaymentOrderOne()
		{
			var clip = NewClip();

			clip.Flags = "1";
			Assert.AreEqual(ClipSource.RealPp, clip.ClipSource);

			clip.ClipSource = ClipSource.Manual;
			Assert.AreEqual("0", clip.Flags);
			Assert.AreEqual(ClipSource.Manual, clip.ClipSource);
		}

		[Test]
		public void StateSetByTheScreensIsReportedAndNeedsSaving()
		{
			var clip = NewClip();

			clip.SetState(RClipStates.Ready);

			Assert.AreEqual(RClipStates.ПодготовленКРасчетам, clip.RState);
			Assert.IsTrue(clip.NeedToSave);
		}
	}
}
