/*
 * Declares two service adapters and one exception. The service name in each adapter's RServiceName
 * attribute is the service it binds to, and each RServiceProperty attribute names one of that
 * service's parameters. RRegisterRemittanceInProviderService sends a remittance ID, the script
 * state's operation ID and two request flags. It declares output parameters for two identifiers,
 * fee amounts with one shared fee currency, and error text. Its FeeAgent and FeePayer properties
 * turn those raw fee outputs into cached RSum objects. RLegalPaymentParamsValidationService sends
 * nullable IDs from a legal-payment remittance, using null wherever part of the object chain is
 * missing.
 */
using System.Data;
using System;


using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.Core.Config;
using QUARATOR.Core.ServiceProvider.XmlAdapters.ServiceConfig;
using QUARATOR.BusinessFactory;
using QUARATOR.BusinessFactory.Cache;
using QUARATOR.Business.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Financial;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Agree;
using QUARATOR.QueryAdapter;
using QUARATOR.Interface.Payment.OperationEngine.SpecialCommand.SpecialActionStatuses;
using QUARATOR.Business.Operation;
using QUARATOR.Form.Lib;
using QUARATOR.LoggerSourceCollectionManager.Framework;
using QUARATOR.Business.LegalPayment;
using QUARATOR.Business.Send;
using QUARATOR.Business.Payment.Service;
using QUARATOR.Business;
using QUARATOR.Business.Payment;
using QUARATOR.General.WCFFDefaultService;
using QUARATOR.Core.CorrectionObject;
using QUARATOR.Base.WCFDataContract;
using QUARATOR.InputValidator;
using QUARATOR.Business._3DSecure;
using QUARATOR.Business.CreditCard;

namespace QUARATOR.Business.Payment
{
    namespace Service
    {
        /// <summary>
        /// Создание запроса в процессинг для регистрации в очереди на отправку.
        /// </summary>
        [RServiceName("MIGOM_ONLINE.SendRemittance", AutoAddErrorParam = false)]
        class RRegisterRemittanceInProviderService : RExecServiceAdapter
        {
            #region Fields
            /// <summary>
            /// The remittance whose ID goes out as p_nSEID; the constructor only accepts the online
            /// subtype, but the field holds it as the base type.
            /// </summary>
            private RBaseRemittance objRemittance;
            /// <summary>
            /// Source of OPID, which is sent as the operation parameter.
            /// </summary>
            private IScriptState objSS;
            private decimal? nActAtOnce;
            private bool bSendNewRequest;
            private string sCNR;
            private string sEXID;
            /// <summary>
            /// Raw fee outputs: the two amounts are in minimal currency units, and nFeeCURC is a
            /// currency ID that applies to both amounts.
            /// </summary>
            private decimal nFeeAgentAmount;
            private decimal nFeeCURC;
            private decimal nFeePayerAmount;
            private string sError;
            private string sErrorParams;

            /// <summary>
            /// Lazily built fee sums, set back to null by the fee setters so that the next read
            /// rebuilds them from the current raw values.
            /// </summary>
            private RSum objFeeAgent;
            private RSum objFeePayer;
            #endregion

            #region Constructors
            /// <summary>
            /// The two flags are stored through their properties, while the remittance and script
            /// state are kept as given without any null check.
            /// </summary>
            public RRegisterRemittanceInProviderService(RBaseOnlineRemittance p_objRemittance, IScriptState p_objSS, decimal? p_nActAtOnce, bool p_bSendNewRequest)
                : base()
            {
                objRemittance = p_objRemittance;
                objSS = p_objSS;
                ActAtOnce = p_nActAtOnce;
                SendNewRequest = p_bSendNewRequest;
            }
            #endregion

            #region Properties
            #region NonServiceProperties
            /// <summary>
            /// RNonServiceProperty keeps this property and ScriptState out of the parameter set
            /// that is built for the service.
            /// </summary>
            [RNonServiceProperty]
            private RBaseRemittance Remittance
            {
                get { return objRemittance; }
            }
            [RNonServiceProperty]
            private IScriptState ScriptState
            {
                get { return objSS; }
            }
            #endregion
            #region ServiceProperties
            [RServiceProperty("p_nSEID")]
            private decimal RemittanceID
            {
                // Reads Remittance.ID directly, so the adapter needs a non-null remittance by the
                // time parameters are read.
                get { return Remittance.ID; }
            }

            [RServiceProperty("p_nOPID")]
            private decimal OperationID
            {
                get { return ScriptState.OPID; }
            }

            [RServiceProperty("p_nActAtOnce")]
            public decimal? ActAtOnce
            {
                get { return nActAtOnce; }
                private set { nActAtOnce = value; }
            }

            [RServiceProperty("p_nSendNewRequest")]
            public bool SendNewRequest
            {
                get { return bSendNewRequest; }
                set { bSendNewRequest = value; }
            }

            [RServiceProperty("p_sCNR", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 128)]
            public string CNR
            {
                get { return sCNR; }
                private set { sCNR = value; }
            }

            [RServiceProperty("p_sEXID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 128)]
            public string EXID
            {
                get { return sEXID; }
                private set { sEXID = value; }
            }

            [RServiceProperty("p_nFeeAgent", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
            private decimal FeeAgentAmount
            {
                get { return nFeeAgentAmount; }
                // Clears only the agent sum, because a new amount makes the cached RSum stale
                // while FeePayer remains valid.
                set { nFeeAgentAmount = value; objFeeAgent = null; }
            }
            [RServiceProperty("p_nFeeCURC", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
            private decimal FeeCURC
            {
                get { return nFeeCURC; }
                // A currency change affects both sums, so both caches are cleared.
                set { nFeeCURC = value; objFeeAgent = null; objFeePayer = null; }
            }
            [RServiceProperty("p_nFeePayer", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
            private decimal FeePayerAmount
            {
                get { return nFeePayerAmount; }
                set { nFeePayerAmount = value; objFeePayer = null; }
            }
            [RNonServiceProperty]
            public RSum FeeAgent
            {
                get
                {
                    // A sum is built only when the currency ID is positive; with FeeCURC 0 this
                    // returns null. For example, an amount of 250 with a positive currency ID
                    // gives an RSum with AmountInMinimalUnit 250 in that currency.
                    if (objFeeAgent == null && FeeCURC > 0)
                    {
                        objFeeAgent = new RSum();
                        objFeeAgent.AmountInMinimalUnit = nFeeAgentAmount;
                        objFeeAgent.Currency = RCurrency.GetCurrency(nFeeCURC);
                    }
                    return objFeeAgent;
                }
            }
            [RNonServiceProperty]
            public RSum FeePayer
            {
                get
                {
                    // Mirrors FeeAgent, using the payer amount and the same shared currency.
                    if (objFeePayer == null && FeeCURC > 0)
                    {
                        objFeePayer = new RSum();
                        objFeePayer.AmountInMinimalUnit = nFeePayerAmount;
                        objFeePayer.Currency = RCurrency.GetCurrency(nFeeCURC);
                    }
                    return objFeePayer;
                }
            }

            /// <summary>
            /// Error code output, limited to 100 characters; the matching parameters arrive
            /// separately in ErrorParams, limited to 4000 characters.
            /// </summary>
            [RServiceProperty("p_sError", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 100)]
            public string Error
            {
                get { return sError; }
                private set { sError = value; }
            }
            [RServiceProperty("p_sErrorParam", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 4000)]
            public string ErrorParams
            {
                get { return sErrorParams; }
                private set { sErrorParams = value; }
            }
            #endregion
            #endregion
        }
    }
    

    #region CreditCard

       

        /// <summary>
        /// Карта получателя не задана
        /// </summary>
        public class RRecipientCardNotSetRGeneralException : RGeneralException
        {
            #region Constructors
            /// <summary>
            /// Конструктор по умолчанию
            /// </summary>
            public RRecipientCardNotSetRGeneralException()
                : base("Не задана карта получателя")
            { }
            #endregion //Constructors
        }

        #endregion CreditCard
    
    namespace Service
    {
        #region RServices
        /// <summary>
        /// Проверка наличия параметров для заполнения документа оплаты по шаблону типового платежа.
        /// </summary>
        [RServiceName("LEGAL_PAYMENT.Parameters_ChectForTemplate")]
        class RLegalPaymentParamsValidationService : RExecServiceAdapter
        {
            #region Fields
            /// <summary>
            /// May be null: every service property below except CreationDate checks for this and
            /// sends null in that case.
            /// </summary>
            private RBaseOnlineLegalPaymentRemittance objRemittance;
            #endregion
            #region Constructors
            public RLegalPaymentParamsValidationService(RBaseOnlineLegalPaymentRemittance p_objRemittance) : base()
            {
                objRemittance = p_objRemittance;
            }
            #endregion
            #region Properties
            [RNonServiceProperty]
            public RBaseOnlineLegalPaymentRemittance Remittance
            {
                get { return objRemittance; }
            }
            [RServiceProperty("p_nPTYP")]
            private decimal? TypicalKindOfPaymentID
            {
                get 
                {
                    // Sends null unless the whole chain from the remittance through the legal
                    // payment to its kind of payment is present.
                    if (objRemittance != null && objRemittance.LegalPayment != null && objRemittance.LegalPayment.KindOfPayment != null) 
                        return objRemittance.LegalPayment.KindOfPayment.ID;
                    return null;
                }
            }
            [RServiceProperty("p_nRecipientPointID")]
            private decimal? RecipientPointID
            {
                get 
                {
                    // An ID of zero or less is also sent as null, so an unset point of service
                    // never reaches the service as 0.
                    if (objRemittance != null && objRemittance.Recipient != null && objRemittance.Recipient.PointOfService != null && objRemittance.Recipient.PointOfService.ID > 0)
                        return objRemittance.Recipient.PointOfService.ID;
                    return null;
                }
            }
            [RServiceProperty("p_nLegalPaymentID")]
            private decimal? LegalPaymentID
            {
                get
                {
                    // Same rule as above: the legal payment ID is sent only when it is positive.
                    if (objRemittance != null && objRemittance.LegalPayment != null && objRemittance.LegalPayment.ID > 0)
                        return objRemittance.LegalPayment.ID;
                    return null;
                }
            }
            [RServiceProperty("p_dtDate")]
            private DateTime? CreationDate
            {
                // Unlike the other properties, this one does not check for a null remittance.
                get { return objRemittance.CreateDate; }
            }
            #endregion
        }
        #endregion RServices
    }
}
