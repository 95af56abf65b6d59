/*
 * Converts one agreement account into the parameter set of the service named in the class
 * attribute. The constructor is the only code that fills the values: they come from the account,
 * its agreement, its product account, the current environment user and the script state of
 * pConnection. OBID and ID are sent in and declared InputOutput, so their values can be replaced
 * after the call. P_ERROR, P_ERROR_PARAM and SHEMACODE are output-only and are never set here.
 */
using System;
using QUARATOR.Business.Financial;
using QUARATOR.BankTopology;
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Адаптер для создания счетов по договоренности(аналитика)
    /// </summary>
    [RServiceName("AC.CREATE_AGREE_ACCOUNT_CSR", AutoAddErrorParam = false)]
    internal class CreateAgreeAccountAdapter2 : RExecServiceAdapter
    {
        /// <summary>
        /// The class sets AutoAddErrorParam = false, and the two error outputs are declared here
        /// instead, each as a string of up to 32000.
        /// </summary>
        [RServiceProperty("P_ERROR",Direction = System.Data.ParameterDirection.Output,OutDbType = DbParameterType.String,Size = 32000)]
        public string P_ERROR { get; set; }

        [RServiceProperty("P_ERROR_PARAM",Direction = System.Data.ParameterDirection.Output,OutDbType = DbParameterType.String,Size = 32000)]
        public string P_ERROR_PARAM { get; set; }

        /// <summary>
        /// OBID carries account.ID into the call and is InputOutput, so it may hold a different
        /// number after execution.
        /// </summary>
        [RServiceProperty("OBID", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        public decimal OBID { get; set; }

        /// <summary>
        /// ID stays 0, the decimal default, unless account.Account exists, because only that branch
        /// of the constructor assigns it.
        /// </summary>
        [RServiceProperty("ID", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        public decimal ID { get; set; }

        /// <summary>
        /// SHEMACODE is output-only and the constructor leaves it at 0.
        /// </summary>
        [RServiceProperty("SHEMACODE", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
        public decimal SHEMACODE { get; set; }


        public string NAME { get; set; }

        public decimal AGREE_ID { get; set; }

        public decimal AGREE_AGTP { get; set; }

        public decimal AGREE_OWID { get; set; }

        public decimal AGREE_CLID { get; set; }

        public  DateTime? AGREE_DTEF { get; set; }

        public DateTime? AGREE_DTEX { get; set; }

        public string AGREE_IDLM { get; set; }

        public string AGREE_AGCD { get; set; }

        public decimal? AGREE_CMPC { get; set; }

        public decimal AGREE_JAID { get; set; }

        public decimal AGREE_CURC { get; set; }

        public string AGREE_COMM { get; set; }
        
        public decimal? AGREE_DCTP { get; set; }
        
        public decimal CURRENCY_CODE { get; set; }
        
        public decimal ACGN { get; set; }

        public string AHCD { get; set; }

        public decimal STATUS { get; set; }
        
        public decimal EMID { get; set; }

        public decimal? SEID { get; set; }

        public decimal PHID { get; set; }

        public string COMMENTS { get; set; }

        public decimal PSUBOBJ { get; set; }

        public string ATYP { get; set; }

        public CreateAgreeAccountAdapter2(RAgreeAccount account, IRSaveProvider pConnection)
        {
            OBID = account.ID;
            AGREE_ID = account.Agree.ID;
            AGREE_AGTP = account.Agree.AGTP;
            AGREE_OWID = account.Agree.CreateDepartmentID;
            AGREE_CLID = account.Agree.OwnerID;
            AGREE_DTEF = account.Agree.AgreeActivateDate;
            AGREE_DTEX = account.Agree.AgreeDeActivateDate;
            AGREE_IDLM = account.Agree.IDLimit;
            AGREE_AGCD = account.Agree.Name;
            AGREE_CMPC = account.Agree.LegalUnitCode;
            AGREE_JAID = account.Agree.JuridicalAgreementID;
            AGREE_CURC = account.Agree.CURC;
            AGREE_COMM = account.Agree.Comment;
			// A missing DocumentType gives a null AGREE_DCTP instead of dereferencing null for its
			// ID.
			AGREE_DCTP = account.Agree.DocumentType == null ? (decimal?)null : account.Agree.DocumentType.ID;
            // CurrencyID is nullable, and .Value throws InvalidOperationException when it is
            // empty, so the product account must carry a currency.
            CURRENCY_CODE = account.ProductAccount.CurrencyID.Value;
            ACGN = account.ProductAccount.AccountType.ID;
            // STATUS is fixed at 0 and PSUBOBJ at 1 for every adapter built here.
            STATUS = 0;
            EMID = REnvironment.Current.User.ID;
            // SEID and PHID are read from pConnection's ScriptState once, when the adapter is
            // constructed.
            SEID = pConnection.ScriptState.SEID;
            PHID = pConnection.ScriptState.PHID;
            AHCD = account.MetricHashCode;
            // Without an Account, ID, NAME, COMMENTS and ATYP keep their defaults of 0 or null.
            if (account.Account != null)
            {
                ID = account.Account.ID;
                NAME = account.Account.Name;
                COMMENTS = account.Account.Comment;
                // ATYP is filled only when the account has a card-book type, and stays null
                // otherwise.
                if(account.Account.AccountCbType!=null)
                    ATYP = account.Account.AccountCbType.StringID;
            }
            PSUBOBJ = 1;

        }
    }
}
