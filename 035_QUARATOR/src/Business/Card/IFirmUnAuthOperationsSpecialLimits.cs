using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Card
{
	/// <summary>
	/// Floor limit per firm, payment system and business code.
	/// </summary>
	public interface IFirmUnAuthOperationsSpecialLimits
        : IBaseObject
	{
		#region Properties

		/// <summary>
		/// InitialProperty of MERCHANT_BRANCH_CODE
		/// </summary>		
		decimal? MerchantBranchCode
		{
			get;
			set;
		}

		/// <summary>
		/// InitialProperty of PAYMENT_SYSTEM
		/// </summary>		
		string PaymentSystemFlag
		{
			get;
			set;
		}

		/// <summary>
		/// InitialProperty of FLOOR_LIMIT
		/// </summary>		
		decimal? FloorLimitAmount
		{
			// Amount and currency code are separate nullable values; either may be missing.
			get;
			set;
		}

		/// <summary>
		/// InitialProperty of CURR_CODE
		/// </summary>		
		decimal? FloorLimitCurrency
		{
			get;
			set;
		}

		/// <summary>
		/// InitialProperty of CARD_ACC_BUSINESS_CODE
		/// </summary>		
		int? CardAccBusinessCode
		{
			get;
			set;
		}
		#endregion // Properties
	}
}
