using System;
using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Business.Money;
using QUARATOR.Core.Security;
using QUARATOR.Business.Core.AdditionalInfo;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Rejected transaction received from a file. Most members are read-only; only SCDE, PRCF,
    /// OPID, PRCD and OriginalCardTransactionID are settable.
    /// </summary>
    public interface ICardTransactionReceivedReject
        : IObject
    {
        #region Properties
        /// <summary>
        /// InitialProperty of AMOUNTS_TRAN
        /// </summary>		
        ISum TransactionSum
        {
            get;
        }

        /// <summary>
        /// InitialProperty of TERMINAL_ID
        /// </summary>		
        string P041
        {
            get;
        }

        /// <summary>
        /// InitialProperty of DOC_NUM
        /// </summary>		
        string P002
        {
            get;
        }

        /// <summary>
        /// InitialProperty of TRANS_DATE
        /// </summary>		
        DateTime? P012
        {
            get;
        }

        /// <summary>
        /// InitialProperty of AUTH_NUM
        /// </summary>		
        decimal? P011
        {
            // Typed decimal here while the payment record's P011 is int; convert explicitly
            // between them.
            get;
        }

        /// <summary>
        /// InitialProperty of APP_CODE
        /// </summary>		
        string P038
        {
            get;
        }

        /// <summary>
        /// InitialProperty of SETL_REF_NUM
        /// </summary>		
        string ESH9
        {
            get;
        }

        /// <summary>
        /// InitialProperty of PROC_CODE
        /// </summary>		
        decimal? P003
        {
            get;
        }

        /// <summary>
        /// InitialProperty of TR_CODE
        /// </summary>		
        decimal? MTID
        {
            // decimal here but int in the clearing and payment records; conversions must narrow
            // explicitly.
            get;
        }

        /// <summary>
        /// InitialProperty of SETL_CODE_CC_TR
        /// </summary>		
        decimal? P024
        {
            get;
        }

        /// <summary>
        /// InitialProperty of SETL_ORG
        /// </summary>		
        decimal? MBID
        {
            get;
        }

        /// <summary>
        /// InitialProperty of MESS_NUM
        /// </summary>		
        decimal? P071
        {
            get;
        }

        /// <summary>
        /// InitialProperty of CNV_RATE_SETL
        /// </summary>		
        decimal? P094
        {
            get;
        }

        /// <summary>
        /// InitialProperty of CNV_RATE_BILLING
        /// </summary>		
        decimal? P093
        {
            get;
        }

        /// <summary>
        /// InitialProperty of CNV_DATE_GMT
        /// </summary>		
        DateTime? P028
        {
            get;
        }

        /// <summary>
        /// InitialProperty of SETL_INTFEE_CC
        /// </summary>		
        decimal? P029
        {
            get;
        }

        /// <summary>
        /// InitialProperty of CURR_CODE
        /// </summary>		
        decimal SCDE
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of PROCESS_CENTER_ID
        /// </summary>		
        decimal? PRCF
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of ERROR_CODE
        /// </summary>		
        string ERRC
        {
            // Error details are strings, including line and field numbers, so parse them before
            // any numeric comparison.
            get;
        }

        /// <summary>
        /// InitialProperty of PRIMARY_ERROR_CODE
        /// </summary>		
        string ERR1
        {
            get;
        }

        /// <summary>
        /// InitialProperty of LINE_NUMBER
        /// </summary>		
        string ERRL
        {
            get;
        }

        /// <summary>
        /// InitialProperty of FIELD_NUMBER
        /// </summary>		
        string ERRF
        {
            get;
        }


        /// <summary>
        /// InitialProperty of OPERATION_ID
        /// </summary>		
        decimal? OPID
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of PROCESS_DATE
        /// </summary>		
        DateTime? PRCD
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of SEQ_NUM
        /// </summary>		
        decimal? P100
        {
            get;
        }

        /// <summary>
        /// InitialProperty of ORIGINAL_MESS_NUM
        /// </summary>		
        decimal? O071
        {
            get;
        }

        /// <summary>
        /// InitialProperty of FILE_ID
        /// </summary>		
        decimal FileReceiveID
        {
            // Non-nullable, so every reject has a file ID, unlike the nullable FileReceiveID in
            // ICardTransactionRegister.
            get;
        }

        /// <summary>
        /// InitialProperty of ORIGINAL_OPERATION_ID
        /// </summary>		
        decimal? OriginalCardTransactionID
        {
            // Settable, so a reject can be linked to its original operation after loading.
            get;
            set;
        }
        #endregion // Properties
    }
}
