/*
 * Declares the database calls behind the arrest document as attribute-driven service adapters.
 * Each class names its stored procedure through RReadCollection or RServiceName, and each property
 * marked RServiceProperty binds to the procedure parameter named in that attribute. The two load
 * services read one row by document ID through a data reader. Delete, insert and update execute
 * with an error parameter added automatically. Insert inherits DocumentID from the delete service,
 * and update inherits every insert parameter, so a parameter added to insert is also sent on
 * update.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.Document.Internal.Service
{
    /// <summary>
    /// Reads the row of an arrest, collect or cancel document by its ID.
    /// </summary>
    [RReadCollection("ARREST.Arrest_Get", Method = RReadMethod.Prepare)]
    internal class RArrestDocumentLoadService : RCollectionServiceAdapter
    {
        /// <summary>
        /// The ID is sent as p_nDocumentID; RArrestDocument.VirtLoad reads the first row returned
        /// and treats no row as not found.
        /// </summary>
        public RArrestDocumentLoadService(decimal documentID)
        {
            DocumentID = documentID;
        }

        [RServiceProperty("p_nDocumentID")]
        public decimal DocumentID { get; set; }
    }

    /// <summary>
    /// Reads the row of a bankruptcy case by its ID.
    /// </summary>
    [RReadCollection("ARREST.Bankruptcy_Get", Method = RReadMethod.Prepare)]
    internal class RBankruptcyCaseLoadService : RCollectionServiceAdapter
    {
        /// <summary>
        /// Same shape as the arrest load service; only the procedure differs.
        /// </summary>
        public RBankruptcyCaseLoadService(decimal documentID)
        {
            DocumentID = documentID;
        }

        [RServiceProperty("p_nDocumentID")]
        public decimal DocumentID { get; set; }
    }

    /// <summary>
    /// Deletes an arrest, collect or cancel document by its ID; the insert and update services send
    /// the same ID with the document's fields.
    /// </summary>
    [RServiceName("ARREST.Arrest_Delete", AutoAddErrorParam = true)]
    internal class RArrestDocumentDeleteService : RExecServiceAdapter
    {
        /// <summary>
        /// The delete service carries only the document ID.
        /// </summary>
        public RArrestDocumentDeleteService(decimal documentID)
        {
            DocumentID = documentID;
        }

        [RServiceProperty("p_nDocumentID")]
        public decimal DocumentID { get; set; }
    }

    /// <summary>
    /// Writes a new arrest, collect or cancel document and returns its ID in ArrestID.
    /// </summary>
    [RServiceName("ARREST.Arrest_Insert", AutoAddErrorParam = true)]
    internal class RArrestDocumentInsertService : RArrestDocumentDeleteService
    {
        /// <summary>
        /// RArrestDocument.VirtSave passes its own current ID here whether the document is new or
        /// not; a new document learns its real ID from ArrestID.
        /// </summary>
        public RArrestDocumentInsertService(decimal documentID)
            : base(documentID)
        {
        }

        /// <summary>
        /// RArrestDocument sends its ApplicationStateID here.
        /// </summary>
        [RServiceProperty("p_nState")]
        public int State { get; set; }

        [RServiceProperty("p_nTypeID")]
        public long TypeID { get; set; }

        [RServiceProperty("p_sName")]
        public string Name { get; set; }

        /// <summary>
        /// Receives the six-character flag string that RArrestDocument.StringFlags builds.
        /// </summary>
        [RServiceProperty("p_sFlags")]
        public string Flags { get; set; }

        [RServiceProperty("p_dtStartDate")]
        public DateTime? StartDate { get; set; }

        [RServiceProperty("p_sDocNumber")]
        public string ExecutiveDocumentNumber { get; set; }

        [RServiceProperty("p_dtDocStartDate")]
        public DateTime? ExecutiveDocumentStartDate { get; set; }

        [RServiceProperty("p_dtDocFinishDate")]
        public DateTime? ExecutiveDocumentFinishDate { get; set; }

        [RServiceProperty("p_sSourceDepartment")]
        public string ExecutiveDocumentSourceDepartment { get; set; }

        [RServiceProperty("p_nApplicantID")]
        public long ApplicantID { get; set; }

        [RServiceProperty("p_nApplicantTypeID")]
        public long ApplicantTypeID { get; set; }

        [RServiceProperty("p_sComment")]
        public string Comment { get; set; }

        [RServiceProperty("p_sAdditionalInfo")]
        public string AdditionalInfo { get; set; }

        /// <summary>
        /// RArrestDocument always sends 0 here.
        /// </summary>
        [RServiceProperty("p_nOriginalFileImage")]
        public decimal? Dummy { get; set; }

        /// <summary>
        /// Amount in minimal units; RArrestDocument sends 0 when the arrest amount is null, and
        /// also sends 0 for MinCollectSumma.
        /// </summary>
        [RServiceProperty("p_nSumma")]
        public decimal? Summa { get; set; }

        [RServiceProperty("p_nMinCollectSumma")]
        public decimal? MinCollectSumma { get; set; }

        [RServiceProperty("p_nCurrency")]
        public long CurrencyID { get; set; }

        /// <summary>
        /// Receives the comma-joined, de-duplicated account numbers from
        /// RArrestDocument.DebtorAccountNumber.
        /// </summary>
        [RServiceProperty("p_sDebtorAccount")]
        public string DebtorAccount { get; set; }

        [RServiceProperty("p_nDebtorID")]
        public long? DebtorID { get; set; }

        [RServiceProperty("p_nDebtorTypeID")]
        public long? DebtorTypeID { get; set; }

        [RServiceProperty("p_nApplicantBankID")]
        public long ApplicantBankID { get; set; }

        [RServiceProperty("p_sApplicantAccount")]
        public string ApplicantAccount { get; set; }

        [RServiceProperty("p_nTypicalRestrictID")]
        public long TypicalRestrictID { get; set; }

        [RServiceProperty("p_sBailiffDocNumber")]
        public string BailiffDocumentNumber { get; set; }

        [RServiceProperty("p_dtBailiffDocDate")]
        public DateTime? BailiffDocumentDate { get; set; }

        /// <summary>
        /// RArrestDocument sends 0 here whenever the bailiff-present flag is off, whatever ID it
        /// holds.
        /// </summary>
        [RServiceProperty("p_nBailiffID")]
        public long BailiffID { get; set; }

        /// <summary>
        /// The only output parameter; it is read after Execute, and RArrestDocument adopts it as
        /// its ID only when it was new.
        /// </summary>
        [RServiceProperty("p_nArrestID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal ArrestID { get; set; }
    }

    /// <summary>
    /// Sends every insert parameter unchanged and differs only in the procedure name.
    /// </summary>
    [RServiceName("ARREST.Arrest_Update", AutoAddErrorParam = true)]
    internal class RArrestDocumentUpdateService : RArrestDocumentInsertService
    {
        /// <summary>
        /// Inherits every insert parameter; only the procedure name differs.
        /// </summary>
        public RArrestDocumentUpdateService(decimal documentID)
            : base(documentID)
        {
        }
    }
}
