using System;
using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Card
{
	/// <summary>
	/// Detailed position record. Its members repeat those of
	/// ICardTransactionFormedDetailedPosition; change both contracts together.
	/// </summary>
	public interface ICardTransactionDetailedPosition
        : IBaseObject
	{
		#region Properties

		/// <summary>
		/// InitialProperty of DETAILED_POSITIONS_ID
		/// </summary>		
		decimal DetailedPositionsId
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of DETAILED_POSITION_TYPE
		/// </summary>		
		int? DetailPositionType
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of STATE_CODE
		/// </summary>		
		int? StateCode
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of SETTLEMENT_GROUP_ID
		/// </summary>		
		string SettlementGroupId
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of CONVERSION_RATE
		/// </summary>		
		decimal? ConversionRate
		{
			// Nullable rate: a missing conversion is null, not zero, so test for null before
			// multiplying.
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of CONVERSION_DATE
		/// </summary>		
		DateTime? ConversionDate
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of CONVRESIDENTRATE
		/// </summary>		
		decimal? ConversionResidentRate
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of VALUE_DATE
		/// </summary>		
		DateTime? ValueDate
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of TRANZACTION_AMOUNT
		/// </summary>		
		ISum TranzactionAmount
		{
			// The amount properties are ISum, so their values are objects and may be null.
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of DETAIL_PAYMENT_AMOUNT
		/// </summary>		
		ISum DetailPaymtntAmount
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of PROCESSING_FEE_AMOUNT
		/// </summary>		
		ISum ProcessingFeeAmount
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of REIMBURSMENT_FEE_AMOUNT
		/// </summary>		
		ISum ReimbursmentFeeAmount
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of CONVERSION_FEE_AMOUNT
		/// </summary>		
		ISum ConversionFeeAmount
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of P094
		/// </summary>		
		decimal? P094
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of P093
		/// </summary>		
		decimal? P093
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of ESH9
		/// </summary>		
		string ESH9
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of RECONCILIATION_DATE
		/// </summary>		
		DateTime? ReconciliationDate
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of RECONCILIATION_INDICATOR
		/// </summary>		
		int? ReconciliationIndicator
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of BATCH_TXNS_NUMBER
		/// </summary>		
		int? BatchTxnsNumber
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of MEMBER_ID
		/// </summary>		
		decimal? MemberId
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of P012
		/// </summary>		
		DateTime? P012
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of P011
		/// </summary>		
		int? P011
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of P049
		/// </summary>		
		ICurrency P049
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of CCPM
		/// </summary>		
		ICurrency CCPM
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of RCUR
		/// </summary>		
		ICurrency RCUR
		{
			get;
			set;
		}
		#endregion // Properties
	}
}
