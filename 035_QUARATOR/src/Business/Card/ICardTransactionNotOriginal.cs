using System;
using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Card
{
	/// <summary>
	/// Extension for non-original transactions such as chargebacks and reversals, carrying the
	/// original transaction's identifying data.
	/// </summary>
	public interface ICardTransactionNotOriginal
        : IBaseObject
	{
		#region Properties

		/// <summary>
		/// InitialProperty of STATE_REFERENCE
		/// </summary>		
		decimal StateRefference
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of ORIGINAL_STAN
		/// </summary>		
		int? OriginalSTAN
		{
			// The Original* members identify the earlier transaction; all are nullable, so
			// matching must cope with missing parts.
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of ORIGINAL_TRAN_DATE
		/// </summary>		
		DateTime? OriginalTrDateTime
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of ORIGINAL_AUTH_NUM
		/// </summary>		
		decimal? OriginalAID
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of ORIGINAL_MTID
		/// </summary>		
		int? OriginalMTID
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of ORIGINAL_REASON_CODE
		/// </summary>		
		int? OriginalChargReason
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of ORIGINAL_RECON_DATE
		/// </summary>		
		DateTime? OriginalDateReconci
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of AMOUNTS_ORIG_TR
		/// </summary>		
		ISum AmountsOriginalTr
		{
			// Two original amounts: one for the transaction and one for reconciliation, the latter
			// paired with OriginalCurrCodeRec.
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of AMOUNTS_ORIG_REC
		/// </summary>		
		ISum AmountsOriginalRec
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of ORIGINAL_RECON_CC
		/// </summary>		
		ICurrency OriginalCurrCodeRec
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of TRANSACT_DESTIN_ID
		/// </summary>		
		decimal? TransactDestinId
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of REASON_CODE
		/// </summary>		
		int? ReasonCode
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of DOC_INDICATOR
		/// </summary>		
		char? DocIndicator
		{
			// Nullable char: null means no indicator and differs from any character value.
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of DOC_FLAG
		/// </summary>		
		int? DocFlag
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of MESS_TEXT_BLOCK
		/// </summary>		
		string MessTextBlock
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of ORIG_ACCOUNT_NUM
		/// </summary>		
		string OrigAccountNum
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of FEE_REASON_CODE
		/// </summary>		
		string FeeReasonCode
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of FEE_REF_DATE
		/// </summary>		
		DateTime? FeeRefDate
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of REFER_DATA
		/// </summary>		
		string ReferData
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of CARD_ISS_REF_NUM
		/// </summary>		
		decimal? CardIssRefNum
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of FEE_REF_NUM
		/// </summary>		
		decimal? FeeRefNum
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of MASTER_COM_DATA
		/// </summary>		
		string MasterComData
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of REC_STATUS_CODE
		/// </summary>		
		int? RecStateCode
		{
			get;
			set;
		}
		#endregion // Properties
	}
}
