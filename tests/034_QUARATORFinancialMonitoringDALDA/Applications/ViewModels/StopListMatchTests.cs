/*
 * Tests StopListMatchViewModel and StopListMatchCollection. Marks and remarks live in the static
 * StoplistMatchParametersCache keyed by four numbers of a match, and a view model built from a
 * data row picks them up in its constructor. The collection re-raises a change of one of its items
 * as a Replace at that item's index, and stops listening once the item is removed.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using NUnit.Framework;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Tests.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// The stop-list search screen builds its match rows anew on every read of the list: the user's
	/// marks and remarks are kept by match and come back on the new rows, and a change of a row
	/// reaches the list as the replacement of that row.
	/// </summary>
	[TestFixture]
	public class StopListMatchTests
	{
		/// <summary>
		/// Builds a one-row table with the decimal columns of a match row, leaving the unset ones
		/// DBNull; a null remark is stored as DBNull rather than as a null reference.
		/// </summary>
		private static DataRow Row(decimal stoplistID, decimal memberID, decimal subjectNumber, decimal mask, string remark)
		{
			var table = new DataTable();
			foreach (string column in new[] { "MatchID", "StopListEntryID", "StopListID", "TerroristNumber", "MemberID", "MemberStatus", "MatchStatus", "Mask", "Coefficient" })
				table.Columns.Add(column, typeof(decimal));
			table.Columns.Add("TerroristName", typeof(string));
			table.Columns.Add("Remark", typeof(string));
			DataRow row = table.NewRow();
			row["StopListID"] = stoplistID;
			row["MemberID"] = memberID;
			row["TerroristNumber"] = subjectNumber;
			row["Mask"] = mask;
			row["TerroristName"] = "Subject " + subjectNumber;
			row["Remark"] = (object)remark ?? System.DBNull.Value;
			table.Rows.Add(row);
			return row;
		}

		[SetUp]
		public void ClearMarks()
		{
			// The cache is static, so it is reset before each test to keep marks and the default
			// check state from leaking between tests.
			StoplistMatchParametersCache.Init();
			StoplistMatchParametersCache.DefaultMatchCheckState = false;
		}

		[Test]
		public void RebuiltRowTakesTheMarkAndRemarkOfItsOwnMatchOnly()
		{
			// The key is the same four numbers the first row below is built from; the second row
			// differs only in its mask.
			StoplistMatchParametersCache.setMatchCheck(1, 2, 3, 8, true);
			StoplistMatchParametersCache.setMatchRemark(1, 2, 3, 8, "checked by hand");

			var marked = new StopListMatchViewModel(Row(1, 2, 3, 8, "found by the search"));
			var otherMask = new StopListMatchViewModel(Row(1, 2, 3, 16, "found by the search"));

			// A cached remark takes precedence over the remark stored in the row, and a row with
			// no cached entry keeps its own remark and stays unchecked.
			Assert.IsTrue(marked.Checked);
			Assert.AreEqual("checked by hand", marked.Remark);
			Assert.IsFalse(otherMask.Checked);
			Assert.AreEqual("found by the search", otherMask.Remark);
		}

		[Test]
		public void ChangeOfARowReplacesItInTheListUntilItIsRemoved()
		{
			var first = new StopListMatchViewModel(Row(1, 2, 3, 8, null));
			var second = new StopListMatchViewModel(Row(1, 2, 4, 8, null));
			var list = new StopListMatchCollection(new List<StopListMatchViewModel> { first, second });
			var changes = new List<NotifyCollectionChangedEventArgs>();
			list.CollectionChanged += (sender, e) => changes.Add(e);

			second.Checked = true;

			Assert.AreEqual(1, changes.Count);
			Assert.AreEqual(NotifyCollectionChangedAction.Replace, changes[0].Action);
			Assert.AreSame(second, changes[0].NewItems[0]);
			Assert.AreEqual(1, changes[0].NewStartingIndex);

			// After Remove the collection no longer handles the item's changes, so a later edit
			// raises no event.
			list.Remove(second);
			changes.Clear();
			second.Remark = "no longer listed";
			Assert.AreEqual(0, changes.Count);
		}
	}
}
