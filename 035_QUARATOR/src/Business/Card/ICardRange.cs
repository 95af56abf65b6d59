using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core.Security;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Core;
using QUARATOR.Core.DocBase.Library;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Card BIN range contract. Beyond data, it carries access rights through IRightSubject and
    /// offers its own status codes.
    /// </summary>
    public interface ICardRange
        : IObject, IName, IRightSubject
    {
        #region Properties
        /// <summary>
        /// InitialProperty of IS_PREPARED
        /// </summary>		
        bool IsPreparedCardRange
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of IS_GENERATE_LUHN
        /// </summary>		
        bool IsGenerateLuhn
        {
            // Read-only, unlike IsPreparedCardRange: callers cannot switch Luhn generation through
            // this contract.
            get;
        }

        /// <summary>
        /// InitialProperty of LEN_EMBOSS
        /// </summary>		
        decimal? LenEmboss
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of SEP_EMBOSS
        /// </summary>		
        string SepEmboss
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of EMBOSSING_ALGORITM
        /// </summary>		
        string EmbossingAlgoritm
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of ISS_BIN_RANG_BEGIN
        /// </summary>		
        string IssBINRangBegin
        {
            // Begin and end are kept as strings, so any ordering or comparison between them is
            // left to the implementer.
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of ISS_BIN_RANG_END
        /// </summary>		
        string IssBINRangEnd
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of LEN_PAN
        /// </summary>		
        decimal? PANLength
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of SPEC_CARD_TYPE
        /// </summary>		
        RSpecialCardWorkConditionsFlags SpecialCardWorkConditions
        {
            // Read-only flags value; callers change special work conditions only through the
            // implementation.
            get;
        }
        /// <summary>
        /// InitialProperty of SERVICE_CODE
        /// </summary>		
        decimal? ServiceCode
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of POST_ID_CODE_CENTER
        /// </summary>		
        decimal? IssuerCenterID
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of NN_UN_FILIAL
        /// </summary>		
        decimal? IssuerIdCode
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of POST_ID_CODE_CENTER_PERSON
        /// </summary>		
        decimal? CenterPersonID
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of KLUCH_EMITENT
        /// </summary>		
        string IssuerKey
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of PVKI
        /// </summary>		
        decimal? PVKI
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of DATE_ADD_PVKI
        /// </summary>		
        DateTime? DatePINVerifKeyIndex
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of DAYS_BEFORE_DELETE
        /// </summary>		
        decimal? DaysBeforeDelete
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of EXPIRY_MONTH
        /// </summary>		
        decimal? ExpiryMonth
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of DELETE_MARK
        /// </summary>		
        decimal FlagDeleteCard
        {
            // Numeric flag, not bool, so values other than zero and one can be stored; readers
            // should not assume a boolean.
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of CREATE_RAND_PAN
        /// </summary>		
        decimal RandomGenPAN
        {
            // Numeric like FlagDeleteCard rather than bool.
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of OBJECT_TAG
        /// </summary>		
        int? ObjectTag
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of IS_BLOCK_RANGE
        /// </summary>		
        bool IsBlockRange
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of CURRENT_VALUE_PAN
        /// </summary>		
        decimal? CreateCardNumber
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of NEW_BLOCK
        /// </summary>		
        string NewBlock
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of BLOCK_SEND
        /// </summary>		
        decimal? BlockSend
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of ISS_BIN_RANG_INFO
        /// </summary>		
        string IssBINRangInfo
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of PAYMENT_SYSTEM_CHECKSUM
        /// </summary>
        IPaymentSystemCollection PaymentSystems
        {
            // Only a getter: callers change payment systems by editing the returned collection,
            // not by replacing it.
            get;
        }
        /// <summary>
        /// InitialProperty of PROD_CODE
        /// </summary>		
        int? Product
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of DAYS_AUTO_CASH_ELECT_DROP
        /// </summary>		
        decimal? DropAutCashElectDay
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of DAYS_AUTO_CASH_HAND_DROP
        /// </summary>		
        decimal? DropAutCashHandDay
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of DAYS_AUTO_CASH_ELECT_RET
        /// </summary>		
        decimal? DropAutRetElectDay
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of DAYS_AUTO_CASH_HAND_RET
        /// </summary>		
        decimal? DropAutRetHandDay
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of DAYS_OFFLINE_WAIT
        /// </summary>		
        decimal? DayOffLineWait
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of GRAPH01_CYCLE_LENGTH_CLIENT
        /// </summary>		
        decimal? GraphClient
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of GRAPH02_CYCLE_LENGTH_CARD
        /// </summary>		
        decimal? GraphCard
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of IS_GRAPH_NEW_CARD_PIN
        /// </summary>		
        bool GraphNewPI
        {
            // GraphNewPI, GraphLongPI and GraphReIssurePI all name the same column in their
            // summaries; check the mapping before relying on them being distinct.
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of IS_GRAPH_NEW_CARD_PIN
        /// </summary>		
        bool GraphLongPI
        {
            get;
            set;
        }
        /// <summary>
        /// InitialProperty of IS_GRAPH_NEW_CARD_PIN
        /// </summary>		
        bool GraphReIssurePI
        {
            get;
            set;
        }


        #region CardTemplates

        /// <summary>
        /// InitialProperty of TEMPLATE_LIMIT_ID
        /// </summary>		
        string LimitIDTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of TEMPLATE_HASH_CARD_3976
        /// </summary>		
        string CardHashTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of TEMPLATE_CARD_NN
        /// </summary>		
        string CardNumberTemplate
        {
            get;
            set;
        }

        #endregion
        #endregion
        /// <summary>
        /// Method, not property, so each call may load status codes again rather than return a
        /// cached list.
        /// </summary>
        ICardStatusCodeCollection getStatusCodes();

        /// <summary>
        /// InitialProperty of  IS_VIRTUAL
        /// </summary>		
        bool IsVirtual
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of IS_MAGNETIC
        /// </summary>		
        bool IsMagnetic
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of IS_SMART_MAGNETIC
        /// </summary>		
        bool IsSmartMagnetic
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of IS_SMARTCARD
        /// </summary>		
        bool IsSmart
        {
            get;
            set;
        }

        /// <summary>
        /// InitialProperty of POST_ID_CODE_CENTER_PRE_BANK_LIST
        /// </summary>		
        IList<IExternalSystem> AdditionalCardPersonalizationCenters
        {
            // Getter only; the list itself is the shared object, and edits to it are seen by every
            // holder.
            get;
        }

        /// <summary>
        /// InitialProperty of POST_ID_CODE_CENTER_PERSON_NO_LIST
        /// </summary>		
        IExternalSystem PersonalizationCenter
        {
            get;
        }

        /// <summary>
        /// Returns List, not a read-only view, so callers can alter the pool they receive.
        /// </summary>
        List<QUARATOR.Business.Money.ICurrency> AvailablePoolCurrencies { get; }
        List<ICardDising> AvailablePoolDesigns { get; }

        bool IsForEmergencyCard { get; }
        bool IsForPrepaidCard { get; }

        bool NotUseEnvelopePIN { get; }
    }
}
