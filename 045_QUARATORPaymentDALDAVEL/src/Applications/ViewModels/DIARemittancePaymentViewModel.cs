/*
 * View model for a remittance payment screen, built on RRetailOperPhaseViewModel.
 * GetPhaseDocumentOnCreate creates or loads the DIARemittancePaymentDocument, and most properties
 * then read or write through it and raise change notifications. Two recipients are tracked: the
 * visitor in Recipient and the remittance's RecipientClient. setRemittanceRecipient arms the next
 * Recipient assignment to copy the visitor across, and isRecipientClientFromDIA records that the
 * remittance recipient came from the registry document in DIADocument. The commands ask for
 * confirmation with message boxes. Validate requires an additional analytical sign and a typed
 * recipient document.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Payment;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.CoreActivities;
using QUARATOR.Collection;
using QUARATOR.Business.Document;
using QUARATOR.BusinessFactory;
using QUARATOR.BankProduct;
using QUARATOR.Business.PersonalFin.PersonalAccount;
using QUARATOR.Business.Document.UnexecutedDocuments;
using QUARATOR.Business.Security;
using QUARATOR.Business;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{

	public class DIARemittancePaymentViewModel : RRetailOperPhaseViewModel
    {
		#region Поля
		private DIARemittancePaymentDocument remittancePayment;
		/// <summary>
		/// Lazily loaded registry document; see DIADocument.
		/// </summary>
		private RClientSourceDoc dIADocument;
		/// <summary>
		/// Client edited in the third-party recipient form; it is written back to the remittance
		/// when the form closes.
		/// </summary>
		private RHistoricalClient thirdPartyRecipientClient;
		/// <summary>
		/// Set when the remittance recipient was copied from the registry. It makes opening the
		/// third-party form ask before editing.
		/// </summary>
		private bool isRecipientClientFromDIA = false;
		/// <summary>
		/// One-shot flag: when true, the next Recipient assignment copies RecipientClient into the
		/// remittance and then resets the flag.
		/// </summary>
		private bool setRemittanceRecipient;
		#endregion

		#region Конструкторы
		public DIARemittancePaymentViewModel(IActivity activity) : base(activity) { }
        #endregion

        #region Свойства
        public RDepartment CreationDepartment
		{
			get
			{
				// In creation mode this is the parent of the current script department. Otherwise
				// it is the department stored on the remittance.
				if (IsCreationMode)
				{
					return ScriptState.Department.ParentOwner1 as RDepartment;
				}
				else
				{
					return Remittance.CreationDepartment;
				}
			}
		}

		public RDepartment RecipientDepartment
		{
			get
			{
				// Null without a recipient agreement; otherwise it is the parent of the
				// agreement's creation department.
				return Remittance.RecipientAgree == null ? null : Remittance.RecipientAgree.CreateDepartment.ParentOwner1 as RDepartment;
			}
		}

		public DIARemittancePaymentDocument RemittancePayment
		{
			get
			{
				return this.remittancePayment;
			}
			set
			{
				this.remittancePayment = value;
				RaisePropertyChanged(() => RemittancePayment);
			}
		}

		public RBaseRetailRemittance Remittance
		{
			get
			{
				return this.RemittancePayment;
			}
		}

		public RClientSourceDoc DIADocument
		{
			get
			{
				if (dIADocument == null)
				{
					// Built from the ID of the ClientSourceDoc's primary object and loaded once;
					// it is cached until the setter replaces it.
					dIADocument = new RClientSourceDoc(RemittancePayment.ClientSourceDoc.PrimaryObject.ID);
					dIADocument.Load();
				}
				return this.dIADocument;
			}
			set
			{
				this.dIADocument = value;
				RaisePropertyChanged(() => DIADocument);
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
				// Kept in step with the document Description, which OnInitialize reads back into
				// AssignmentText.
				RemittancePayment.Description = base.AssignmentText;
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
				// Only the sign's ID is stored as ADAP; OnInitialize finds the sign again by that
				// ID.
				RemittancePayment.ClientSourceDoc.ADAP = base.AdditionalAnaliticalSign == null ? null : (decimal?)base.AdditionalAnaliticalSign.ID;
			}
		}

		public RBank PayerBank
		{
			get
			{
				return Remittance.Payer.Bank;
			}
			set
			{
				Remittance.Payer.Bank = value;
				RaisePropertyChanged(() => PayerBank);
			}
		}

		public RBank RecipientBank
		{
			get
			{
				return Remittance.Recipient.Bank;
			}
			set
			{
				Remittance.Recipient.Bank = value;
				RaisePropertyChanged(() => RecipientBank);
			}
		}

		public RBaseRemittanceContractor RemittancePayer
		{
			get
			{
				return Remittance.Payer;
			}
		}

		public RBaseRemittanceContractor RemittanceRecipient
		{
			get
			{
				return Remittance.Recipient;
			}
		}

		public override IObject Recipient
		{
			get
			{
				return base.Recipient;
			}
			set
			{
				base.Recipient = value;
				// Copies the visitor into the remittance only when the flag was armed by an
				// agreement change or a recipient pick.
				if (setRemittanceRecipient)
				{
					Remittance.RecipientClient = RecipientClient;
					setRemittanceRecipient = false;
				}
				RaisePropertyChanged(() => RemittanceRecipient);
				// Defaults to the first active identity document, or null when there is none,
				// which Validate then reports.
				RecipientSelectedDocument = RecipientClient != null && RecipientClient.ActiveIdentDocs.Count > 0 ? RecipientClient.ActiveIdentDocs[0] : null;
			}
		}

		public override IObject RecipientAgree
		{
			get
			{
				return base.RecipientAgree;
			}
			set
			{
				// Acts only on a real change. It arms the copy flag and sets the visitor to the
				// remittance recipient's agent, which is null if the agent is not an
				// RHistoricalClient.
				if (base.RecipientAgree != value)
				{
					base.RecipientAgree = value;
					setRemittanceRecipient = true;
					Recipient = Remittance.Recipient.Agent as RHistoricalClient;
					RaisePropertyChanged(() => RemittanceRecipient);
					RaisePropertyChanged(() => RecipientBank);
				}
			}
		}

		public RemittanceDirection Direction
		{
			get
			{
				return Remittance.Direction;
			}
			set
			{
				Remittance.Direction = value;
				RaisePropertyChanged(() => Direction);
				// Changing direction clears the recipient agreement; if it is already null, the
				// setter above does nothing.
				RecipientAgree = null;
			}
		}

		public override RNamedNullableValueListBase GetAnyAgreeTypicalOperationParameters
		{
			get
			{
				RNamedNullableValueListBase namedNullableValueList = new RNamedNullableValueList();
				namedNullableValueList.AddRange(base.GetAnyAgreeTypicalOperationParameters);

				// Adds a currency filter as the integer text of the currency ID, for example ID 12
				// gives "12".
				RNamedNullableValue curValue = new RNamedNullableValue("curclist", new StringWrapper(Convert.ToInt64(PaymentCurrency.ID).ToString()));
				namedNullableValueList.Add(curValue);
				// A client filter is added only for a preset client with a positive ClientId.
				if (PresetClient != null && PresetClient.ClientId > 0)
				{
					curValue = new RNamedNullableValue("clientlist", new StringWrapper(Convert.ToInt64(PresetClient.ClientId).ToString()));
					namedNullableValueList.Add(curValue);
				}
				return namedNullableValueList;
			}
		}

		public IDictionary<RemittanceTransferType, string> TransferTypes
		{
			get
			{
				return RBaseRetailRemittance.TransferTypesList;
			}
		}

		public IDictionary<RemittanceCharges, string> ChargesTypes
		{
			get
			{
				return EnumUtility.GetDictionary<RemittanceCharges>(false);
			}
		}

		public override RHistoricalClient ThirdPartyRecipientClient
		{
			get
			{
				return thirdPartyRecipientClient;
			}
			set
			{
				thirdPartyRecipientClient = value;
				RaisePropertyChanged(() => ThirdPartyRecipientClient);
			}
		}

        

        public override bool IsMultiCurrencyDocument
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
            // Reset first so a failed build does not leave the previous document in place.
            RemittancePayment = null;
            if (operationDocument == null)
            {
                RemittancePayment = new DIARemittancePaymentDocument(true);
            }
            else
            {
                // For this primary object type the document is built from the primary object ID
                // and left unloaded; the check below loads it.
                if (operationDocument.PrimaryObjectTypeID == 987)
                {
                    RemittancePayment = new DIARemittancePaymentDocument(operationDocument.PrimaryObjectID);
                }
                else
                {
                    // Other types load by the operation document ID. If no payer agreement is set,
                    // the primary object is fetched as a legal agreement and the payer is marked
                    // as a legal person.
                    RemittancePayment = new DIARemittancePaymentDocument(operationDocument.ID);
                    RemittancePayment.Load();
                    if (RemittancePayment.PayerAgree == null)
                    {
                        RemittancePayment.PayerAgree = RBusinessObjectFactory.Current.GetObject(operationDocument.PrimaryObjectID, typeof(RLegalAgree)) as RLegalAgree;
                        Remittance.Payer.Type = RemittanceRecipientType.LegalPerson;
                    }
                    Remittance.Recipient.Type = RemittanceRecipientType.NaturalPerson;
                }
            }
            // Loads any existing document that is not yet loaded, such as one from the branch
            // above.
            if (!RemittancePayment.New && !RemittancePayment.IsLoad)
            {
                RemittancePayment.Load();
            }				
            return RemittancePayment;
		}
				
		/// <summary>
		/// Selecting a template changes nothing on this screen.
		/// </summary>
		protected override void FillFromSelectedTemplate(RRetailPaymentTemplate template)
		{

		}

		/// <summary>
		/// Only the recipient fee sum is applied. In force mode it always overwrites and is
		/// recorded under "RecipientFee". Otherwise it fills only an empty amount: with an existing
		/// fee of 10 and a calculated 15, the non-force call keeps 10 and the force call sets 15.
		/// </summary>
		protected override void SetAccountingSum(RAccountingSumOrFactorCollection sums, bool forceMode)
		{
			if (forceMode)
			{
				this.ForceCalculatedSumms.Clear();
			}
			foreach (RAccountingSumOrFactor accountingSumOrFactor in sums)
			{
				if (accountingSumOrFactor.StandardSumType == RAccountingSumOrFactorStandardTypes.RecipientClientFeeSum)
				{
					if (forceMode || RemittancePayment.RecipientFeeSum.Amount == null)
					{
						RemittancePayment.RecipientFeeSum.Amount = accountingSumOrFactor.Sum.Amount;
						RemittancePayment.RecipientFeeSum.Currency = accountingSumOrFactor.Sum.Currency;
						if (forceMode)
						{
							this.ForceCalculatedSumms.Add("RecipientFee", accountingSumOrFactor);
						}
					}
				}
				// Runs once per item, so an empty collection leaves the tab and the notification
				// untouched.
				TabItemSelectedName = "Main";
				RaisePropertyChanged(() => ForceCalculatedSumms);
			}
		}

		protected override void OnVirtCalculate()
		{
			base.OnVirtCalculate();
			if (IsCreationMode)
			{
				// The default correspondent agreement is computed after the base calculation, and
				// only when creating.
				Remittance.CalculateDefaultCorrespondentAgree();
			}
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// Pulls the stored description into the screen's assignment text before any
			// defaulting.
			AssignmentText = RemittancePayment.Description;
			if (IsCreationMode)
			{
				if (string.IsNullOrEmpty(DocumentNumber))
				{
					try
					{
						DocumentNumber = GetDocumentNumber();
					}
					catch (RGeneralException ex)
					{
						// A numbering failure is shown rather than thrown, so the number stays
						// empty.
						ShowErrors(ex);
					}
				}
				
				if(Remittance.TransferType == RemittanceTransferType.None)
				{
					Remittance.TransferType = RBaseRetailRemittance.DefaultTranserType;
				}
				if(Remittance.PaymentOrder == null)
				{
					Remittance.PaymentOrder = RBaseRetailRemittance.DefaultPaymentOrder as RStandardCollectionItem;
				}
				// Stores the script department itself, whereas CreationDepartment reports its
				// parent while creating.
				RemittancePayment.CreationDepartment = ScriptState.Department as RDepartment;
				// The default assignment is applied only when no assignment was chosen and no text
				// was entered.
				if(SelectedAssignment == null && string.IsNullOrEmpty(AssignmentText))
				{
					SelectedAssignment = DefaultAssignment;
				}
			}
			if (RemittancePayment.ClientSourceDoc.ADAP != null)
			{
				// Restores the sign from the ADAP ID saved by the AdditionalAnaliticalSign setter.
				this.AdditionalAnaliticalSign = this.AdditionalAnaliticalSignCollection.Find((decimal)RemittancePayment.ClientSourceDoc.ADAP);
			}
		}

		protected override void Validate(RErrorCollection errors)
		{
			if (AdditionalAnaliticalSign == null)
			{
				errors.Add(new RGeneralException("Не задан тип получателя"));
			}
			// The recipient document must exist and have a type with a non-zero ID.
			if(RecipientSelectedDocument == null ||RecipientSelectedDocument.Type == null || RecipientSelectedDocument.Type.ID == 0)
			{
				errors.Add(new RGeneralException("Не задан документ получателя"));
			}
		}
		#endregion

		#region комманды

		private void SetPresetRecipient()
		{
			Recipient = PresetClient;
			// New and FixRecipient are set on the object the Recipient getter returns after the
			// assignment.
			Recipient.New = true;
			FixRecipient = true;
		}

		private void SetRecipientFromDIA()
		{
			if (MessageBox.Show("Заполнить параметры получателя параметрами клиента из реестра?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				// On confirmation, builds a fresh client from the registry client's ID and type,
				// loads it, marks it New and flags its registry origin.
				Remittance.RecipientClient = new RHistoricalClient(DIADocument.Client.ID, DIADocument.Client.TypeID);
				Remittance.RecipientClient.Load();
				Remittance.RecipientClient.New = true;
				isRecipientClientFromDIA = true;
			}
		}

		private void SetRecipientClientFromVisitor()
		{
			if (MessageBox.Show("Заполнить параметры получателя параметрами клиента, обратившегося в банк?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				// Same as above, but the source is the visitor, so the registry flag is cleared.
				Remittance.RecipientClient = new RHistoricalClient(Recipient.ID, Recipient.TypeID);
				Remittance.RecipientClient.Load();
				Remittance.RecipientClient.New = true;
				isRecipientClientFromDIA = false;
			}
		}
		private void SetVisitorFromDIA()
		{
			// The visitor is copied into the remittance recipient only when no recipient agreement
			// is chosen; the sign with ID 1 is then selected.
			setRemittanceRecipient = RecipientAgree == null;
			Recipient = new RHistoricalClient(DIADocument.Client.ID, DIADocument.Client.TypeID);
			Recipient.Load();
			Recipient.New = true;
			AdditionalAnaliticalSign = this.AdditionalAnaliticalSignCollection.Find(1);
		}

		private void SetVisitorClientFromAgree()
		{
			// Without a recipient agreement nothing happens; otherwise the visitor becomes the
			// historical client of the agreement's owner.
			if (RecipientAgree != null)
			{
				var agree = RecipientAgree as RBaseAgree;
				Recipient = RHistoricalClient.GetHistoricalClient(agree.Owner.ID);
			}
		}

		#endregion


		protected override bool IsErrorOnEmptyAccounting { get { return false; } }

		protected override void GetRecipientClient()
		{
			// Arms the copy flag before the base call, so a Recipient it assigns also reaches the
			// remittance when there is no agreement.
			setRemittanceRecipient = RecipientAgree == null;
			base.GetRecipientClient();
		}

		protected override void ClearRecipientClient()
		{
			// Same arming rule when the recipient is cleared.
			setRemittanceRecipient = RecipientAgree == null;
			base.ClearRecipientClient();
		}	

		protected override void OpenThirdPartyRecipientClient(bool isOpen)
		{
			bool isAllowed = true;
			if (isOpen)
			{
				// On open, the form starts from the current remittance recipient.
				ThirdPartyRecipientClient = Remittance.RecipientClient;
			}
			if (!IsReadOnly)
			{
				if (isOpen)
				{
					// Because && binds tighter than ||, the prompt appears either when the
					// remittance recipient is the non-zero-ID visitor, or whenever it came from
					// the registry. Declining blocks the base call.
					if(Remittance.ClientSourceDoc.Client != null &&
                        Remittance.RecipientClient.ID == Remittance.ClientSourceDoc.Client.ID &&
                        Remittance.ClientSourceDoc.Client.ID != 0 || isRecipientClientFromDIA)
                    {
						if (MessageBox.Show("Очистить ранее выбранные параметры получателя для задания их вручную?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
						{
							ThirdPartyRecipientClient = new RHistoricalClient(true);
						}
						else
						{
							isAllowed = false;
						}
					}					
					if(isAllowed)
					{
						isRecipientClientFromDIA = false;
					}
				}
                else
                {
					// On close of an editable form, the edited client becomes the remittance
					// recipient.
					Remittance.RecipientClient = ThirdPartyRecipientClient;
					RaisePropertyChanged(() => RemittanceRecipient);
				}
			}
			if (isAllowed)
			{
				base.OpenThirdPartyRecipientClient(isOpen);
			}
		}

		#region Commands

		public ICommand SetRecipientClientCommand
		{
			get
			{
				// Each read returns a new command wrapping the private handler.
				return new RDelegateCommand(() => SetPresetRecipient());
			}
		}
		public ICommand SetRecipientClientFromDIACommand
		{
			get
			{
				return new RDelegateCommand(() => SetRecipientFromDIA());
			}
		}
		public ICommand SetVisitorClientFromDIACommand
		{
			get
			{
				return new RDelegateCommand(() => SetVisitorFromDIA());
			}
		}

		public ICommand SetRecipientClientFromVisitorCommand
		{
			get
			{
				return new RDelegateCommand(() => SetRecipientClientFromVisitor());
			}
		}

		public ICommand SetVisitorClientFromAgreeCommand
		{
			get
			{
				return new RDelegateCommand(() => SetVisitorClientFromAgree());
			}
		}
		#endregion
	}
}
