/*
 * Declares what a retail operation phase needs from its document: the payer and recipient with
 * their agreements and chosen identity documents, a third-party recipient, the operation document
 * being created or calculated, the currency, number and special-payment data, and the save steps.
 * Get-only members are supplied by the document itself, and the rest are filled in by the phase.
 */
using System.Collections.Generic;

using QUARATOR.BankOperation;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The document a retail operation phase (cash payment, remittance, communal payment) works on;
    /// RRetailOperPhaseViewModel reads and fills it through these members whatever the document's
    /// own class is.
    /// </summary>
    public interface IRetailOperPhaseDocument : IObject
    {
        RClientSourceDoc CashierDocument { get; }

        string CashSymbolDescription { get; set; }

        IStandardCollectionItem OperationCode1481 { get; set; }

        string PassportOperation { get; set; }

        IObject Payer { get; set; }

        IObject PayerAgree { get; set; }

        IObject Recipient { get; set; }

        IObject RecipientAgree { get; set; }

        RHistoricalClientIdentDoc PayerSelectedDocument { get; set; }

        RHistoricalClientIdentDoc RecipientSelectedDocument { get; set; }

        OperPhaseContractorTypes ClientType { get; }

        ROperationDocument OperationDocumentOnCreation { get; set; }

        /// <summary>
        /// Get-only, like CashierDocument, ClientType, SpecialPayment, CheckIsSpecialPayment and
        /// AccessableAccountingSumStandardTypes: the document works these out and a phase cannot
        /// replace them.
        /// </summary>
        RDraftOperationDocument OperationDocumentParametersOnCalculating { get; }

        IDocument ThirdPartyClientDocument { get; set; }

        RHistoricalClient ThirdPartyRecipientClient { get; set; }

        RHistoricalLegal ThirdPartyRecipientLegal { get; set; }

        BeneficiaryTypes ThirdPartyRecipientType { get; set; }

        RSpecialPayment SpecialPayment { get; }

        RSpecialPaymentTypes CheckIsSpecialPayment { get; }

        ICurrency PaymentCurrency { get; set; }

        string DocumentNumber { get; set; }

        List<RAccountingSumOrFactorStandardTypes> AccessableAccountingSumStandardTypes { get; }

        string Token { get; set; }

        /// <summary>
        /// OnCommit, SaveCalculatedSumm and SaveInVirtualTables are the document's save steps; the
        /// two save methods write through the IRSaveProvider the caller passes in.
        /// </summary>
        void OnCommit();

        void SaveCalculatedSumm(IRSaveProvider pConnection);

        void SaveInVirtualTables(IRSaveProvider pConnection);

        /// <summary>
        /// Returns a retail payment template for the given owner and department; the implementing
        /// document decides which one.
        /// </summary>
        RRetailPaymentTemplate GetPaymentTemplate(RObject owner, IDepartment department);
    }
}
