/*
 * Adapts a retail remittance entity to the IRetailOperPhaseDocument contract used by the
 * operation-phase screen. Most members forward to the inherited ClientSourceDoc or to base members
 * such as Number, PSPO, Sum and PayerAgree. Several members return fixed values and ignore writes.
 * OperationDocumentOnCreation is loaded from this object's ID on first read and then cached. The
 * two save methods call the base implementations.
 */
using System.Collections.Generic;
using QUARATOR.BankOperation;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core.Provider;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// Inherits the remittance data and persistence; the members below only reshape it for the
	/// interface.
	/// </summary>
	public class DIARemittancePaymentDocument : RBaseRetailRemittance, IRetailOperPhaseDocument
	{
		/// <summary>
		/// Cache behind OperationDocumentOnCreation; it stays null until the first read or an
		/// explicit set.
		/// </summary>
		ROperationDocument operationDocumentOnCreation;

		#region Конструкторы
		public DIARemittancePaymentDocument() : base() { }

		public DIARemittancePaymentDocument(decimal iD) : base(iD) { }

		/// <summary>
		/// New-document constructor; it passes the base the typical operation document obtained for
		/// the fixed value 9.
		/// </summary>
		public DIARemittancePaymentDocument(bool isNew)
		   : base(isNew, RTypicalOperationDocument.GetTypicalOperationDocument(9))
        {
        }

        #endregion

        #region Свойства
        /// <summary>
        /// Typed as the base class so that member access reaches inherited members this class hides
        /// with IObject-typed versions, as RecipientAgree below does.
        /// </summary>
        private RBaseRetailRemittance Remittance
        {
            get { return this; }
        }

        public IObject Payer
		{
		    // The payer is the owner of the payer agreement, so with no agreement there is no
		    // payer.
		    get { return base.PayerAgree == null ? null : base.PayerAgree.Owner; }
		    set
		    {
		        // With no payer agreement the write is dropped; a value that is not ILegal stores
		        // null as owner.
		        if (base.PayerAgree != null)
		            base.PayerAgree.Owner = (IClient)(value as ILegal);
		    }
		}

		public IObject Recipient
		{
            get { return ClientSourceDoc.Client; }
			// A value that is not an RHistoricalClient clears the client, because the as-cast
			// yields null.
			set { ClientSourceDoc.Client = value as RHistoricalClient; }
		}

		public IObject PayerAgree
		{
            get { return base.PayerAgree; }
			// Same as-cast rule: a non-RBaseAgree value stores null.
			set { base.PayerAgree = value as RBaseAgree; }
		}

		public IObject RecipientAgree
		{
			get { return Remittance.RecipientAgree; }
			set { Remittance.RecipientAgree = value as RBaseAgree; }
		}

		public IDocument ThirdPartyClientDocument
		{
			get { return ClientSourceDoc.EscortDocument; }
			set { ClientSourceDoc.EscortDocument = value; }
		}

		public ROperationDocument OperationDocumentOnCreation
		{
            get
            {
                // Lazy load on first read, so the first access costs a Load and later reads reuse
                // the cached object until a setter replaces it.
                if (operationDocumentOnCreation == null)
                {
                    operationDocumentOnCreation = new ROperationDocument(ID);
                    operationDocumentOnCreation.Load();
                }
                return operationDocumentOnCreation;
            }
			set { operationDocumentOnCreation = value; }
		}

		public RClientSourceDoc CashierDocument
		{
			get { return ClientSourceDoc; }
		}

		public string CashSymbolDescription
		{
			// Always null; writes are discarded.
			get { return null; }
			set { }
		}

		public IStandardCollectionItem OperationCode1481
		{
			get
			{
				return ClientSourceDoc.OperationCode1481;
			}
			set
			{
				ClientSourceDoc.OperationCode1481 = value as RStandardCollectionItem;
			}
		}

		public string PassportOperation
		{
            get { return PSPO; }
            set { PSPO = value; }
		}

		public RHistoricalClient ThirdPartyRecipientClient
		{
			// The third-party recipient members report empty or default values and discard writes;
			// the view model keeps its own third-party client.
			get { return null; }
			set { }
		}

		public RHistoricalLegal ThirdPartyRecipientLegal
		{
			get { return null; }
			set { }
		}

		BeneficiaryTypes IRetailOperPhaseDocument.ThirdPartyRecipientType
		{
			get { return default(BeneficiaryTypes); }
			set { }
		}

		public RSpecialPayment SpecialPayment
		{
			get { return null; }
		}

		public ICurrency PaymentCurrency
		{
            get { return Sum.Currency; }
            set { Sum.Currency = value; }
		}

		public string DocumentNumber
		{
            get { return Number; }
            set { Number = value; }
		}

		/// <summary>
		/// Builds a new list on each read, limited to the operation sum and the recipient fee sum.
		/// </summary>
		public List<RAccountingSumOrFactorStandardTypes> AccessableAccountingSumStandardTypes
		{
			get
			{
				return new List<RAccountingSumOrFactorStandardTypes>()
				{
					RAccountingSumOrFactorStandardTypes.OperationSum,
                    RAccountingSumOrFactorStandardTypes.RecipientClientFeeSum
                };
			}
		}

		public RDraftOperationDocument OperationDocumentParametersOnCalculating
		{
			get { return null; }
		}

		public string Token
		{
			get { return ClientSourceDoc.TokenNumber; }
			set { ClientSourceDoc.TokenNumber = value; }
		}

		public RHistoricalClientIdentDoc PayerSelectedDocument
		{
			get { return null; }
			set { }
		}

		public RHistoricalClientIdentDoc RecipientSelectedDocument
		{
			get { return ClientSourceDoc.SelectedClientIdentDoc; }
			set { ClientSourceDoc.SelectedClientIdentDoc = value; }
		}

        #endregion

        #region Методы
        /// <summary>
        /// Public forwarder so the interface can reach the inherited save.
        /// </summary>
        public void SaveInVirtualTables(IRSaveProvider pConnection)
        {
            base.SaveInVirtualTables(pConnection);
        }

        public RRetailPaymentTemplate GetPaymentTemplate(RObject owner, IDepartment department)
		{
			return null;
		}

		public RSpecialPaymentTypes CheckIsSpecialPayment
		{
			// Fixed answers: never a special payment, and the contractor is always the recipient.
			get { return RSpecialPaymentTypes.None; }
		}

		public OperPhaseContractorTypes ClientType
		{
			get { return OperPhaseContractorTypes.Recipient; }
		}

		/// <summary>
		/// Commit needs no extra work here.
		/// </summary>
		public void OnCommit() { }

		/// <summary>
		/// Public forwarder to the inherited calculated-sum save.
		/// </summary>
		public void SaveCalculatedSumm(IRSaveProvider pConnection)
        {
            base.SaveCalculatedSumm(pConnection);
        }
        #endregion
    }
}
