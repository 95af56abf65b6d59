using System;
using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core;
using QUARATOR.Core.DocBase.Library;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Card
{
	/// <summary>
	/// Reason code entry.
	/// </summary>
	public interface IReasonCode
        : IBaseObject
	{
		#region Properties

		/// <summary>
		/// InitialProperty of REASON_CODE
		/// </summary>		
		int ReasonCode
		{
			// ReasonCode and ReasonMessageType are non-nullable ints, so unset values read as
			// zero.
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of R_MESS_TYPE
		/// </summary>		
		int ReasonMessageType
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of PAY_SYSTEM_ID
		/// </summary>		
		string PaymentSystemCode
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of PROCESS_CLASS_CODE
		/// </summary>		
		string CardProgramCode
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of SERV_IND
		/// </summary>		
		string ServiceIndicators
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of R_DESCR_RUS
		/// </summary>		
		string DescriptionCRC
		{
			// Russian description, per the R_DESCR_RUS column.
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of R_DESCR_ENG
		/// </summary>		
		string DescriptionCRCE
		{
			// English description, per the R_DESCR_ENG column.
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of TIME_CONDITION
		/// </summary>		
		int? TimeCondition
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of FLAGS
		/// </summary>		
		string Flags
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of DEBET_CREDIT_FLAG
		/// </summary>		
		string DebitOrCreditFlag
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of RETRIEVAL_FLAG
		/// </summary>		
		int RetrievalFlag
		{
			// int, not bool, so values beyond zero and one are possible.
			get;
			set;
		}
		#endregion // Properties
	}
}
