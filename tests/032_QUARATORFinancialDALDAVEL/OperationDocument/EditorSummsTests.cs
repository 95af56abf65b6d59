using System;
using System.Data;
using NUnit.Framework;
using QUARATOR.Financial.OperationDocuments;

namespace QUARATOR.Tests.Financial.OperationDocument
{
	/// <summary>
	/// The operation document editor lists the sums of a document in two lists, coefficients and
	/// true sums, by what each sum's row says, and offers the formula check only for a sum that has
	/// a formula.
	/// </summary>
	[TestFixture]
	public class EditorSummsTests
	{
		private static RFinSumm LoadSumm(object formula, object currencyMethod)
		{
			DataTable table = new DataTable();
			foreach (string column in new[] { "T60ASID", "T60SMNM", "T60SMAS", "T60TRID", "T60CTID", "T60SMFR", "T60CRMT" })
				table.Columns.Add(column, typeof(object));
			table.Rows.Add(7m, "RATE", DBNull.Value, DBNull.Value, DBNull.Value, formula, currencyMethod);
			using (DataTableReader reader = table.CreateDataReader())
			{
				reader.Read();
				RFinSumm summ = new RFinSumm(null);
				summ.Load(reader);
				return summ;
			}
		}

		[Test]
		public void OnlyASumWhoseCurrencyIsTheCoefficientMethodIsACoefficient()
		{
			RFinSumm coefficient = LoadSumm("1.5", (decimal)RSummCurrencyCalculationMethod.Coefficient);
			Assert.IsTrue(coefficient.IsСoefficient);
			Assert.AreEqual("1.5", coefficient.SummFormul);

			Assert.IsFalse(LoadSumm("A+B", (decimal)RSummCurrencyCalculationMethod.AccountCurrency).IsСoefficient);
			// A sum stored with no currency method is a true sum, and without a formula it has none.
			RFinSumm plain = LoadSumm(DBNull.Value, DBNull.Value);
			Assert.IsFalse(plain.IsСoefficient);
			Assert.IsNull(plain.SummFormul);
		}
	}
}
