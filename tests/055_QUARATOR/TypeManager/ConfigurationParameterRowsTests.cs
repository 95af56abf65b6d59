using System;
using System.Data;
using System.Linq;
using NUnit.Framework;
using QUARATOR.Collection;

namespace QUARATOR.Tests.TypeManager
{
    /// <summary>
    /// The configuration parameter forms read the rows of a constant type as the user collection
    /// reads them: the numeric key (0 where the row has none), the string key, and the long and
    /// short descriptions apart from each other.
    /// </summary>
    [TestFixture]
    public class ConfigurationParameterRowsTests
    {
        [Test]
        public void RowsKeepTheirKeysAndDescriptions()
        {
            var table = new DataTable();
            table.Columns.Add("T81CNMK", typeof(decimal));
            table.Columns.Add("T81CSTK", typeof(string));
            table.Columns.Add("T81CLDS", typeof(string));
            table.Columns.Add("T81CSDS", typeof(string));
            table.Rows.Add(5m, "", "Пять", "5");
            table.Rows.Add(DBNull.Value, "PARAM", "Значение параметра", "Кратко");

            var rows = new RUserCollection(false);
            rows.Load(table.CreateDataReader());

            var byString = rows.OfType<RStandardCollectionItem>().Single(row => row.ID == 0 && row.StringID == "PARAM");
            Assert.AreEqual("Значение параметра", byString.Name);
            Assert.AreEqual("Кратко", byString.ShortName);
            var byNumber = rows.OfType<RStandardCollectionItem>().Single(row => row.ID == 5 && row.StringID == "");
            Assert.AreEqual("Пять", byNumber.Name);
        }
    }
}
