/*
 * Adapts a cash client source document to the retail operation phase document contract, so the
 * shared retail phase view model can drive it. Recipient, third-party document, document number,
 * token, recipient identity document, operation code and currency map onto existing base-class
 * members. Payer-side, template, special-payment, calculation-draft and state members return null
 * or fixed values and ignore writes. The linked operation document is loaded lazily from this
 * document's ID on first read. The explicit interface save methods forward to the base class
 * implementations.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Data.DALDAVEL;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Legal;
using QUARATOR.Common;
using QUARATOR.Security;
using QUARATOR.Collection;
using QUARATOR.Business.Document;
using QUARATOR.Client.DALDAVEL;
using QUARATOR.Business.SalesDeal;
using QUARATOR.Payment.DALDAVEL.Collections;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Core.BaseObject;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Money;
using QUARATOR.Business.CardAccountAgreeCollecting;
using QUARATOR.Business.Core.BaseObjectAttributeCollecting;
using QUARATOR.Business.TypeManager;
using IState = QUARATOR.Business.TypeManager.IState;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Settlement;
using QUARATOR.BankOperation;


namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    public class DIACashPaymentDocument : RClientSourceDoc, IRetailOperPhaseDocument
    {
        #region ctor

        public DIACashPaymentDocument()
        { }

        /// <summary>
        /// Cache for OperationDocumentOnCreation; it stays null until the first read or an explicit
        /// set.
        /// </summary>
        private ROperationDocument operationDocumentOnCreation = null;

        public DIACashPaymentDocument(decimal id)
            : base(id)
        {}

        public DIACashPaymentDocument(Boolean isNew)
            : base(isNew)
        { }
        
        #endregion

        #region Свойства

        public IObject Payer
        {
            get
            {
                // No payer is exposed here, and the setter discards any value it is given.
                return null;
            }
            set{ }
        }

        public IObject Recipient
        {
            get
            {
                return this.Client;
            }
            set
            {
                // The cast yields null for any object that is not an RHistoricalClient, so
                // assigning another type clears the client.
                this.Client = value as RHistoricalClient;
            }
        }

        public IObject PayerAgree
        {
            get { return null; }
            set { }
        }

        public IObject RecipientAgree
        {
            get { return null; }
            set { }
        }

        public IDocument ThirdPartyClientDocument
        {
            get
            {
                return this.EscortDocument;
            }
            set
            {
                this.EscortDocument = value;
            }
        }

        public ROperationDocument OperationDocumentOnCreation
        {
            get
            {
                // On the first read, an ROperationDocument is built from this document's own ID
                // and loaded. Later reads return the cached instance. Assigning null through the
                // setter forces a fresh load on the next read.
                if (this.operationDocumentOnCreation == null)
                {
                    operationDocumentOnCreation = new ROperationDocument (ID);
                    this.operationDocumentOnCreation.Load();
                }
                return this.operationDocumentOnCreation;
            }
            set
            {
                this.operationDocumentOnCreation = value;
            }
        }

        public RClientSourceDoc CashierDocument
        {
            get
            {
                // The document serves as its own cashier document.
                return this;
            }
        }

        public string CashSymbolDescription
        {
            get { return String.Empty; }
            set{}
        }

        public IStandardCollectionItem OperationCode1481
        {
            get
            {
                return base.OperationCode1481;
            }
            set
            {
                // As with Recipient, a value that is not an RStandardCollectionItem is stored as
                // null.
                base.OperationCode1481 = value as RStandardCollectionItem;
            }
        }

        public string PassportOperation
        {
            get
            {
                return this.PSPO;
            }
            set
            {
                this.PSPO = value;
            }
        }

        public RHistoricalClient ThirdPartyRecipientClient
        {
            get
            {
                return null;
            }
            set{}
        }

        public RHistoricalLegal ThirdPartyRecipientLegal
        {
            get
            {
                return null;
            }
            set { }
        }

        public BeneficiaryTypes ThirdPartyRecipientType
        {
            get
            {
                // The third-party recipient type is fixed at Client, while both third-party
                // recipient accessors return null and ignore writes.
                return BeneficiaryTypes.Client;
            }
            set{}
        }


        public RSpecialPayment SpecialPayment
        {
            get
            {
                return null;
            }
        }

        public ICurrency PaymentCurrency
        {
            get
            {
                // Both accessors go through Sum, so they rely on Sum being set.
                return this.Sum.Currency;
            }
            set { this.Sum.Currency = value; }
        }

        public string DocumentNumber
        {
            get
            {
                return this.Name;
            }
            set
            {
                this.Name = value;
            }
        }

        public System.Collections.Generic.List< RAccountingSumOrFactorStandardTypes > AccessableAccountingSumStandardTypes
        {
            get
            {
                // A new list is built on every read, so changing it affects no later read. It
                // offers only the operation sum and the recipient client fee sum, the same two
                // types that the view model's SetAccountingSum writes.
                return new System.Collections.Generic.List<RAccountingSumOrFactorStandardTypes>() {
                    RAccountingSumOrFactorStandardTypes.OperationSum, 
                    RAccountingSumOrFactorStandardTypes.RecipientClientFeeSum};
            }
        }

        public RDraftOperationDocument OperationDocumentParametersOnCalculating
        {
            get
            {
                return null;
            }
        }

        public string Token
        {
            get
            {
                return this.TokenNumber;
            }
            set
            {
                this.TokenNumber = value;
            }
        }

        public RHistoricalClientIdentDoc PayerSelectedDocument
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public RHistoricalClientIdentDoc RecipientSelectedDocument
        {
            get
            {
                // The recipient's identity document is the base class's selected client identity
                // document, while the payer-side counterpart returns null.
                return this.SelectedClientIdentDoc;
            }
            set
            {
                this.SelectedClientIdentDoc = value;
            }
        }

        public OperPhaseContractorTypes ClientType
        {
            get
            {
                return OperPhaseContractorTypes.Payer;
            }
        }

        #endregion

        #region Методы

        /// <summary>
        /// Templates are not supported here; this always returns null.
        /// </summary>
        public RRetailPaymentTemplate GetPaymentTemplate(RObject owner, IDepartment department)
        {
            return null;
        }

        public RSpecialPaymentTypes CheckIsSpecialPayment
        {
            get { return RSpecialPaymentTypes.None; }
        }

        /// <summary>
        /// Commit hook with nothing to do for this document.
        /// </summary>
        public void OnCommit()
        {
        }

        /// <summary>
        /// Explicit implementation, so an interface call reaches the base class's virtual-table
        /// save.
        /// </summary>
        void IRetailOperPhaseDocument.SaveInVirtualTables(IRSaveProvider pConnection)
        {
            base.SaveInVirtualTables(pConnection);
        }

        void IRetailOperPhaseDocument.SaveCalculatedSumm(IRSaveProvider a)
        {
            // Forwards the calculated sums save to the base class unchanged.
            base.SaveCalculatedSumm(a);
        }
        #endregion
      
        public IState State
        {
            // No type-manager state is exposed.
            get { return null; }
        }
    }
}
