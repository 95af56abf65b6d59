using System;
using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Card
{
	/// <summary>
	/// Clearing cycle record, tied to a transaction through StateRefference.
	/// </summary>
	public interface ICardTransactionClearinngCycle
        : IBaseObject
	{
		#region Properties

		/// <summary>
		/// InitialProperty of CICLE_ID
		/// </summary>		
		decimal CicleId
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of STATE_REFERENCE
		/// </summary>		
		decimal StateRefference
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of TYPE_REFERENCE
		/// </summary>		
		int? TypeRefference
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of ACQ_REF_DATA
		/// </summary>		
		string AcqRefData
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of MTID
		/// </summary>		
		int MTID
		{
			// Non-nullable, so an unset value reads as zero rather than null.
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of FUNC_CODE
		/// </summary>		
		int FuncCode
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of TR_DATE_TIME
		/// </summary>		
		DateTime? TrDateTime
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of CONTROL_DATE
		/// </summary>		
		DateTime? ControlDate
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of PAYMENT_AMOUNT
		/// </summary>		
		ISum PaymentAmount
		{
			// Amount and currency are separate properties; set both together.
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of PAYMENT_CURR
		/// </summary>		
		ICurrency PaymentCurr
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of TEXT_MESSAGE
		/// </summary>		
		string TextMessage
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
		#endregion // Properties
	}
}
