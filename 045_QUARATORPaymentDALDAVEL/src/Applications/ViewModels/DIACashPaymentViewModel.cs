/*
 * A retail operation phase view model for a cash payment. It creates or loads the
 * DIACashPaymentDocument, copies edits to the purpose text and the analytical sign into it, and
 * fills the operation sum and the recipient fee sum from calculated sums. In creation mode it sets
 * defaults for empty fields. Two commands set the recipient, either from a preset client or from
 * the client of a source document loaded by the payment's primary object ID. Validation requires
 * an analytical sign and a recipient identity document whose type has a nonzero ID.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;
using QUARATOR.Business.Legal;
using QUARATOR.Activity.Decorators.Search;
using QUARATOR.Business.Payment;
using QUARATOR.Activity.Core.SearchDescrpitors;
using QUARATOR.Common.SearchDescriptors;
using QUARATOR.Business.SalesDeal;
using QUARATOR.Client.DALDAVEL;
using QUARATOR.Collection;
using QUARATOR.Legal.DALDAVEL.Collections;
using QUARATOR.Core;
using QUARATOR.Data.DALDAVEL;
using QUARATOR.Payment.DALDAVEL.Collections;
using QUARATOR.Payment.CardAccountAgreeCollecting;
using QUARATOR.Payment.PaymentTemplateCollecting;
using QUARATOR.Business.CardAccountAgreeCollecting;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Money;
using QUARATOR.Collection.Core;
using QUARATOR.BankOperation;
using QUARATOR.Financial.DALDAVEL.Collections;
using QUARATOR.Business.Financial;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.TypeManager;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Client;
using IDocument = QUARATOR.Business.Document.IDocument;
using IState = QUARATOR.Business.TypeManager.IState;
using QUARATOR.BankOperation.DALDAVEL.Collections;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
	public class DIACashPaymentViewModel : QUARATOR.Payment.DALDAVEL.Applications.ViewModels.RRetailOperPhaseViewModel
	{
		#region ctor

		/// <summary>
		/// Backing field for the lazily loaded DIADocument; it stays null until the first read or
		/// an explicit set.
		/// </summary>
		private QUARATOR.Business.Payment.RClientSourceDoc dIADocument;
		public DIACashPaymentViewModel(IActivity activity)
			: base(activity)
		{ }

		#endregion

		#region Свойства

		private DIACashPaymentDocument cashPayment;
		/// <summary>
		/// Платеж из кассы
		/// </summary>
		public DIACashPaymentDocument CashPayment
		{
			get
			{
				return this.cashPayment;
			}
			set
			{
				this.cashPayment = value;
				RaisePropertyChanged(() => this.CashPayment);
			}
		}

		public RClientSourceDoc DIADocument
		{
			get
			{
				// On the first read, this loads an RClientSourceDoc by the ID of the cash
				// payment's primary object. CashPayment and its PrimaryObject must already be set.
				if (dIADocument == null)
				{
					this.dIADocument = new RClientSourceDoc(this.CashPayment.PrimaryObject.ID);
					this.dIADocument.Load();
				}
				return dIADocument;
			}
			set
			{
				dIADocument = value;
				this.RaisePropertyChanged(() => this.DIADocument);
			}
		}

		public override string AssignmentText
		{
			get
			{
				return base.AssignmentText;
			}
			set
			{
				base.AssignmentText = value;
				// Keeps the document's Description in step with the purpose text, so CashPayment
				// must exist before this is assigned.
				CashPayment.Description = base.AssignmentText;
			}
		}

		public override RAdap AdditionalAnaliticalSign
		{
			get
			{
				return base.AdditionalAnaliticalSign;
			}
			set
			{
				base.AdditionalAnaliticalSign = value;
				// Only the sign's ID is stored on the document, or null when the sign is cleared.
				CashPayment.ADAP = AdditionalAnaliticalSign == null ? (decimal?)null : AdditionalAnaliticalSign.ID;
			}
		}

		public override Boolean IsMultiCurrencyDocument
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region Методы

		protected override IRetailOperPhaseDocument GetPhaseDocumentOnCreate(IOperationDocument operationDocument)
		{
			// The field is cleared first, so if building the document throws, no previous payment
			// stays attached.
			this.CashPayment = null;
			if (operationDocument != null)
			{
				// For primary object type ID 986, the payment is built from the draft's primary
				// object ID. Otherwise it is built from the draft's own ID and loaded at once.
				if ((operationDocument as IOperationDocument).PrimaryObjectTypeID == 986)
				{
					this.CashPayment = new DIACashPaymentDocument((operationDocument as IDraftOperationDocument).PrimaryObjectID);
				}
				else
				{
					CashPayment = new DIACashPaymentDocument((operationDocument as IDraftOperationDocument).ID);
					CashPayment.Load();
				}
			}
			else
				this.CashPayment = new DIACashPaymentDocument(true);

			// Any document that is not new is loaded here, which covers the case built from the
			// primary object ID.
			if (!this.CashPayment.New)
			{
				this.CashPayment.Load();
			}
			return this.CashPayment;
		}

		protected override void FillFromSelectedTemplate(RRetailPaymentTemplate template)
		{
		}

		/// <summary>
		/// Установка суммы для документа
		/// </summary>
		protected override void SetAccountingSum(RAccountingSumOrFactorCollection sums, Boolean forceMode)
		{
			// In force mode, earlier forced values are discarded and every matching sum overwrites
			// the document. Otherwise a sum is written only while the document's amount is still
			// empty. For example, with forceMode false and Sum.Amount already 100, an OperationSum
			// of 120 is ignored. With forceMode true, the amount becomes 120 and the sum is
			// recorded under PaymentSumm.
			if (forceMode)
				this.ForceCalculatedSumms.Clear();
			foreach (RAccountingSumOrFactor sum in sums)
			{
				if (sum.StandardSumType == RAccountingSumOrFactorStandardTypes.OperationSum)
				{
					if (forceMode || !this.CashPayment.Sum.Amount.HasValue)
					{
						this.CashPayment.Sum.Amount = sum.Sum.Amount;
						// The operation sum's currency is set through the view model's
						// PaymentCurrency, while the fee currency is written straight onto the
						// document.
						this.PaymentCurrency = sum.Sum.Currency;

						if (forceMode)
							this.ForceCalculatedSumms.Add("PaymentSumm", sum);
					}
				}
				else if (sum.StandardSumType == RAccountingSumOrFactorStandardTypes.RecipientClientFeeSum)
				{
					if (forceMode || !this.CashPayment.OperationFeeSum.Amount.HasValue)
					{
						this.CashPayment.OperationFeeSum.Amount = sum.Sum.Amount;
						this.CashPayment.OperationFeeSum.Currency = sum.Sum.Currency;
						if (forceMode)
							this.ForceCalculatedSumms.Add("RecipientFee", sum);
					}
				}
				// These two lines run once per sum, whatever its type, so any non-empty collection
				// leaves the Main tab selected.
				this.TabItemSelectedName = "Main";
				this.RaisePropertyChanged(() => this.ForceCalculatedSumms);
			}
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// Copies the stored description and analytical sign into the view model. Because the
			// overridden setters write back, the document receives its own values again.
			this.AssignmentText = this.CashPayment.Description;

			if (this.CashPayment.ADAP != null)
			{
				this.AdditionalAnaliticalSign = AdditionalAnaliticalSignCollection.Find(this.CashPayment.ADAP.Value);
			}
			// Creation mode fills only empty fields: a document number, a default purpose when
			// none is selected or typed, and a default cash symbol when none is set or its code
			// matches the empty symbol's code, ignoring case.
			if (IsCreationMode)
			{
				if (String.IsNullOrEmpty(this.DocumentNumber))
				{
					try
					{
						this.DocumentNumber = GetDocumentNumber();
					}
					catch (RGeneralException ex)
					{
						// A failure to obtain a number is shown to the user, and initialization
						// continues with the number still empty.
						this.ShowErrors(ex);
					}
				}
				if ((this.SelectedAssignment == null) && (String.IsNullOrEmpty(this.AssignmentText)))
				{
					this.SelectedAssignment = this.DefaultAssignment;
				}
				if ((this.CashSymbol == null) || this.CashSymbol.Code.Equals(RCashSymbol.Empty.Code, StringComparison.InvariantCultureIgnoreCase))
				{
					this.CashSymbol = this.DefaultCashSymbol;
				}
			}
		}

		/// <summary>
		/// Метод, выполняющий действия перед проверкой ввода пользователем
		/// всех необходимых данных в документ.
		/// </summary>
		/// <param name="errors">Список ошибок, возникающих при проверке</param>
		protected override void PrevValidate(RErrorCollection errors)
		{
			// Errors are added to the collection rather than thrown, so both checks can report
			// together.
			if (AdditionalAnaliticalSign == null)
				errors.Add(new RGeneralException("Не задан тип получателя"));

			if ((RecipientSelectedDocument == null) || (RecipientSelectedDocument.Type == null) ||
				(RecipientSelectedDocument.Type.ID == 0)) errors.Add(new RGeneralException("Не задан документ получателя"));
		}

		private void SetPresetRecipient()
		{
			this.Recipient = this.PresetClient;
			this.Recipient.New = true;
			this.FixRecipient = true;
		}

		private void SetRecipientFromDIA()
		{
			// Builds a fresh client from the source document's client ID and type and loads it.
			// The first active identity document becomes the selected one, or none when the list
			// is empty. The analytical sign is looked up by ID 1.
			this.Recipient = new RHistoricalClient(this.DIADocument.Client.ID, this.DIADocument.Client.TypeID);
			this.Recipient.Load();
			this.Recipient.New = true;
			RHistoricalClient recipien = Recipient as RHistoricalClient;
			RecipientSelectedDocument = recipien.ActiveIdentDocs.Count > 0 ? recipien.ActiveIdentDocs[0] : null;
			AdditionalAnaliticalSign = AdditionalAnaliticalSignCollection.Find(1);
		}
		#endregion

		#region Команды

		public System.Windows.Input.ICommand SetRecipientClientCommand
		{
			get
			{
				// A new command object is created on every read of this property.
				return new RDelegateCommand(() => this.SetPresetRecipient());
			}
		}

		public System.Windows.Input.ICommand SetRecipientClientFromDIACommand
		{
			get
			{
				return new RDelegateCommand(() => this.SetRecipientFromDIA());
			}
		}
		#endregion

	}
}
