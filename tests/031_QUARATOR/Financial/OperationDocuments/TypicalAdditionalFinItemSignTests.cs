/*
 * Builds a one-row C89 table in memory and loads a sign from it, checking that the stored type
 * code "S" gives the reference-sum type and that the code is kept as read.
 */
using System;
using System.Data;
using NUnit.Framework;
using QUARATOR.Financial.OperationDocuments;

namespace QUARATOR.Tests.Financial.OperationDocuments
{
    /// <summary>
    /// An extra sign of a typical operation document read from its C89 row.
    /// </summary>
    [TestFixture]
    public class TypicalAdditionalFinItemSignTests
    {
        [Test]
        public void ASignWithoutTemplateNumberKeepsItsStoredType()
        {
            var table = new DataTable();
            foreach (string column in new[] { "C89IDTP", "C89UNUM", "C89TYPE", "C89NAME", "C89COMM", "C89FORM", "C89MASK" })
            {
                table.Columns.Add(column);
            }
            // C89UNUM is DBNull, so the row has no template number; the columns were added without
            // a type, so each holds strings.
            table.Rows.Add(7, DBNull.Value, "S", "SUMMA", "", "", "");
            var reader = table.CreateDataReader();
            reader.Read();

            var sign = new RTypicalAdditionalFinItemSign(12m);
            sign.Load(reader);

            Assert.AreEqual(TypicalAdditionalFinItemSignType.RefSumm, sign.SygnType);
            Assert.AreEqual("S", sign._sygnTypeStr);
        }
    }
}
