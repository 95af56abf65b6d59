using System;
using System.Data;
using System.Reflection;
using NUnit.Framework;
using QUARATOR.Business.Document;
using QUARATOR.Business.Money;
using QUARATOR.Core;

namespace QUARATOR.Tests.Business.Document
{
	/// <summary>
	/// A bankruptcy case read from the bank needs saving, so its editor's OK is enabled, once a
	/// detail typed on the screen or its debit limit is changed.
	/// </summary>
	[TestFixture]
	public class RBankruptcyCaseTests
	{
		// The resident currency of the limit comes from the bank's settings; here it is given.
		private static readonly FieldInfo ResidentCurrency =
			typeof(RCurrencyManager).GetField("m_ResidentCurrency", BindingFlags.Static | BindingFlags.NonPublic);

		private static RBankruptcyCase Loaded()
		{
			DataTable table = new DataTable();
			foreach (string column in new[] { "N42DOID", "N42OBTP", "N42SCDE", "N42DOCN", "N42FLAG", "N42DOCD", "N80SDPT", "N42DTST",
				"N42MBID", "N42MBST", "N80BAID", "N42DOBR", "N42DOCA", "N42COMM", "N80SSUM" })
				table.Columns.Add(column, typeof(object));
			table.Rows.Add(5m, (decimal)RObjectStandardTypes.BankruptcyCase, 0m, "Дело", "00110000", "А40-1/2024", "АС г. Москвы",
				new DateTime(2024, 3, 1), DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, 100000m);
			using (DataTableReader reader = table.CreateDataReader())
			{
				reader.Read();
				RBankruptcyCase bankruptcyCase = new RBankruptcyCase(5m);
				bankruptcyCase.Load(reader);
				return bankruptcyCase;
			}
		}

		[Test]
		public void ADetailOrTheLimitEditedMakesTheCaseNeedSaving()
		{
			ResidentCurrency.SetValue(null, new RCurrency { New = true, CRCF = 0.01m });
			try
			{
				RBankruptcyCase edited = Loaded();
				Assert.IsFalse(edited.NeedToSave);
				edited.Court = "АС Московской области";
				Assert.IsTrue(edited.NeedToSave);

				RBankruptcyCase limited = Loaded();
				limited.DebitTransactionLimitAmount.Amount = 500m;
				Assert.IsTrue(limited.NeedToSave);
			}
			finally
			{
				ResidentCurrency.SetValue(null, null);
			}
		}
	}
}
