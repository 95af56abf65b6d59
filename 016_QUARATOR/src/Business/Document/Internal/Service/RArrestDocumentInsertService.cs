/*
 * Declares parameter sets for two stored services that insert and update bankruptcy-case records.
 * Each property is bound by its RServiceProperty attribute to a service parameter, and that
 * parameter name, not the property name, is what reaches the service. The insert class extends
 * RBankruptcyCaseDeleteService and passes the document id to it. The update class adds nothing but
 * its own RServiceName, so an update sends exactly the same parameters as an insert.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Document.Internal.Service
{
    [RServiceName("ARREST.Bankruptcy_Insert", AutoAddErrorParam = true)]
    internal class RBankruptcyCaseInsertService : RBankruptcyCaseDeleteService
    {
        #region ctor
        /// <summary>
        /// The document id is handed to the base class; this class stores nothing of its own here.
        /// </summary>
        public RBankruptcyCaseInsertService(decimal documentID)
            : base(documentID)
        {
        }
        #endregion
        #region Properties
        [RServiceProperty("p_nState")]
        public int State { get; set; }

        [RServiceProperty("p_nTypeID")]
        public decimal TypeID { get; set; }

        [RServiceProperty("p_sName")]
        public string Name { get; set; }

        [RServiceProperty("p_sFlags")]
        public string Flags { get; set; }

        [RServiceProperty("p_sDocNumber")]
        public string ExecutiveDocumentNumber { get; set; }

        [RServiceProperty("p_dtStartDate")]
        public DateTime? ExecutiveDocumentStartDate { get; set; }

        [RServiceProperty("p_dtFinishDate")]
        public DateTime? ExecutiveDocumentFinishDate { get; set; }

        [RServiceProperty("p_sSourceDepartment")]
        public string ExecutiveDocumentSourceDepartment { get; set; }

        /// <summary>
        /// The property and parameter names differ here: BankruptcyID is sent as p_nOwnerID, and
        /// BankruptcyTypeID below as p_nOwnerTypeID.
        /// </summary>
        [RServiceProperty("p_nOwnerID")]
        public decimal BankruptcyID { get; set; }

        [RServiceProperty("p_nOwnerTypeID")]
        public decimal BankruptcyTypeID { get; set; }

        [RServiceProperty("p_sComment")]
        public string Commnet { get; set; }

        /// <summary>
        /// Dummy is sent as p_nOriginalFileImage and is nullable, so a caller can leave it unset.
        /// </summary>
        [RServiceProperty("p_nOriginalFileImage")]
        public decimal? Dummy { get; set; }

        [RServiceProperty("p_nSumma")]
        public decimal? Summa { get; set; }

       [RServiceProperty("p_nMinCollectSumma")]
        public decimal? MinCollectSumma { get; set; }

        /// <summary>
        /// Non-nullable decimals such as CurrencyID default to 0 when the caller never sets them,
        /// so 0 is sent rather than null.
        /// </summary>
        [RServiceProperty("p_nCurrency")]
        public decimal CurrencyID { get; set; }

        [RServiceProperty("p_sDebtorAccount")]
        public string DebtorAccount { get; set; }

        /// <summary>
        /// BankruptcyCaseManagerID is sent as p_nBailiffID.
        /// </summary>
        [RServiceProperty("p_nBailiffID")]
        public decimal BankruptcyCaseManagerID { get; set; }

        [RServiceProperty("p_nApplicantBankID")]
        public decimal ApplicantBankID { get; set; }

        [RServiceProperty("p_nApplicantAccount")]
        public string ApplicantAccount { get; set; }

        [RServiceProperty("p_nTypicalRestrictID")]
        public decimal TypicalRestrictID { get; set; }

        [RServiceProperty("p_sBailiffDocNumber")]
        public string BailiffDocumentNumber { get; set; }

        [RServiceProperty("p_dtBailiffDocDate")]
        public DateTime? BailiffDocumentDate { get; set; }

        [RServiceProperty("p_nDebtorID")]
        public decimal? DebtorID { get; set; }

        [RServiceProperty("p_nDebtorTypeID")]
        public decimal? DebtorTypeID { get; set; }

        /// <summary>
        /// DecisionTypeString is sent as p_sDOCA.
        /// </summary>
        [RServiceProperty("p_sDOCA")]
        public String DecisionTypeString { get; set; }

        #endregion
    }

    [RServiceName("ARREST.Bankruptcy_Update", AutoAddErrorParam = true)]
    internal class RBankruptcyCaseUpdateService : RBankruptcyCaseInsertService
    {
        #region ctor
        /// <summary>
        /// This constructor only forwards the id. The attribute above chooses the update service,
        /// and all parameters are inherited from the insert class.
        /// </summary>
        public RBankruptcyCaseUpdateService(decimal documentID)
            : base(documentID)
        {
        }
        #endregion
    }
}
