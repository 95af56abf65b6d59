using System;
using System.Data;
using NUnit.Framework;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Tests.BankTopology
{
	/// <summary>
	/// A currency row of a terminal or of a terminal type that cannot be read (here the currency code
	/// or the exponent is empty) stops the load instead of leaving a half-filled row in the list,
	/// where it would later be saved.
	/// </summary>
	[TestFixture]
	public class TerminalCurrencyRowTests
	{
		private static IDataReader Row(string[] names, params object[] values)
		{
			DataTable table = new DataTable();
			foreach (string name in names)
				table.Columns.Add(name, typeof(object));
			table.Rows.Add(values);
			IDataReader reader = table.CreateDataReader();
			reader.Read();
			return reader;
		}

		[Test]
		public void TerminalTypeExponentWithoutValueIsNotKept()
		{
			RTerminalsExpCurrencyCollection exponents = new RTerminalsExpCurrencyCollection(3m);

			Assert.Catch(() => exponents.Load(Row(new[] { "B71TRTC", "B71EXPC", "B74CURC", "B74CURN" }, 3m, DBNull.Value, 643m, "RUB")));
			Assert.AreEqual(0, exponents.Count);
		}

		[Test]
		public void TerminalCurrencyWithoutCodeIsNotKept()
		{
			RTerminalsCurrencyCollection currencies = new RTerminalsCurrencyCollection("T0001");

			Assert.Catch(() => currencies.Load(Row(new[] { "B67P041", "B74CURC", "B74CURN" }, "T0001", DBNull.Value, "RUB")));
			Assert.AreEqual(0, currencies.Count);
		}
	}
}
