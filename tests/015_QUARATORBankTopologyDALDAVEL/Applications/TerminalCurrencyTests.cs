using System.Data;
using NUnit.Framework;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;

namespace QUARATOR.Tests.BankTopology.Applications
{
	/// <summary>
	/// The currencies the terminal screen edits: a currency read for the terminal is not saved again,
	/// one added and dropped before the save leaves nothing to save, and a saved one taken off the
	/// terminal stays in its list, marked, so that the save deletes it.
	/// </summary>
	[TestFixture]
	public class TerminalCurrencyTests
	{
		private static RTerminalsCurrencyCollection Read(string terminalId, decimal currencyCode)
		{
			var table = new DataTable();
			table.Columns.Add("B67P041", typeof(string));
			table.Columns.Add("B74CURC", typeof(decimal));
			table.Columns.Add("B74CURN", typeof(string));
			table.Columns.Add("B74FCNA", typeof(string));
			table.Columns.Add("B74SCNA", typeof(string));
			table.Rows.Add(terminalId, currencyCode, "RUB", "Российский рубль", "RUB");

			var currencies = new RTerminalsCurrencyCollection(terminalId);
			using (IDataReader reader = table.CreateDataReader())
			{
				reader.Read();
				currencies.Load(reader);
			}
			return currencies;
		}

		[Test]
		public void SavedCurrencyTakenOffTheTerminalIsKeptForItsDeletion()
		{
			RTerminalsCurrencyCollection currencies = Read("T0001", 643m);
			RTerminalCurrency served = currencies[0];
			Assert.AreEqual("T0001", served.TerminalID);
			Assert.AreEqual(643m, served.Currency.ID);
			Assert.IsFalse(currencies.NeedToSave, "a currency read for the terminal is not saved again");

			var added = new RTerminalCurrency { New = true, TerminalID = "T0001", Currency = new RCurrency() };
			currencies.Add(added);
			Assert.IsTrue(currencies.NeedToSave);
			currencies.Remove(added);
			Assert.IsFalse(currencies.NeedToSave, "a currency dropped before the save is not saved");

			served.Deleted = true;
			Assert.IsTrue(currencies.NeedToSave, "the save deletes a saved currency taken off the terminal");
		}
	}
}
