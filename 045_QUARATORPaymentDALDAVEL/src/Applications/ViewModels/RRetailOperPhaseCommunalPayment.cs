/*
 * Exposes a communal retail payment through the IRetailOperPhaseDocument contract, so
 * operation-phase code can read and set its payer, recipient, third-party beneficiary, client
 * source document and special-payment details. Most interface members forward to inherited
 * properties. Several cast ClientSourceDoc to RBaseClientSourceDoc, so that object must be of that
 * type. A few members are fixed: CashSymbolDescription and RecipientSelectedDocument ignore
 * writes, and ClientType is always Payer. CheckIsSpecialPayment, the SpecialPayment getter and
 * OnCommit all use the shared SpecialPayment object: the first rewrites its type, the second picks
 * a variant by that type, and the third adjusts each variant's New flag.
 */
namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels{
    using QUARATOR.Business;
    using QUARATOR.Business.Payment;
    using QUARATOR.Common;
    using QUARATOR.Business.Agree;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Money;
    using QUARATOR.Business.Client;
    using QUARATOR.Business.Legal;
    using QUARATOR.Core;
    using QUARATOR.Core.ComponentModel;
    using QUARATOR.Collection;
    using System.Collections.Generic;
    using QUARATOR.Business.PaymentTemplate;
    
    
    public class RRetailOperPhaseCommunalPayment : RRetailCommunalPayment, DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument
        {
		
		/// <summary>
		/// All four constructors only pass their argument to the matching RRetailCommunalPayment
		/// constructor and add no state of their own.
		/// </summary>
		public RRetailOperPhaseCommunalPayment() : 
				base()
		{
		}
		
		public RRetailOperPhaseCommunalPayment(decimal id) : 
				base(id)
		{
		}
		
		public RRetailOperPhaseCommunalPayment(bool isNew) : 
				base(isNew)
		{
		}
		
		public RRetailOperPhaseCommunalPayment(QUARATOR.Business.BankOperation.IOperationDocument document) : 
				base(document)
		{
		}
		
		/// <summary>
		/// The cashier document is the same object as the inherited ClientSourceDoc.
		/// </summary>
		RClientSourceDoc DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.CashierDocument
		{
			get
			{
				return this.ClientSourceDoc;
			}
		}
		
		/// <summary>
		/// Reads always return an empty string and writes are discarded, so no cash symbol
		/// description can be stored on this payment.
		/// </summary>
		public string CashSymbolDescription
		{
			get
			{
				return string.Empty;
			}
			set
			{
			}
		}
		
		/// <summary>
		/// The code is kept on the client source document. The setter uses "as", so a value that is
		/// not an RStandardCollectionItem is stored as null instead of throwing.
		/// </summary>
		public QUARATOR.Collection.IStandardCollectionItem OperationCode1481
		{
			get
			{
				return ((RBaseClientSourceDoc)(this.ClientSourceDoc)).OperationCode1481;
			}
			set
			{
				((RBaseClientSourceDoc)(this.ClientSourceDoc)).OperationCode1481 = value as RStandardCollectionItem;
			}
		}
		
		/// <summary>
		/// The passport operation value is kept in the source document's PSPO property.
		/// </summary>
		string DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.PassportOperation
		{
			get
			{
				return ((RBaseClientSourceDoc)(this.ClientSourceDoc)).PSPO;
			}
			set
			{
				((RBaseClientSourceDoc)(this.ClientSourceDoc)).PSPO = value;
			}
		}
		
		QUARATOR.Business.Core.IObject DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.Payer
		{
			get
			{
				return this.Payer;
			}
			set
			{
				Payer = value;
			}
		}
		
		QUARATOR.Business.Core.IObject DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.PayerAgree
		{
			get
			{
				return this.PayerAgree;
			}
			set
			{
				PayerAgree = value;
			}
		}
		
		/// <summary>
		/// The recipient is derived from RecipientAgree.Owner and is null when there is no
		/// recipient agreement. The cast requires that owner to be an RLegal. The setter ignores
		/// writes, so the recipient changes only through RecipientAgree.
		/// </summary>
		QUARATOR.Business.Core.IObject DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.Recipient
		{
			get
			{
				if ((RecipientAgree == null))
				{
					return null;
				}
				return (RLegal)RecipientAgree.Owner;
			}
			set
			{
			}
		}
		
		QUARATOR.Business.Core.IObject DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.RecipientAgree
		{
			get
			{
				return this.RecipientAgree;
			}
			set
			{
				// Any value that is not an RLegalAgree becomes null through "as", which clears the
				// recipient agreement.
				RecipientAgree = value as QUARATOR.Business.Agree.LegalAgree.RLegalAgree;
			}
		}
		
		QUARATOR.BankOperation.ROperationDocument DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.OperationDocumentOnCreation
		{
			get
			{
				return this.OperationDocumentOnCreation;
			}
			set
			{
				OperationDocumentOnCreation = value;
			}
		}
		
		/// <summary>
		/// The third-party document is the source document's EscortDocument.
		/// </summary>
		QUARATOR.Business.Document.IDocument DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.ThirdPartyClientDocument
		{
			get
			{
				return ((RBaseClientSourceDoc)(this.ClientSourceDoc)).EscortDocument;
			}
			set
			{
				((RBaseClientSourceDoc)(this.ClientSourceDoc)).EscortDocument = value;
			}
		}
		
		/// <summary>
		/// This and the next two members map the third-party recipient onto the inherited
		/// BeneficiaryClient, BeneficiaryLegal and BeneficiaryType.
		/// </summary>
		QUARATOR.Business.Client.RHistoricalClient DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.ThirdPartyRecipientClient
		{
			get
			{
				return this.BeneficiaryClient;
			}
			set
			{
				BeneficiaryClient = value;
			}
		}
		
		QUARATOR.Business.Legal.RHistoricalLegal DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.ThirdPartyRecipientLegal
		{
			get
			{
				return this.BeneficiaryLegal;
			}
			set
			{
				BeneficiaryLegal = value;
			}
		}
		
		QUARATOR.Business.Payment.BeneficiaryTypes DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.ThirdPartyRecipientType
		{
			get
			{
				return this.BeneficiaryType;
			}
			set
			{
				BeneficiaryType = value;
			}
		}
		
		QUARATOR.Business.Payment.RSpecialPayment DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.SpecialPayment
		{
			get
			{
				RSpecialPayment result = null;
				// Returns the variant matching the stored type. For example, type IdentPayment
				// returns IdentPayment. Any type other than the three checked falls back to
				// BudgetPayment. The type is whatever was last stored, for instance by reading
				// CheckIsSpecialPayment.
				if ((this.SpecialPayment.SpecialPaymentType == QUARATOR.Business.Payment.RSpecialPaymentTypes.BudgetPayment))
				{
					result = this.SpecialPayment.BudgetPayment;
				}
				else
				{
					if ((this.SpecialPayment.SpecialPaymentType == QUARATOR.Business.Payment.RSpecialPaymentTypes.IdentPayment))
					{
						result = this.SpecialPayment.IdentPayment;
					}
					else
					{
						if ((this.SpecialPayment.SpecialPaymentType == QUARATOR.Business.Payment.RSpecialPaymentTypes.GKXPayment))
						{
							result = this.SpecialPayment.GKXPayment;
						}
						else
						{
							result = this.SpecialPayment.BudgetPayment;
						}
					}
				}
				return result;
			}
		}
		
		QUARATOR.Business.Money.ICurrency DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.PaymentCurrency
		{
			get
			{
				// The currency lives on PaymentSumm, so setting it changes the currency of the
				// payment sum itself.
				return this.PaymentSumm.Currency;
			}
			set
			{
				PaymentSumm.Currency = value;
			}
		}
		
		string DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.DocumentNumber
		{
			get
			{
				// The document number is the source document's Name.
				return this.ClientSourceDoc.Name;
			}
			set
			{
				this.ClientSourceDoc.Name = value;
			}
		}
		
		System.Collections.Generic.List<QUARATOR.Business.Accounting.RAccountingSumOrFactorStandardTypes> DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.AccessableAccountingSumStandardTypes
		{
			get
			{
				// A new list with the same four accounting sum types is built on every read, so a
				// caller can change its copy without affecting later reads.
				return new System.Collections.Generic.List<QUARATOR.Business.Accounting.RAccountingSumOrFactorStandardTypes>(new QUARATOR.Business.Accounting.RAccountingSumOrFactorStandardTypes[] {
                        QUARATOR.Business.Accounting.RAccountingSumOrFactorStandardTypes.OperationSum,
                        QUARATOR.Business.Accounting.RAccountingSumOrFactorStandardTypes.PayerClientFeeSum,
                        QUARATOR.Business.Accounting.RAccountingSumOrFactorStandardTypes.ProviderCommissionSumCashless,
                        QUARATOR.Business.Accounting.RAccountingSumOrFactorStandardTypes.ProviderCommissionDebtSumCashless});
			}
		}
		
		string DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.Token
		{
			get
			{
				// The token is the source document's TokenNumber.
				return((RBaseClientSourceDoc)(this.ClientSourceDoc)).TokenNumber;
			}
			set
			{
				((RBaseClientSourceDoc)(this.ClientSourceDoc)).TokenNumber = value;
			}
		}
		
		QUARATOR.BankOperation.RDraftOperationDocument DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.OperationDocumentParametersOnCalculating
		{
			get
			{
				// A new draft is built on every read. All six object fields start at zero, so a
				// missing agreement leaves its side at zero. Example: with a payer agreement but
				// no recipient agreement, the Primary fields carry the payer agreement's ID,
				// TypeID and creating department ID, while the Secondary fields stay 0.
				QUARATOR.BankOperation.RDraftOperationDocument aRDraftOperationDocument = new QUARATOR.BankOperation.RDraftOperationDocument();
                aRDraftOperationDocument.PrimaryObjectID = 0;
                aRDraftOperationDocument.PrimaryObjectBaseTypeID = 0;
                aRDraftOperationDocument.PrimaryObjectDivisionID = 0;
                aRDraftOperationDocument.SecondaryObjectID = 0;
                aRDraftOperationDocument.SecondaryObjectBaseTypeID = 0;
                aRDraftOperationDocument.SecondaryObjectDivisionID = 0;
                if ((this.PayerAgree != null))
                {
                    // A payer agreement that is not an RBaseAgree is treated like a missing one
                    // and leaves the Primary fields at zero.
                    QUARATOR.Business.Agree.RBaseAgree aRBaseAgree = this.PayerAgree as QUARATOR.Business.Agree.RBaseAgree;
                    if ((aRBaseAgree != null))
                    {
                        aRDraftOperationDocument.PrimaryObjectID = aRBaseAgree.ID;
                        aRDraftOperationDocument.PrimaryObjectBaseTypeID = aRBaseAgree.TypeID;
                        // Reading CreateDepartment.ID requires the agreement to have a creating
                        // department; the same holds for the recipient agreement.
                        aRDraftOperationDocument.PrimaryObjectDivisionID = aRBaseAgree.CreateDepartment.ID;
                    }
                }
                if ((this.RecipientAgree != null))
                {
                    aRDraftOperationDocument.SecondaryObjectID = this.RecipientAgree.ID;
                    aRDraftOperationDocument.SecondaryObjectBaseTypeID = this.RecipientAgree.TypeID;
                    aRDraftOperationDocument.SecondaryObjectDivisionID = this.RecipientAgree.CreateDepartment.ID;
                }
                return aRDraftOperationDocument; 
			}
		}
		
		QUARATOR.Business.Client.RHistoricalClientIdentDoc DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.PayerSelectedDocument
		{
			get
			{
				// The payer's chosen identity document is stored on the client source document.
				return this.ClientSourceDoc.SelectedClientIdentDoc;
			}
			set
			{
				this.ClientSourceDoc.SelectedClientIdentDoc = value;
			}
		}
		
		/// <summary>
		/// There is no recipient identity document here: reads return null and writes are ignored.
		/// </summary>
		public QUARATOR.Business.Client.RHistoricalClientIdentDoc RecipientSelectedDocument
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
		
		/// <summary>
		/// This document always reports the payer as its contractor type.
		/// </summary>
		public DALDAVEL.Applications.ViewModels.OperPhaseContractorTypes ClientType
		{
			get
			{
				return DALDAVEL.Applications.ViewModels.OperPhaseContractorTypes.Payer;
			}
		}

        void DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.SaveInVirtualTables(IRSaveProvider pConnection)
        {
            // Saving into the virtual tables is delegated to the inherited SaveInVirtualTables
            // with the same connection.
            this.SaveInVirtualTables(pConnection);
        }
        RRetailPaymentTemplate DALDAVEL.Applications.ViewModels.IRetailOperPhaseDocument.GetPaymentTemplate(RObject owner, IDepartment department)
        {
            // The template is produced by the inherited CreatePaymentTemplate for the given owner
            // and department.
            return this.CreatePaymentTemplate(owner, department);
        }
        #region ISpecailPayment Members

        /// <summary>
        /// The stored type depends on the Communal source-document kind passed to the static check.
        /// </summary>
        public QUARATOR.Business.Payment.RSpecialPaymentTypes CheckIsSpecialPayment
        {
            get
            {
                // Reading this property has a side effect: it recomputes the special-payment type
                // as a communal payment and stores it before returning it. Reading it can
                // therefore change what the SpecialPayment getter returns.
                this.SpecialPayment.SpecialPaymentType = QUARATOR.Business.Payment.RSpecialPayment.CheckIsSpecialPayment(this, QUARATOR.Business.Payment.RSpecialSourceDocPaymentTypes.Communal);
                return this.SpecialPayment.SpecialPaymentType;
            }
        }
        /// <summary>
        /// Checks the budget, ident and GKX variants independently. A variant is set to New only if
        /// its last action was a delete and it is not already New. The casts require each variant
        /// to be an RSpecialPayment and an RBaseObject.
        /// </summary>
        public void OnCommit()
        {
            if (((QUARATOR.Business.Payment.RSpecialPayment)(this.SpecialPayment.BudgetPayment)).IsDeleteLastAction && !((QUARATOR.Common.RBaseObject)(this.SpecialPayment.BudgetPayment)).New)
            {
                ((QUARATOR.Common.RBaseObject)(this.SpecialPayment.BudgetPayment)).New = true;
            }
            if (((QUARATOR.Business.Payment.RSpecialPayment)(this.SpecialPayment.IdentPayment)).IsDeleteLastAction && !((QUARATOR.Common.RBaseObject)(this.SpecialPayment.IdentPayment)).New)
            {
                ((QUARATOR.Common.RBaseObject)(this.SpecialPayment.IdentPayment)).New = true;
            }
            if (((QUARATOR.Business.Payment.RSpecialPayment)(this.SpecialPayment.GKXPayment)).IsDeleteLastAction && !((QUARATOR.Common.RBaseObject)(this.SpecialPayment.GKXPayment)).New)
            {
                ((QUARATOR.Common.RBaseObject)(this.SpecialPayment.GKXPayment)).New = true;
            }
        }
        #endregion

        /// <summary>
        /// Adds nothing to the base implementation and passes the connection straight through.
        /// </summary>
        public void SaveCalculatedSumm(IRSaveProvider pConnection)
        {
            base.SaveCalculatedSumm(pConnection);
        }
    }
}
