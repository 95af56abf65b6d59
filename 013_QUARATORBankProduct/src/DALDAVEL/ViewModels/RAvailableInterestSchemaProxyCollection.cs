/*
 * Holds a list of RAvailableInterestSchemaProxy items described by a read-collection attribute,
 * along with three filter values that are set once in the constructor and tagged as service
 * parameters.
 */
using System;

using QUARATOR.BankProduct.Product;
using QUARATOR.Common;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
	[RReadCollection("PRODUCT.InterestSchemaProxy_GetListCRS", AutoAddErrorParam = false, Method = RReadMethod.Default)]
	public class RAvailableInterestSchemaProxyCollection
		: RBaseObjectCollection<RAvailableInterestSchemaProxy>
	{
		private decimal nTYPE;
		private decimal? nBACP;
		private decimal? nCTID;

		/// <summary>
		/// Type is required, while BACP and CTID accept null; all three setters are private, so the
		/// filters cannot change after construction.
		/// </summary>
		public RAvailableInterestSchemaProxyCollection(decimal p_nTYPE, decimal? p_nBACP, decimal? p_nCTID)
		{
			Type = p_nTYPE;
			BACP = p_nBACP;
			CTID = p_nCTID;
		}

		[RServiceProperty("p_nTYPE")]
		public decimal Type
		{
			get
			{
				return nTYPE;
			}
			private set
			{
				nTYPE = value;
			}
		}

		[RServiceProperty("p_nBACP")]
		public decimal? BACP
		{
			get
			{
				return nBACP;
			}
			private set
			{
				nBACP = value;
			}
		}

		[RServiceProperty("p_nCTID")]
		public decimal? CTID
		{
			get
			{
				return nCTID;
			}
			private set
			{
				nCTID = value;
			}
		}
	}
}
