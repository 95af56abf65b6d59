/*
 * Loads a typical error from a one-row data table and checks that GetText replaces only the '^' in
 * its template, leaving the braces around it.
 */
using System.Data;
using NUnit.Framework;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.Tests.TypeManager
{
    /// <summary>
    /// A typical error's text is its stored template with each '^' replaced by the next parameter.
    /// </summary>
    [TestFixture]
    public class TypicalErrorTextTests
    {
        [Test]
        public void TemplateBracesStayInTheText()
        {
            DataTable table = new DataTable();
            foreach (string column in new[] { "T99ECOD", "T99EPAT", "T99ECOM", "T99EGRD" })
                table.Columns.Add(column);
            table.Rows.Add("E1", "Счет {^} не найден", "", "");

            RTypicalError error = new RTypicalError("E1");
            using (IDataReader reader = table.CreateDataReader())
            {
                // A data reader starts before its first row, so Read positions it on the only row
                // before Load.
                reader.Read();
                error.Load(reader);
            }

            // The template "Счет {^} не найден" with parameter "40702" gives "Счет {40702} не
            // найден".
            Assert.AreEqual("Счет {40702} не найден", error.GetText("40702"));
        }
    }
}
