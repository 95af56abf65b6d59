/*
 * Builds the parameter sets for the stored services that create agreements. A shared base class
 * copies the fields every agreement has, plus OPID, SEID and PHID from the save provider's script
 * state. Three subclasses, each bound by RServiceName to its own service, add deposit, credit or
 * deposit-overdraft fields. Each property's RServiceProperty attribute gives the parameter name
 * and, where set, its direction, type and size. Constructors run base-first, so a subclass can add
 * to or overwrite what the base filled. The deposit-overdraft adapter chains through the credit
 * adapter, so it carries all the credit fields as well.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Ibs;
using QUARATOR.Utils;

namespace QUARATOR.Agree.Services
{
    using QUARATOR.Business.Agree;
    using QUARATOR.Business.Core;

    /// <summary>
    /// Holds the parameters common to every agreement-creation service and has no RServiceName of
    /// its own; only its subclasses name a service.
    /// </summary>
    class CreateAnyAgreeAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// This value is sent in and read back. It stays null when the agreement has no positive ID
        /// yet (see the constructor).
        /// </summary>
        [RServiceProperty("ID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
        public decimal? ID { get; protected set; }

        [RServiceProperty("Name")]
        public string Name { get; private set; }

        [RServiceProperty("OwnerID")]
        public decimal OwnerID { get; private set; }

        [RServiceProperty("AgreeSubscriptionDate", OutDbType = DbParameterType.DateTime)]
        public DateTime? AgreeSubscriptionDate { get; private set; }

        [RServiceProperty("ServiceDepartmentID")]
        public decimal ServiceDepartmentID { get; private set; }

        [RServiceProperty("AGTP")]
        public decimal AGTP { get; private set; }

        [RServiceProperty("TPID")]
        public decimal TPID { get; private set; }

        [RServiceProperty("CURC")]
        public decimal? CURC { get; private set; }

        [RServiceProperty("TypeID")]
        public decimal TypeID { get; private set; }

        [RServiceProperty("AgreeActivateDate", OutDbType = DbParameterType.DateTime)]
        public DateTime? AgreeActivateDate { get; private set; }

        [RServiceProperty("AgreeDeActivateDate", OutDbType = DbParameterType.DateTime)]
        public DateTime? AgreeDeActivateDate { get; private set; }

        [RServiceProperty("CreateDepartmentID")]
        public decimal CreateDepartmentID { get; private set; }

        [RServiceProperty("OperatorID")]
        public decimal OperatorID { get; private set; }

        [RServiceProperty("Status")]
        public decimal Status { get; private set; }

        [RServiceProperty("CompanyCode")]
        public decimal? CompanyCode { get; private set; }

        [RServiceProperty("ObjectTag")]
        public int? ObjectTag { get; private set; }

        [RServiceProperty("AgrProductNextCode")]
        public decimal? AgrProductNextCode { get; private set; }

        [RServiceProperty("DocumentType")]
        public decimal? DocumentType { get; private set; }

        /// <summary>
        /// The base constructor does not set this. The deposit and credit constructors fill it from
        /// CreditLineSUM, and the setter is public so callers can also assign it.
        /// </summary>
        [RServiceProperty("N30CSUM")]
        public decimal? N30CSUM { get; set; }

        [RServiceProperty("Summ")]
        public decimal? Summ { get; set; }

        [RServiceProperty("JuridicalAgreementID")]
        public decimal JuridicalAgreementID { get; private set; }

        [RServiceProperty("CommentS")]
        public string Comment { get; private set; }

        [RServiceProperty("P002")]
        public string P002 { get; private set; }

        [RServiceProperty("PBASE")]
        public decimal PBASE { get; protected set; }

        [RServiceProperty("POPID")]
        public decimal OPID { get; private set; }

        [RServiceProperty("PSEID")]
        public decimal? SEID { get; private set; }

        [RServiceProperty("PPHID")]
        public int PHID { get; private set; }

        /// <summary>
        /// This is an output-only, one-character parameter. The constructor never sets it, so it
        /// starts null and is only read back.
        /// </summary>
        [RServiceProperty("CREACARD", Direction = ParameterDirection.Output, OutDbType= DbParameterType.NVarChar, Size=1)]
        public string CreateCard { get; protected set; }

        /// <summary>
        /// The text is sent as input with a size of up to 32000, copied unchanged from the
        /// agreement's XMLOptionString.
        /// </summary>
        [RServiceProperty("XMLOptionString", Direction = ParameterDirection.Input, Size = 32000)]
        public string XMLOptionString { get; set; }

        [RServiceProperty("BaseProcent")]
        public decimal? BaseProcent{ get; private set; }
        /// <summary>
        /// The constructor never assigns this or Validate, so both stay 0 unless a caller sets them
        /// through the public setters.
        /// </summary>
        [RServiceProperty("PSUBOBJ")]
        public decimal CreateSubObj { get; set; }
        [RServiceProperty("PVALIDATE")]
        public decimal Validate { get; set; }

        /// <summary>
        /// Reads agree.BankProduct, agree.Summ and pConnection.ScriptState without null checks, so
        /// all three must be non-null.
        /// </summary>
        public CreateAnyAgreeAdapter(RBaseAgree agree, IRSaveProvider pConnection)
            : base()
        {           
            // An ID of 0 or less leaves ID null, so a new agreement passes null, while an existing
            // ID of 57 passes 57.
            if (agree.ID > 0) ID = agree.ID;
            Name = agree.Name;
            OwnerID = agree.OwnerID;
            AgreeSubscriptionDate = agree.AgreeSubscriptionDate;
            ServiceDepartmentID = agree.ServiceDepartmentID;
            AGTP = agree.AGTP;
            TPID = agree.BankProduct.MetaDataID;
            // A currency code of 0 becomes null and any other code passes unchanged.
            CURC = (agree.CURC != 0) ? agree.CURC : (decimal?)null;
            TypeID = agree.TypeID;
            AgreeActivateDate = agree.AgreeActivateDate;
            AgreeDeActivateDate = agree.AgreeDeActivateDate;
            CreateDepartmentID = agree.CreateDepartmentID;
            OperatorID = agree.OperatorID;
            Status = agree.StateID;
            CompanyCode = agree.LegalUnitCode;
            ObjectTag = agree.ObjectTag;
            // Sends only the document type's ID, and null when the agreement has no document type.
            DocumentType = (agree.DocumentType != null) ? (decimal?)agree.DocumentType.ID : null;
            // Amounts go to the service in minimal units, via AmountInMinimalUnit.
            Summ = agree.Summ.AmountInMinimalUnit;
            JuridicalAgreementID = agree.JuridicalAgreementID;
            Comment = agree.Comment;
            AgrProductNextCode = agree.AgreementProductNextCode;
            XMLOptionString = agree.XMLOptionString;
            P002 = agree.IDLimit;
            BaseProcent = agree.BaseProcent;           
            // Only dependent agreements carry a base agreement; for any other agreement PBASE
            // keeps its default of 0.
            if (agree is IDependentAgree)
            {
                PBASE = ((IDependentAgree)agree).BaseAgree.ID;
            }
            // These three values come from the current save session rather than the agreement.
            OPID = pConnection.ScriptState.OPID;
            SEID = pConnection.ScriptState.SEID;
            PHID = pConnection.ScriptState.PHID;
        }
    }

    /// <summary>
    /// AutoAddErrorParam is false here, and the class declares P_ERROR and P_ERROR_PARAM itself as
    /// output parameters of up to 32000 characters.
    /// </summary>
    [RServiceName("Agreend.Create_Deposit_Agree", AutoAddErrorParam = false)]
    internal class CreateDepositAgreeAdapter : CreateAnyAgreeAdapter
    {
        [RServiceProperty("Overdraft")]
        public decimal? Overdraft { get; private set; }

        [RServiceProperty("MinimumBalance")]
        public decimal? MinimumBalance { get; private set; }

        [RServiceProperty("OverdraftDateEffective")]
        public DateTime? OverdraftDateEffective { get; private set; }

        [RServiceProperty("OverdraftDateExpiration")]
        public DateTime? OverdraftDateExpiration { get; private set; }

        [RServiceProperty("NonTradeOperationCode")]
        public string NonTradeOperationCode { get; private set; }

        [RServiceProperty("MinRequirementPerc")]
        public decimal? MinRequirementPercentage { get; private set; }

        [RServiceProperty("P_ERROR", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NVarChar, Size = 32000)]
        public string P_ERROR { get; set; }
        [RServiceProperty("P_ERROR_PARAM", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NVarChar, Size = 32000)]
        public string P_ERROR_PARAM { get; set; }

        public CreateDepositAgreeAdapter(RBaseAgree agree, IRSaveProvider pConnection)
            : base(agree, pConnection)
        {            
            // Without an overdraft, Overdraft stays null.
            if (agree.Ovverdraft != null) 
            {   
                Overdraft = agree.Ovverdraft.AmountInMinimalUnit;
            }

            //В зависимости от типового признака договора определяем куда записать минимальный остаток
            if (agree.BankProduct.TypicalAgreeCategoryID == 14 && agree.BankProduct.TypicalAgreeCategoryID != null)
            {
                MinimumBalance = agree.ProvisionCategory;
                if (agree.CreditLineSUM != null)
                {
                    N30CSUM = agree.CreditLineSUM.AmountInMinimalUnit;
                }
            }
            else
            {
                MinimumBalance = agree.MinimumBalance.AmountInMinimalUnit;                
            }
            // The overdraft dates are copied even when Ovverdraft is null, so they can be sent
            // without an amount.
            OverdraftDateEffective = agree.OverdraftDateEffective;
            OverdraftDateExpiration = agree.OverdraftDateExpiration;
            NonTradeOperationCode = agree.NonTradeOperationCode;
            MinRequirementPercentage = agree.МaintenanceМarginRequirementPercentage;
        }
    }

    /// <summary>
    /// The constructor requires an RCreditAgreeBase rather than any RBaseAgree, and error
    /// parameters are left to AutoAddErrorParam = true.
    /// </summary>
    [RServiceName("Agreend.Create_Credit_Agree", AutoAddErrorParam = true)]
    internal class CreateCreditAgreeAdapter<T> : CreateAnyAgreeAdapter
        where T : class, QUARATOR.Business.Client.INatural
    {
        [RServiceProperty("DelayOfOutstanding")]
        public decimal DelayOfOutstanding { get; private set; }

        [RServiceProperty("PeriodOfFixDayDiff")]
        public decimal PeriodOfFixDayDiff { get; private set; }

        [RServiceProperty("RequestID")]
        public decimal RequestID { get; private set; }

        [RServiceProperty("RezProcent")]
        public decimal? RezProcent { get; private set; }

        [RServiceProperty("ClientFinancingRating")]
        public decimal ClientFinancingRating { get; private set; }

        [RServiceProperty("DebitService")]
        public decimal DebitService { get; private set; }

        [RServiceProperty("Quality")]
        public decimal Quality { get; private set; }

        [RServiceProperty("RiskGroupCode")]
        public decimal RiskGroupCode { get; private set; }

        [RServiceProperty("PortfolioID")]
        public decimal? PortfolioID { get; private set; }

        [RServiceProperty("DestinationCredit")]
        public decimal? DestinationCredit { get; private set; }

        [RServiceProperty("PriznakBalance")]
        public decimal PriznakBalance { get; private set; }

        [RServiceProperty("CompulsorySchemeID")]
        public decimal CompulsorySchemeID { get; private set; }

        [RServiceProperty("GracePeriodSchemeID")]
        public decimal GracePeriodSchemeID { get; private set; }

        [RServiceProperty("FLAG")]
        public string FLAG { get; private set; }

        [RServiceProperty("RepaymentOrder")]
        public string RepaymentOrder { get; private set; }

        /// <summary>
        /// The credit adapter declares its own Overdraft and overdraft dates; the dates have
        /// protected setters so a subclass may change them.
        /// </summary>
        [RServiceProperty("Overdraft")]
        public decimal? Overdraft { get; private set; }

        [RServiceProperty("OverdraftDateEffective")]
        public DateTime? OverdraftDateEffective { get; protected set; }

        [RServiceProperty("OverdraftDateExpiration")]
        public DateTime? OverdraftDateExpiration { get; protected set; }

        public CreateCreditAgreeAdapter(RCreditAgreeBase agree, IRSaveProvider pConnection)
            : base(agree, pConnection)
        {            
            // Copies the credit terms one-to-one from the agreement with no conversion.
            DelayOfOutstanding = agree.DelayOfOutstanding;
            PeriodOfFixDayDiff = agree.PeriodOfFixDayDiff;
            RequestID = agree.RequestId;
            RezProcent = agree.RezProcent;
            ClientFinancingRating = agree.ClientFinancingRating;
            DebitService = agree.DebitService;
            Quality = agree.CollateralQuality;
            RiskGroupCode = agree.RiskGroupCode;
            PortfolioID = agree.PortfolioID;
            DestinationCredit = agree.DestinationCredit;
            PriznakBalance = agree.PriznakBalance;
            CompulsorySchemeID = agree.CompulsoryPaymentSchemeID;
            GracePeriodSchemeID = agree.GracePeriodSchemeID;
            FLAG = agree.FLAG;
            RepaymentOrder = agree.RepaymentOrder;
            
            // Overdraft and N30CSUM stay null when the matching amount is absent; inside this
            // class N30CSUM refers to the property inherited from CreateAnyAgreeAdapter.
            if (agree.Ovverdraft != null)
                this.Overdraft = agree.Ovverdraft.AmountInMinimalUnit;
            if (agree.CreditLineSUM != null)
                N30CSUM = agree.CreditLineSUM.AmountInMinimalUnit;
            OverdraftDateEffective = agree.OverdraftDateEffective;
            OverdraftDateExpiration = agree.OverdraftDateExpiration;
        }
    }

    /// <summary>
    /// Reuses every credit field through the base chain and adds the deposit-style minimum balance,
    /// operation code and margin percentage.
    /// </summary>
    [RServiceName("Agreend.Create_DepositOverdraft_Agree", AutoAddErrorParam = true)]
    internal class CreateDepositOverdraftAgreeAdapter : CreateCreditAgreeAdapter<QUARATOR.Business.Client.INatural>
    {
        /// <summary>
        /// This N30CSUM hides the inherited one. The credit constructor writes the inherited
        /// property and the line in this constructor writes this one, so both hold the same amount
        /// when CreditLineSUM is set.
        /// </summary>
        [RServiceProperty("N30CSUM")]
        public decimal? N30CSUM { get; set; }

        [RServiceProperty("MinimumBalance")]
        public decimal? MinimumBalance { get; private set; }

        [RServiceProperty("NonTradeOperationCode")]
        public string NonTradeOperationCode { get; private set; }

        [RServiceProperty("MinRequirementPerc")]
        public decimal? MinRequirementPercentage { get; private set; }

        public CreateDepositOverdraftAgreeAdapter(RDepositOverdraftAgree agree, IRSaveProvider pConnection)
            : base(agree, pConnection)
        {
            if (agree.CreditLineSUM != null)
            {
                N30CSUM = agree.CreditLineSUM.AmountInMinimalUnit;
            }
            // MinimumBalance is read without a null check, so it must be non-null for every
            // deposit-overdraft agreement.
            MinimumBalance = agree.MinimumBalance.AmountInMinimalUnit;
            NonTradeOperationCode = agree.NonTradeOperationCode;
            MinRequirementPercentage = agree.МaintenanceМarginRequirementPercentage;
        }
    }
}
