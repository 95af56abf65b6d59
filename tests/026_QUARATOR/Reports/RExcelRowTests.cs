/*
 * Checks RExcelRow.FilterCollectionByCondition, which keeps the rows for which a condition over
 * their column values is true. Column names match regardless of case and IsLike applies a pattern.
 * Quotes inside values do not break the expression, decimals are compared correctly under a comma
 * culture, and a non-boolean condition throws RParseExpection.
 */
using System.Data;
using System.Linq;
using NUnit.Framework;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Reports;

namespace QUARATOR.Tests.Reports
{
    /// <summary>
    /// The condition of an Excel template row ("{Field &lt;condition&gt;}"): the rows of the report's
    /// result whose values make the JavaScript condition true are the ones the row is repeated for.
    /// </summary>
    [TestFixture]
    public class RExcelRowTests
    {
        /// <summary>
        /// Builds a four-row collection. SourceTable takes the empty schema from Clone before the
        /// rows are imported.
        /// </summary>
        private static CYDALIXCollection Rows()
        {
            DataTable table = new DataTable();
            table.Columns.Add("NAME", typeof(string));
            table.Columns.Add("SUM", typeof(int));
            CYDALIXCollection collection = new CYDALIXCollection((IExpression)null);
            collection.SourceTable = table.Clone();
            table.Rows.Add("Иванов", 15);
            table.Rows.Add("Петров", 20);
            table.Rows.Add("Иванова", 5);
            table.Rows.Add("O'Brien", 30);
            foreach (DataRow row in table.Rows)
                collection.ImportRow(row);
            return collection;
        }

        [Test]
        public void RowsAreKeptWhereTheConditionOnTheirValuesIsTrue()
        {
            // Only one row has SUM above 10 and a NAME matching the prefix pattern. The other row
            // matching the prefix has SUM 5 and is dropped.
            var kept = RExcelRow.FilterCollectionByCondition(Rows(), "sum > 10 && IsLike(Name, '^Иван')");

            CollectionAssert.AreEqual(new[] { "Иванов" }, kept.Select(r => (string)r.Row["NAME"]));
        }

        [Test]
        public void AQuoteInAValueStaysInsideItsString()
        {
            // The apostrophe in the value must not end the string in the condition; only the row
            // with SUM 30 matches.
            var kept = RExcelRow.FilterCollectionByCondition(Rows(), "NAME == \"O'Brien\"");

            CollectionAssert.AreEqual(new[] { 30 }, kept.Select(r => (int)r.Row["SUM"]));
        }

        [Test]
        [SetCulture("ru-RU")]
        public void AFractionalValueWrittenWithADecimalCommaIsComparedWhole()
        {
            DataTable table = new DataTable();
            table.Columns.Add("RATE", typeof(decimal));
            CYDALIXCollection collection = new CYDALIXCollection((IExpression)null);
            collection.SourceTable = table.Clone();
            table.Rows.Add(12.5m);
            table.Rows.Add(0.5m);
            foreach (DataRow row in table.Rows)
                collection.ImportRow(row);

            // Under ru-RU the value 12.5 is written as 12,5, and it must still be compared as
            // 12.5. So only that row passes, and 0.5 does not.
            var kept = RExcelRow.FilterCollectionByCondition(collection, "RATE > 10");

            CollectionAssert.AreEqual(new[] { 12.5m }, kept.Select(r => (decimal)r.Row["RATE"]));
        }

        [Test]
        public void AConditionThatIsNotTrueOrFalseIsAParseError()
        {
            // SUM + 1 yields a number, so the condition is rejected with a message saying it must
            // return a boolean value.
            var error = Assert.Throws<RParseExpection>(() => RExcelRow.FilterCollectionByCondition(Rows(), "SUM + 1"));

            StringAssert.Contains("должно возвращать логическое значение", error.Message);
        }
    }
}
