namespace QUARATOR.Business.External_System.Service
{
	using System.Collections.Generic;
	using QUARATOR.Common;

	/// <summary>
	/// Fee options of a dual-currency remittance, read by the adapter that the fee service sets.
	/// </summary>
	public class RDualCurrencyRemittanceCalculateFeeSummCollection : RBaseObjectCollection<RDualCurrencyRemittanceCalculateFeeSumm>
	{
		public RDualCurrencyRemittanceCalculateFeeSummCollection()
		{
		}

		public RDualCurrencyRemittanceCalculateFeeSummCollection(IEnumerable<RDualCurrencyRemittanceCalculateFeeSumm> items)
			: base(items)
		{
		}
	}
}
