/*
 * Maps one RFinancingItem onto the parameters of the financialshema.Save_Wire service, binding
 * each property by the name in its RServiceProperty attribute. All values are copied once in the
 * constructor, several under names that differ from the source: FinDocType comes from
 * AcciuntngDocumentID, DebitAccountGroupName and CreditAccountGroupName come from DebitAccount and
 * CreditAccount, and InitionalDocumentType comes from the base document's ID. ID is both input and
 * output, so after execution it holds the value the service returns.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Financial.OperationDocuments
{
    [RServiceName("financialshema.Save_Wire", AutoAddErrorParam = true)]
    class SaveWireAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Уникальный ID.
        /// </summary>
        /// <value>
        /// Уникальный ID.
        /// </value>
        [RServiceProperty("ID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Int64)]
        public decimal ID { get; private set; }

        [RServiceProperty("FinDocType")]
        public decimal FinDocType { get; private set; }

        [RServiceProperty("Assignment")]
        public string Assignment { get; private set; }

        [RServiceProperty("EconomicContent")]
        public string EconomicContent { get; private set; }

        [RServiceProperty("ValueDate")]
        public string ValueDate { get; private set; }

        [RServiceProperty("ConversionRateSummaType")]
        public string ConversionRateSummaType { get; private set; }

        [RServiceProperty("DocumentFlags")]
        public string DocumentFlags { get; private set; }

        [RServiceProperty("SignFlag")]
        public Int32 SignFlag { get; private set; }

        [RServiceProperty("Name")]
        public string Name { get; private set; }

        [RServiceProperty("DocumentNumber")]
        public int DocumentNumber { get; private set; }

        /// <summary>
        /// Sent as an integer flag built from the item's boolean OwnerFlag.
        /// </summary>
        [RServiceProperty("OwnerFlag")]
        public Int32 OwnerFlag { get; private set; }

        [RServiceProperty("UniqueNumber")]
        public decimal UniqueNumber { get; private set; }

        [RServiceProperty("KNFType")]
        public string KNFType { get; private set; }

        /// <summary>
        /// Filled from the base document's ID, not from a field of the item.
        /// </summary>
        [RServiceProperty("InitionalDocumentType")]
        public decimal InitionalDocumentType { get; private set; }

        [RServiceProperty("DocumentFormCode")]
        public string DocumentFormCode { get; private set; }

        [RServiceProperty("SvodAssignment")]
        public string SvodAssignment { get; private set; }

        [RServiceProperty("DebetSymbolNationalCurrency")]
        public string DebetSymbolNationalCurrency { get; private set; }

        [RServiceProperty("CreditSymbolNationalCurrency")]
        public string CreditSymbolNationalCurrency { get; private set; }

        [RServiceProperty("DebetSymbolForeignCurrency")]
        public string DebetSymbolForeignCurrency { get; private set; }

        [RServiceProperty("CreditSymbolForeignCurrency")]
        public string CreditSymbolForeignCurrency { get; private set; }

        [RServiceProperty("DebitAccountGroupName")]
        public string DebitAccountGroupName { get; private set; }

        [RServiceProperty("RateMinusAccountGroupName")]
        public string RateMinusAccountGroupName { get; private set; }

        [RServiceProperty("CreditSummType")]
        public string CreditSummType { get; private set; }

        [RServiceProperty("CriterionSwitch")]
        public string CriterionSwitch { get; private set; }

        [RServiceProperty("DifferenceSummType")]
        public string DifferenceSummType { get; private set; }

        [RServiceProperty("DebitSummType")]
        public string DebitSummType { get; private set; }

        [RServiceProperty("CreditAccountGroupName")]
        public string CreditAccountGroupName { get; private set; }

        [RServiceProperty("RateAccountGroupName")]
        public string RateAccountGroupName { get; private set; }

        [RServiceProperty("New")]
        public bool New { get; private set; }

        [RServiceProperty("Deleted")]
        public bool Deleted { get; private set; }

        public SaveWireAdapter(RFinancingItem Wire)
        {
            ID = Wire.ID;
            // The property names differ between the adapter and the item here, so renaming an item
            // property means updating this constructor by hand.
            FinDocType = Wire.AcciuntngDocumentID;
            Assignment = Wire.Assignment;
            EconomicContent = Wire.EconomicContent;
            ValueDate = Wire.ValueDate;
            ConversionRateSummaType = Wire.ConversionRateSummaType;
            DocumentFlags = Wire.DocumentFlags;
            // The explicit cast turns SummFlag into the Int32 that the service parameter expects.
            SignFlag = (Int32)Wire.SummFlag;
            Name = Wire.Name;
            DocumentNumber = Wire.DocumentNumber;
            // True is sent as 1 and false as 0.
            OwnerFlag = Wire.OwnerFlag ? 1 : 0;
            UniqueNumber = Wire.UniqueNumber;
            KNFType = Wire.KNFType;
            DocumentFormCode = Wire.DocumentFormCode;
            SvodAssignment = Wire.SvodAssignment;
            DebetSymbolNationalCurrency = Wire.DebitSymbolNationalCurrency;
            CreditSymbolNationalCurrency = Wire.CreditSymbolNationalCurrency;
            DebetSymbolForeignCurrency = Wire.DebitSymbolForeignCurrency;
            CreditSymbolForeignCurrency = Wire.CreditSymbolForeignCurrency;
            DebitAccountGroupName = Wire.DebitAccount;
            RateMinusAccountGroupName = Wire.RateMinusAccountGroupName;
            CreditSummType = Wire.CreditSummType;
            CriterionSwitch = Wire.CriterionSwitch;
            DifferenceSummType = Wire.DifferenceSummType;
            DebitSummType = Wire.DebitSummType;
            CreditAccountGroupName = Wire.CreditAccount;
            RateAccountGroupName = Wire.RateAccountGroupName;
            // Requires the item's base document to be set.
            InitionalDocumentType = Wire._baseDocument.ID;
            // The item's New and Deleted flags are passed on unchanged.
            New = Wire.New;
            Deleted = Wire.Deleted;
        }


    }
}
