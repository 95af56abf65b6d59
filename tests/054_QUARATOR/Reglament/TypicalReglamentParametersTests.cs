using System;
using System.Data;
using NUnit.Framework;
using QUARATOR.Business.TypeManager.Reglament;
using QUARATOR.Core;

namespace QUARATOR.Tests.Reglament
{
    /// <summary>
    /// A typical reglament keeps its parameter values as one stored text, read back on load.
    /// </summary>
    [TestFixture]
    public class TypicalReglamentParametersTests
    {
        [Test]
        public void StoredParameterValuesAreReadOnLoad()
        {
            DataTable table = new DataTable();
            foreach (string column in new[] { "T16PFID", "T16OBTP", "T16NAME", "T16TYPE", "T16OPTP", "T16FLAG", "T16REPT", "T16SCDE", "T16SQLQ", "T16COND", "T16EVEN" })
                table.Columns.Add(column, typeof(object));
            // The text as the reglament writes it: name¤value¤ for each parameter.
            table.Rows.Add(5m, (long)RObjectStandardTypes.TypicalReglament, "Закрытие дня", (int)ReglamentType.TypicalReglament,
                DBNull.Value, 0, 0, 0, "nSUMM¤100¤sCODE¤A1¤", "1 = 1", DBNull.Value);

            RTypicalReglament reglament = new RTypicalReglament();
            using (DataTableReader reader = table.CreateDataReader())
            {
                reader.Read();
                reglament.Load(reader);
            }

            Assert.AreEqual(2, reglament.Parameters.Count);
            Assert.AreEqual("sCODE", reglament.Parameters[1].Name);
            Assert.AreEqual("A1", reglament.Parameters[1].Value);
        }
    }
}
