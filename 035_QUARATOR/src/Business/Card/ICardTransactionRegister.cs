using System;
using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core;
using QUARATOR.Business.Money;
using QUARATOR.Core.Security;
using QUARATOR.Business.Core.AdditionalInfo;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Transaction register, or batch, contract with batch totals and messages.
    /// </summary>
    public interface ICardTransactionRegister
        : IObject
    {
        #region Properties

        #region ProcessCenter

        /// <summary>
        /// InitialProperty of MERCHANT_BRANCH_CODE
        /// </summary>		
        decimal? MerchantBranchCode
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of TOTAL_AMOUNT_CC
        /// </summary>		
        ICurrency SumCurency
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of TOTAL_AMOUNT
        /// </summary>		
        decimal? BatchAmount
        {
            // Amount is a raw decimal, with its currency held separately in SumCurency.
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of CLEAR_DATE
        /// </summary>		
        DateTime? DateCapture
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of BATCH_STATE_CODE
        /// </summary>		
        decimal BatchStatusCode
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of TR_FEE_AMOUNT
        /// </summary>		
        decimal? BatchTrCardChrgAmnt
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of MERCHANT_BATCH_TYPE
        /// </summary>		
        decimal? MerchantBatchType
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of OPER_ID
        /// </summary>		
        decimal? OperatorId
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of MTID
        /// </summary>		
        decimal MTID
        {
            // Read-only and non-nullable, unlike MTID in the other records.
            get;
        }

        /// <summary>
        /// InitialProperty of PRES_DATE
        /// </summary>		
        DateTime? PresentmentDate
        {
            get;
            set;
        }


        /// <summary>
        /// InitialProperty of PACK_FORM_SUM
        /// </summary>		
        ISum PacketSumm
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of FILE_ID
        /// </summary>		
        decimal? FileReceiveID
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of TOTAL_COUNT
        /// </summary>		
        int? BatchTxnsNumber
        {
            // Read-only counts: total from the batch header versus register transactions; the two
            // may differ.
            get;
        }

        /// <summary>
        /// InitialProperty of TR_COUNT
        /// </summary>		
        int? RegisterTxnsNumber
        {
            get;
        }
        #endregion


        /// <summary>
        /// InitialProperty of MESSAGE_BLOCK_ID
        /// </summary>		
        ICardTransactionRegisterMessagesCollection Messages
        {
            // Getter only; messages are changed through the collection.
            get;
        }

        #endregion // Properties
    }
}
