/*
 * Exposes three interest-schema values whose getters each call CheckLoad before returning the
 * backing field, and whose setters store the value and then raise a change notification for that
 * property.
 */
using QUARATOR.BankProduct.Product;
using QUARATOR.Common;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
	public class RAvailableInterestSchemaProxy
		: RAvailableInterestSchema
	{
		private string sInterestSchemaName;
		private decimal? nLOVId;
		private decimal nInterestSchemaTypeId;

		/// <summary>
		/// #ctor
		/// </summary>
		public RAvailableInterestSchemaProxy()
		{
		}

		/// <summary>
		/// Only InterestSchemaName has a public setter; LOVId and InterestSchemaTypeId can be
		/// assigned only from inside this class.
		/// </summary>
		[RSavedProperty("t37shnm", "p_sSHNM")]
		public string InterestSchemaName
		{
			get
			{
				CheckLoad();
				return sInterestSchemaName;
			}
			set
			{
				sInterestSchemaName = value;

				// The notification is raised after the field is written, so a listener that reads
				// the property sees the new value.
				NotifyPropertyChanged(() => InterestSchemaName);
			}
		}

		[RSavedProperty("t37lvid", "p_nLVID")]
		public decimal? LOVId
		{
			get
			{
				CheckLoad();
				return nLOVId;
			}
			private set
			{
				nLOVId = value;

				NotifyPropertyChanged(() => LOVId);
			}
		}

		[RSavedProperty("t37type", "p_nTYPE")]
		public decimal InterestSchemaTypeId
		{
			get
			{
				CheckLoad();
				return nInterestSchemaTypeId;
			}
			private set
			{
				nInterestSchemaTypeId = value;

				NotifyPropertyChanged(() => InterestSchemaTypeId);
			}
		}
	}
}
