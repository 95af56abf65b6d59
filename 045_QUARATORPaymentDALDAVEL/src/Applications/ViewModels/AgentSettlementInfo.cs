/*
 * Holds one row of the agent settlement list, with agent, legal entity, bank, agreement, date
 * range, net sums, status and permission flags, filled by mapping each RSavedProperty to its named
 * result column. Most properties are plain field wrappers. AgreeCurrency loads lazily through
 * CheckLoad and StdGet. The three sums take their currency from the same column as that currency.
 * Raw decimal codes for the settlement status and the return/edit flags are turned into an enum
 * and booleans by unmapped properties, so views can bind to typed values while the mapping works
 * with numbers.
 */
using System;

using QUARATOR.Common;
using QUARATOR.Business.ProviderServices;
using QUARATOR.Business.Payment.Script;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.Business;
using QUARATOR.Business.Payment.Service;
using QUARATOR.Business.Client;
using QUARATOR.Business.Financial;
using QUARATOR.Legal.Organization.DALDAVEL;
using QUARATOR.Financial.DALDAVEL;
using QUARATOR.Agree.DALDAVEL;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.TypeManager;
using QUARATOR.Legal;
using QUARATOR.Business.BankTopology.Script;
using QUARATOR.Business.CardFile.Client;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    [RLoadProcedure("DUMMY", AutoAddErrorParam = false)]
    internal class AgentSettlementInfo : RBaseObject
    {
        /// <summary>
        /// The numeric values match the decimal kept in agentSettlementMode, because SettlementMode
        /// converts by a plain cast in both directions.
        /// </summary>
        public enum AgentSettlementModeType
        {
            Normal = 0,
            Stopped = 1,
            Empty = 2
        }



        /// <summary>
        /// Backing fields for the column-mapped properties; the getters and setters add no checks
        /// except where noted below.
        /// </summary>
        decimal iD;
        string code;
        string name;
        decimal legalID;
        string legalName;
        decimal settlementBankID;
        string settlementBankName;
        decimal agreeID;
        string agreeName;
        /// <summary>
        /// Stays null until the AgreeCurrency getter resolves it or a caller assigns it.
        /// </summary>
        RCurrency agreeCurrency;
        DateTime? maxSettlementDate;
        DateTime? minSettlementDate;
        RSum inetSumm;
        RSum onetSumm;
        RSum snetSumm;
        decimal agentSettlementMode;
        decimal settlementCount;
        /// <summary>
        /// Non-nullable unlike the settlement dates, so a row that never sets them holds
        /// default(DateTime), which is DateTime.MinValue.
        /// </summary>
        DateTime maxPaymentDate;
        DateTime minPaymentDate;
        string settlementRuleName;
        string agentBankName;

        /// <summary>
        /// Raw flag values kept as decimals; HasReturn and HasEdit read them as true only when they
        /// equal exactly 1.
        /// </summary>
        decimal hasReturn;
        decimal hasEdit;

        public AgentSettlementInfo()
        {

        }

        [RSavedProperty("j07obid")]
        public decimal ID
        {
            get
            {
                return iD;
            }
            set
            {
                iD = value;
            }
        }

        [RSavedProperty("j07code")]
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
            }
        }

        [RSavedProperty("j07name")]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        [RSavedProperty("t84jpid")]
        public decimal LegalID
        {
            get
            {
                return legalID;
            }
            set
            {
                legalID = value;
            }
        }

        [RSavedProperty("t84jpnm")]
        public string LegalName
        {
            get
            {
                return legalName;
            }
            set
            {
                legalName = value;
            }
        }

        [RSavedProperty("t28sbcd")]
        public decimal SettlementBankID
        {
            get
            {
                return settlementBankID;
            }
            set
            {
                settlementBankID = value;
            }
        }

        [RSavedProperty("t28ownm")]
        public string SettlementBankName
        {
            get
            {
                return settlementBankName;
            }
            set
            {
                settlementBankName = value;
            }
        }

        [RSavedProperty("j21agre")]
        public decimal AgreeID
        {
            get
            {
                return agreeID;
            }
            set
            {
                agreeID = value;
            }
        }

        [RSavedProperty("n30agcd")]
        public string AgreeName
        {
            get
            {
                return agreeName;
            }
            set
            {
                agreeName = value;
            }
        }

        [RSavedProperty("j21acur", "", "ID")]
        public RCurrency AgreeCurrency
        {
            get
            {
                // CheckLoad runs first on every read; StdGet is asked only while the field is
                // still null, so after the first successful lookup the cached currency is
                // returned, and the setter can replace it without any lookup.
                CheckLoad();
                if (agreeCurrency == null)
                    agreeCurrency = (RCurrency)StdGet(agreeCurrency, "AgreeCurrency");
                return agreeCurrency;
            }
            set
            {
                agreeCurrency = value;
            }
        }

        [RSavedProperty("SETTLEMENT_RULE")]
        public string SettlementRuleName
        {
            get
            {
                // A null rule name is replaced by an empty string and stored, so binding code
                // never receives null from this getter.
                if (settlementRuleName == null)
                    settlementRuleName = String.Empty;
                return settlementRuleName;
            }
            set
            {
                settlementRuleName = value;
            }
        }

        [RSavedProperty("MAX_DSET")]
        public DateTime? MaxSettlementDate
        {
            get
            {
                return maxSettlementDate;
            }
            set
            {
                maxSettlementDate = value;
            }
        }

        [RSavedProperty("MIN_DSET")]
        public DateTime? MinSettlementDate
        {
            get
            {
                return minSettlementDate;
            }
            set
            {
                minSettlementDate = value;
            }
        }



        [RSavedProperty("MAX_DFIN")]
        public DateTime MaxPaymentDate
        {
            get
            {
                return maxPaymentDate;
            }
            set
            {
                maxPaymentDate = value;
            }
        }

        [RSavedProperty("MIN_DFIN")]
        public DateTime MinPaymentDate
        {
            get
            {
                return minPaymentDate;
            }
            set
            {
                minPaymentDate = value;
            }
        }

        /// <summary>
        /// Two mappings fill one RSum: the amount in minimal units comes from INET and the currency
        /// ID from j21acur, the same column as AgreeCurrency. All three sums therefore carry the
        /// agreement currency.
        /// </summary>
        [RSavedProperty("INET", "", "AmountInMinimalUnit")]
        [RSavedProperty("j21acur", "", "Currency.ID")]
        public RSum InetSumm
        {
            get
            {
                return inetSumm;
            }
            // Unlike most setters here, the three sum setters raise a change notification, so a
            // view bound to them refreshes when a sum is replaced.
            set
            {
                inetSumm = value;
                NotifyPropertyChanged("InetSumm");
            }
        }

        [RSavedProperty("ONET", "", "AmountInMinimalUnit")]
        [RSavedProperty("j21acur", "", "Currency.ID")]
        public RSum OnetSumm
        {
            get
            {
                return onetSumm;
            }
            set
            {
                onetSumm = value;
                NotifyPropertyChanged("OnetSumm");
            }
        }

        [RSavedProperty("SNET", "", "AmountInMinimalUnit")]
        [RSavedProperty("j21acur", "", "Currency.ID")]
        public RSum SnetSumm
        {
            get
            {
                return snetSumm;
            }
            set
            {
                snetSumm = value;
                NotifyPropertyChanged("SnetSumm");
            }
        }

        [RSavedProperty("CNT")]
        public decimal SettlementCount
        {
            get
            {
                return settlementCount;
            }
            set
            {
                settlementCount = value;
            }
        }

        /// <summary>
        /// Raw status code as stored; SettlementMode is the typed view over this same field.
        /// </summary>
        [RSavedProperty("AGENT_SETTL_STATUS")]
        public decimal AgentSettlementMode
        {
            get { return agentSettlementMode; }
            set { agentSettlementMode = value; NotifyPropertyChanged("AgentSettlementMode"); }
        }

        [RNonServiceProperty]
        public AgentSettlementModeType SettlementMode
        {
            // Casts the stored decimal to the enum: 1 gives Stopped and 2 gives Empty. A value
            // such as 5 gives an enum value with no named member and raises no error.
            get { return (AgentSettlementModeType)agentSettlementMode; }
            // Goes through AgentSettlementMode rather than the field, so setting Stopped stores 1
            // and raises change notifications for both AgentSettlementMode and SettlementMode.
            set { AgentSettlementMode = (decimal)value; NotifyPropertyChanged("SettlementMode"); }
        }

        [RSavedProperty("t70bnnm")]
        public string AgentBankName
        {
            get
            {
                return agentBankName;
            }
            set
            {
                agentBankName = value;
            }
        }

        /// <summary>
        /// Private, so outside code sees this flag only through HasReturn.
        /// </summary>
        [RSavedProperty("HAS_RETURN")]
        decimal HasReturnID
        {
            get { return hasReturn; }
            set { hasReturn = value; }
        }

        [RSavedProperty("HAS_EDIT")]
        decimal HasEditID
        {
            get { return hasEdit; }
            set { hasEdit = value; }
        }

        [RNonServiceProperty]
        public bool HasReturn
        {
            // Read-only; a stored 0 or 2 both give false, and only 1 gives true.
            get { return hasReturn == 1; }
        }

        [RNonServiceProperty]
        public bool HasEdit
        {
            // Same rule as HasReturn: only a stored value of exactly 1 makes the edit flag true.
            get { return hasEdit == 1; }
        }
    }
}
