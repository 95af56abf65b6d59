namespace QUARATOR.Business.External_System.Service
{
	using System;
	using System.Data;
	using QUARATOR.Business.Money;
	using QUARATOR.Common;

	/// <summary>
	/// One fee option for a dual-currency remittance, a row of the fee calculation fetch: the sums
	/// to send and to pay out, the fee, the provider's service code and whether the option is for an
	/// addressed transfer (null: for both kinds).
	/// </summary>
	public class RDualCurrencyRemittanceCalculateFeeSumm : RBaseObject
	{
		public ISum SendSumm { get; set; }

		public ISum PaySumm { get; set; }

		public ISum FeeSumm { get; set; }

		public string ServiceCode { get; set; }

		public bool? IsAddressed { get; set; }

		protected override void VirtLoad(IDataRecord rec)
		{
			SendSumm = ReadSum(rec, "SEND_AMOUNT", "SEND_CURRENCY");
			PaySumm = ReadSum(rec, "PAY_AMOUNT", "PAY_CURRENCY");
			FeeSumm = ReadSum(rec, "FEE_AMOUNT", "FEE_CURRENCY");
			ServiceCode = Convert.ToString(Value(rec, "SERVICE_CODE"));
			object addressed = Value(rec, "IS_ADDRESSED");
			IsAddressed = addressed == null ? (bool?)null : Convert.ToDecimal(addressed) != 0;
		}

		private static RSum ReadSum(IDataRecord rec, string amountColumn, string currencyColumn)
		{
			object currency = Value(rec, currencyColumn);
			RSum sum = new RSum(currency == null ? null : RCurrency.GetCurrency(Convert.ToDecimal(currency)));
			object amount = Value(rec, amountColumn);
			sum.Amount = amount == null ? (decimal?)null : Convert.ToDecimal(amount);
			return sum;
		}

		private static object Value(IDataRecord rec, string column)
		{
			for (int i = 0; i < rec.FieldCount; i++)
			{
				if (string.Equals(rec.GetName(i), column, StringComparison.OrdinalIgnoreCase))
				{
					return rec.IsDBNull(i) ? null : rec.GetValue(i);
				}
			}
			return null;
		}
	}
}
