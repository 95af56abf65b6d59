using System.Data;
using NUnit.Framework;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;

namespace QUARATOR.Tests.Framework.Collection
{
	/// <summary>
	/// The rows of a query: the state its readers follow through a fill, and the rows put into the
	/// table of a copy, as the legal unit screen moves agreements between its two lists.
	/// </summary>
	[TestFixture]
	public class CYDALIXCollectionTests
	{
		[Test]
		public void AFailedQueryIsFillingWhileItRunsAndFilledWithExceptionAfter()
		{
			// With no session open the query fails. (Under Mono the filling process's disposal, which
			// asks WPF for the dispatcher, throws too, after the state is set.)
			var collection = new CYDALIXCollection(new CydaLixQueryExpression("select 1 from dual"));
			RAsyncCollectionState? started = null;
			collection.CollectionFillStarted += (s, e) => started = collection.State;

			Assert.Catch(() => collection.Fill());

			Assert.AreEqual(RAsyncCollectionState.Filling, started);
			Assert.AreEqual(RAsyncCollectionState.FilledWithException, collection.State);
			Assert.IsNotNull(collection.FillException);
		}

		[Test]
		public void RowsAddedToTheTableOfACopyAreItsItemsAndRemovedOnesLeaveIt()
		{
			var table = new DataTable();
			table.Columns.Add("AGID", typeof(decimal));
			table.Columns.Add("FLAG", typeof(int));
			var source = new CYDALIXCollection((IExpression)null) { SourceTable = table };
			var linked = source.Clone(false);
			var unlinked = source.Clone(false);

			DataRow first = linked.ResultTable.Rows.Add(1m, 2);
			DataRow second = linked.ResultTable.Rows.Add(2m, 2);
			unlinked.ResultTable.Rows.Add(second.ItemArray);
			linked.ResultTable.Rows.Remove(second);

			Assert.AreEqual(1, linked.Count);
			Assert.AreSame(first, linked[0].Row);
			Assert.AreEqual(1, unlinked.Count);
			Assert.AreEqual(2m, unlinked[0]["AGID"]);
			Assert.AreEqual(0, source.Count);
		}
	}
}
