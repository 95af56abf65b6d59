/*
 * Binds the typical accounting document to two named services through RServiceName and
 * RServiceProperty attributes: delete sends only the ID, and save sends the header fields. Both
 * adapters copy their values in the constructor, so later changes to the document are not sent by
 * an adapter already built.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Interfaces.Financial;

namespace QUARATOR.Business.Financial
{
    [RServiceName("TYPICAL_ACCOUNTINGDOC.Delete_TypicalAccountingDoct", AutoAddErrorParam = true)]
    class DeleteRTypicalAccountingTransactionDocumentAdapter : RExecServiceAdapter
    {
        [RServiceProperty("p_nFHTP")]
        public decimal ID { get; private set; }

        public DeleteRTypicalAccountingTransactionDocumentAdapter(RTypicalAccountingTransactionDocument accountingDocument)
        {
            ID = accountingDocument.ID;
        }
    }

    [RServiceName("TYPICAL_ACCOUNTINGDOC.Save_TypicalAccountingDocument", AutoAddErrorParam = true)]
    class SaveRTypicalAccountingTransactionDocumentAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Sent as an input decimal parameter; VirtSave assigns the ID before building this
        /// adapter, so a new document sends its new ID.
        /// </summary>
        [RServiceProperty("p_nFHTP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal ID { get; private set; }

        [RServiceProperty("p_sFTPN")]
        public string Name { get; private set; }

        [RServiceProperty("p_nNew")]
        public bool New { get; private set; }

        [RServiceProperty("p_sFHCD")]
        public string FinDocCode { get; private set; }

        [RServiceProperty("p_sFNTT")]
        public string FinNumberTemplate { get; private set; }

        [RServiceProperty("p_nPCOP")]
        public Int32 PrintCopy { get; private set; }

        [RServiceProperty("p_sSNTT")]
        public string SummNumberTemplate { get; private set; }

        [RServiceProperty("p_sFLAG")]
        public string SxemaFlags { get; private set; }

        [RServiceProperty("p_nCASH")]
        public int? CashFlags { get; private set; }

        [RServiceProperty("p_nPDOC")]
        public decimal? ParentDoc { get; private set; }

        [RServiceProperty("p_sTNTT")]
        public string FinStornoNumberTemplate { get; private set; }

        [RServiceProperty("p_nDTID")]
        public decimal? TypicalPrimaryDocID { get; private set; }

        /// <summary>
        /// A plain decimal, so it is sent as 0 when the document has no storno template.
        /// </summary>
        [RServiceProperty("p_nSATT")]
        public decimal StornoAssignmentTemplate { get; private set; }

        [RServiceProperty("p_sDCFC")]
        public string DocumentFormCode { get; private set; }

    /// <summary>
    /// Comma-joined group IDs with a trailing comma, such as "3,7," for groups 3 and 7; with no
    /// groups it stays null.
    /// </summary>
    [RServiceProperty("p_sGRPS")]
    internal string GroupFlag { get; private set; }
        public SaveRTypicalAccountingTransactionDocumentAdapter(RTypicalAccountingTransactionDocument accountingDocument)
        {
            ID = accountingDocument.ID;
            Name = accountingDocument.Name;
            New = accountingDocument.New;
            FinDocCode = accountingDocument.DocCode;
            FinNumberTemplate = accountingDocument.FinNumberTemplate;
            PrintCopy = accountingDocument.PrintCopy;
            SummNumberTemplate = accountingDocument.SummNumberTemplate;
            SxemaFlags = accountingDocument.SxemaFlags;
            // The flags enum goes out as its integer value.
            CashFlags = (int)accountingDocument.CashFlags;
            // The parent and primary document IDs stay null when the related document is absent.
            if (accountingDocument.ParentTypicalOperationDocument != null)
                ParentDoc = accountingDocument.ParentTypicalOperationDocument.ID;
            FinStornoNumberTemplate = accountingDocument.FinStornoNumberTemplate;
            if (accountingDocument.TypicalPrimaryDocument != null)
                TypicalPrimaryDocID = accountingDocument.TypicalPrimaryDocument.ID;
            // Reading the template can trigger its lazy load from the stored ID.
            if (accountingDocument.StornoAssignmentTemplate != null)
                StornoAssignmentTemplate = accountingDocument.StornoAssignmentTemplate.ID;
            DocumentFormCode = accountingDocument.DocumentFormCode;

            foreach (var group in accountingDocument.Groups)
            {
                GroupFlag += group.ID + ",";
            }
        }
    }
}
