/*
 * Checks that RSimpleAccount.Load fills the account from one row of the account list. This
 * includes a display name joined from two columns and a start date that may be DBNull.
 */
using System;
using System.Data;
using NUnit.Framework;
using QUARATOR.BankTopology.DALDAVEL.Presentation;

namespace QUARATOR.Tests.BankTopology.Presentation
{
	/// <summary>
	/// An account of the department accounts screen, loaded from a row of the department's account
	/// list.
	/// </summary>
	[TestFixture]
	public class RSimpleAccountTests
	{
		/// <summary>
		/// All 18 columns are typed object, so each value keeps its own type. Only the last column,
		/// N67STCD, varies between calls, and the returned reader is already on the row.
		/// </summary>
		private static IDataReader Row(object startDate)
		{
			DataTable table = new DataTable();
			string[] names = { "N67ACNC", "N67ACCN", "N67COAC", "N67ACGN", "N66MBST", "N66ACNM", "N66DSAG", "N67ACRC", "B74CURN",
				"N67SANM", "svACCN", "t53sads", "N67MBST", "T80CLDS", "N67SBCD", "T70BNNM", "N67AHCD", "N67STCD" };
			foreach (string name in names)
				table.Columns.Add(name, typeof(object));
			table.Rows.Add(15m, "40702810000000000015", "Settlement", 7m, 2m, "40702", "Organisations", 643m, "RUB",
				DBNull.Value, "", "", 31m, "Owner", DBNull.Value, "", "M1", startDate);
			IDataReader reader = table.CreateDataReader();
			reader.Read();
			return reader;
		}

		[Test]
		public void LoadsTheAccountFromItsRow()
		{
			RSimpleAccount account = new RSimpleAccount();

			account.Load(Row(DBNull.Value));

			Assert.AreEqual(15m, account.ID);
			Assert.AreEqual("40702810000000000015", account.Name);
			Assert.AreEqual(7m, account.ACGN);
			// Built from N66ACNM ('40702') and N66DSAG ('Organisations') with ' - ' between them.
			Assert.AreEqual("40702 - Organisations", account.AcgnDisplayName);
			Assert.AreEqual("RUB", account.CurrencyName);
			Assert.AreEqual(31m, account.MbstId);
			Assert.AreEqual("Owner", account.MbstName);
			Assert.IsNull(account.BeginDate, "a missing start date stays empty");
		}
	}
}
