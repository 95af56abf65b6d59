/*
 * Checks TreeCardRExport.DivCollection and GetFileNameColumn. Rows are split into one group per
 * file-name value. When there is no file-name column, division stops and the reason is written to
 * the progress.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NUnit.Framework;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Reports;

namespace QUARATOR.Tests.Reports
{
    /// <summary>
    /// Division of a report's result into files, as the Excel, Word, OpenOffice and Crystal
    /// exports do it: one file a value of the file-name column.
    /// </summary>
    [TestFixture]
    public class TreeCardRExportTests
    {
        [Test]
        public void RowsAreGroupedByFileNameInTheOrderTheNamesFirstCome()
        {
            DataTable table = new DataTable();
            table.Columns.Add("FILE_NAME", typeof(string));
            table.Columns.Add("SUM", typeof(int));
            CYDALIXCollection collection = new CYDALIXCollection((IExpression)null);
            collection.SourceTable = table.Clone();
            table.Rows.Add("north", 1);
            table.Rows.Add("south", 2);
            table.Rows.Add("north", 3);
            // A null file name forms a group of its own, listed under an empty name.
            table.Rows.Add(null, 4);
            foreach (DataRow row in table.Rows)
                collection.ImportRow(row);

            List<string> names = new List<string>();
            var groups = TreeCardRExport.DivCollection(collection, "FILE_NAME", ref names);

            // Names keep the order in which they first appear, so north comes first even though
            // its rows are not adjacent. groups[i] holds the rows of names[i].
            CollectionAssert.AreEqual(new[] { "north", "south", "" }, names);
            Assert.AreEqual(names.Count, groups.Count);
            CollectionAssert.AreEqual(new[] { 1, 3 }, groups[0].Select(r => (int)r.Row["SUM"]));
            CollectionAssert.AreEqual(new[] { 4 }, groups[2].Select(r => (int)r.Row["SUM"]));
        }

        [Test]
        public void WithoutAFileNameColumnNothingIsDividedAndTheProgressSaysWhy()
        {
            ProgressRefl progress = new ProgressRefl(null);
            string column;

            // With no column to divide by, GetFileNameColumn returns false and writes the reason
            // into the progress description without marking it as an error.
            Assert.IsFalse(TreeCardRExport.GetFileNameColumn(null, out column, progress, new DataTable().Columns));
            StringAssert.Contains("колонка деления на файлы", progress.ProgressDescr);
            Assert.IsFalse(progress.Error);
        }
    }
}
