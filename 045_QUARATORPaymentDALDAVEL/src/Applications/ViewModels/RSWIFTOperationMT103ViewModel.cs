/*
 * Drives the form for entering, correcting or viewing an MT103 transfer. It holds an
 * RSWIFTOperation document and exposes each message field (20, 21, 32, 50, 54, 55, 56, 57, 59, 70,
 * 71, 72) as bindable properties, with option-visibility flags and per-field validation. The
 * constructor reads the document ID, work mode and sender account from the activity and calls
 * Initialize. Initialize fills the properties for a new transfer, for a return of a received
 * credit remittance, or from a stored document and its message. Choosing an option through a
 * CurrentOptionFieldNN property flips that field's visibility flags; their setters clear the
 * errors of hidden options and re-assign field properties to themselves so the checks run again.
 * saveSWIFTDocument proceeds only when validation leaves no errors, then in one transaction saves
 * the document, rebuilds the MT103 message through formSWIFTMT103, and links both to the bank
 * operation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using QUARATOR;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.DataExport;
using QUARATOR.DataExport.DALDAVEL.Applications.ViewModels;
using QUARATOR.Business.TypeManager;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.PresentationCore;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Core;
using QUARATOR.Financial;
using QUARATOR.Financial.MoneyTypes;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Payment;
using QUARATOR.LegalPayment.DALDAVEL;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Client;
using QUARATOR.Business.Address;
using QUARATOR.Payment;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Relies on the base view model for the error store (AddError, RemoveError, ErrorCollection,
    /// GetTemporaryErrors), the check helpers called by name (checkForSWIFTFormat,
    /// checkForSWIFTCode, checkForNotEmptyAndSWIFTFormat and others), ScriptState, and
    /// CreateBankOperation, which opens the account-selection form.
    /// </summary>
    public class RSWIFTOperationMT103ViewModel : RSWIFTMessagesBaseViewModel
    {
        /// <summary>
        /// Cache for ImagesPull; it stays null until the getter first runs and is then filled once.
        /// </summary>
        ObservableCollection<Image> m_ImagesPull = null;
        /// <summary>
        /// Set once in the constructor from the activity; Initialize, SenderAccountNumber,
        /// saveSWIFTDocument and formSWIFTMT103 branch on it.
        /// </summary>
        private SWIFTOperationWorkModes m_WorkMode = SWIFTOperationWorkModes.NOTDEFINED;
        /// <summary>
        /// Backing store for CurrentDocument; the getter replaces null with a new unsaved
        /// RSWIFTOperation, so reads never return null.
        /// </summary>
        private RSWIFTOperation m_CurrentDocument = null;
        /// <summary>
        /// -1 means no stored document. Only the CORRECT and VIEW branch of Initialize uses it to
        /// load a document, and the return branch resets it to -1.
        /// </summary>
        private Decimal m_CurrentDocumentID = -1;
        /// <summary>
        /// Lazily resolved once by the SWIFTListTypicalOperation getter.
        /// </summary>
        private ITypicalOperation m_SWIFTListTypicalOperation = null;
        /// <summary>
        /// Rebuilt from scratch on every read of SWIFTListTypicalOperationParameters, so this field
        /// only holds the last list handed out.
        /// </summary>
        RNamedNullableValueListBase m_SWIFTListTypicalOperationParameters = null;
        RStandardCollection m_ClearingSystemsDictionary = null;
        /// <summary>
        /// The MT message already stored for the loaded document. Only the CORRECT and VIEW branch
        /// sets it, and formSWIFTMT103 deletes it before creating the replacement message, so a
        /// re-save never leaves two messages for one document.
        /// </summary>
        RSWIFTMessageMT m_CurrentMessage = null;
        #region Parameters
        /// <summary>
        /// Expander states for the field groups on the form; NEW mode opens all of them except
        /// field 72.
        /// </summary>
        private bool m_IsExpandedField50 = false;
        private bool m_IsExpandedField57 = false;
        private bool m_IsExpandedField59 = false;
        private bool m_IsExpandedField70 = false;
        private bool m_IsExpandedField54 = false;
        private bool m_IsExpandedField55 = false;
        private bool m_IsExpandedField56 = false;
        private bool m_IsExpandedField72 = false;
        /// <summary>
        /// Expander state for the currency-control block, opened in NEW mode together with the
        /// field groups.
        /// </summary>
        private bool m_IsForeignCurrencyControlIsExpanded = false;
        #endregion
        #region Visibility
        /// <summary>
        /// The selected option for field 50. Its setter keeps exactly one of the three visibility
        /// flags below true for options A, K and F, and all three false for OptionNotNeed.
        /// </summary>
        private RSWIFTOptions m_CurrentOptionField50;
        private bool m_IsField50OptionAVisible = false;
        private bool m_IsField50OptionKVisible = false;
        private bool m_IsField50OptionFVisible = false;
        /// <summary>
        /// Selected option for field 57; besides the A to D flags, m_IsField57NotVisible is set
        /// when no option is needed.
        /// </summary>
        private RSWIFTOptions m_CurrentOptionField57;
        private bool m_IsField57OptionAVisible = false;
        private bool m_IsField57OptionBVisible = false;
        private bool m_IsField57OptionCVisible = false;
        private bool m_IsField57OptionDVisible = false;
        private bool m_IsField57NotVisible = false;
        /// <summary>
        /// Selected option for field 59; only option A and the no-letter option have flags, so
        /// OptionNotNeed leaves both false.
        /// </summary>
        private RSWIFTOptions m_CurrentOptionField59;
        private bool m_IsField59OptionAVisible = false;
        private bool m_IsField59NoOptionVisible = false;
        /// <summary>
        /// Selected option for field 54, offering options A, B and D.
        /// </summary>
        private RSWIFTOptions m_CurrentOptionField54;
        private bool m_IsField54OptionAVisible = false;
        private bool m_IsField54OptionBVisible = false;
        private bool m_IsField54OptionDVisible = false;
        private bool m_IsField54NotVisible = false;
        /// <summary>
        /// Selected option for field 55, offering the same A, B and D options as field 54.
        /// </summary>
        private RSWIFTOptions m_CurrentOptionField55;
        private bool m_IsField55OptionAVisible = false;
        private bool m_IsField55OptionBVisible = false;
        private bool m_IsField55OptionDVisible = false;
        private bool m_IsField55NotVisible = false;
        /// <summary>
        /// Selected option for field 56, offering options A, C and D.
        /// </summary>
        private RSWIFTOptions m_CurrentOptionField56;
        private bool m_IsField56OptionAVisible = false;
        private bool m_IsField56OptionCVisible = false;
        private bool m_IsField56OptionDVisible = false;
        private bool m_IsField56NotVisible = false;
        #endregion
        #region MT103
        #region Tag 20
        /// <summary>
        /// Message reference; new documents take it from the document number generated in
        /// Initialize.
        /// </summary>
        private String m_SWIFTOperationNumber = null;
        #endregion
        #region Tag 21
        /// <summary>
        /// Filled only from CurrentDocument.ExternalNumber when a stored document is loaded.
        /// </summary>
        private String m_SWIFTOperationPrimaryNumber = null;
        #endregion
        #region Tag 32
        /// <summary>
        /// Operation date, seeded from ScriptState.ODDT in the constructor before Initialize runs,
        /// because Initialize copies it into the value date.
        /// </summary>
        private DateTime? m_SWIFTOperationDate = null;
        /// <summary>
        /// Value date; its setter reports an error while it has no value.
        /// </summary>
        private DateTime? m_SWIFTOperationValueDate = null;
        #endregion
        #region Tag 71
        /// <summary>
        /// The three cost flags. saveSWIFTDocument checks sender costs first, then beneficiary
        /// costs, and treats every other state as shared costs.
        /// </summary>
        private Boolean m_IsSenderCosts = false;
        private Boolean m_IsBeneficierCosts = false;
        private Boolean m_IsDiverseCosts = false;
        /// <summary>
        /// Cleared whenever IsBeneficierCosts is set to true.
        /// </summary>
        private Boolean m_IsDiverseCostsFromAccount = false;
        /// <summary>
        /// Commission account and its number; the CommissionAccount setter keeps the number in
        /// step, and only the number is written to the document.
        /// </summary>
        private IAccount m_CommissionAccount = null;
        private String m_CommissionAccountNumber = null;
        #endregion
        #region Tag 32
        /// <summary>
        /// Nullable amount; a null value skips the setter's checks entirely, while 0 runs them.
        /// </summary>
        private Decimal? m_OperationSumm = null;
        #endregion
        #region Tag 50
        #region Field 50
        /// <summary>
        /// Sender account ID. -1 until an account is set, 0 after an account is cleared or a typed
        /// number matches no account; Initialize loads an account only when it is greater than
        /// zero.
        /// </summary>
        private Decimal m_SenderAccountID = -1;
        /// <summary>
        /// Sender account object, kept consistent with m_SenderAccountNumber by the SenderAccount
        /// and SenderAccountNumber setters.
        /// </summary>
        private IAccount m_SenderAccount = null;
        private String m_SenderAccountNumber = null;
        /// <summary>
        /// Dictionary record paired with m_CurrentField50SWIFTText. Each setter of the pair
        /// recomputes the other, so both describe the same code or the record is null.
        /// </summary>
        private RSWIFTDictionaryRecord m_CurrentField50SWIFTRecord = null;
        #region Options
        #region Option A
        /// <summary>
        /// Identification type for the field 50 option F block, chosen from the sender's legal
        /// status and residency in the SenderAccountNumber setter.
        /// </summary>
        private IdentificationTypes m_CurrentIdentificationType;

        #endregion
        #region Option F
        /// <summary>
        /// Free text for the field 50 option F block, saved to CurrentDocument.Comment.
        /// </summary>
        private String m_AdditionalInformationField50 = null;
        /// <summary>
        /// Identity document of a non-legal sender. It is picked by CurrentIdentificationType or
        /// loaded from the stored document in CORRECT and VIEW mode.
        /// </summary>
        private RClientIdentDoc m_SenderIdentDocObject = null;
        #endregion
        #region Option K
        #endregion
        #endregion
        private String m_CurrentField50SWIFTText = null;
        #endregion
        #region Tag 57
        #region Field 57
        /// <summary>
        /// Record and text pair for field 57 option A, kept in step by the same two-way setters as
        /// field 50.
        /// </summary>
        private RSWIFTDictionaryRecord m_CurrentField57SWIFTRecord = null;
        #region Options
        #region Option A
        /// <summary>
        /// Account shared by field 57 options A and B; the check is stricter when a code is present
        /// in m_CurrentField57SWIFTText.
        /// </summary>
        private String m_Field57AccountNumber = null;
        #endregion
        #region Option B
        #endregion
        #region Option C
        private String m_Field57Name = null;
        private String m_Field57AddressString = null;
        #endregion
        #region Option D
        /// <summary>
        /// Code inside the chosen clearing system for field 57 option C, saved after "//" and the
        /// system's two-character ID.
        /// </summary>
        private String m_Field57ClearingSystemCode = null;
        #endregion
        #endregion
        private String m_CurrentField57SWIFTText = null;
        /// <summary>
        /// Clearing system chosen for field 57 option C; its ShortName supplies the pattern the
        /// code must match.
        /// </summary>
        RStandardCollectionItem m_CurrentField57ClearingSystem = null;
        /// <summary>
        /// Lazily loaded list of clearing systems for field 57.
        /// </summary>
        RStandardCollection m_ClearingSystemsDictionaryField57 = null;
        #endregion
        #endregion
        #region Tag 59
        #region Field 59
        #region Options
        /// <summary>
        /// Record and text pair for field 59 option A.
        /// </summary>
        private RSWIFTDictionaryRecord m_CurrentField59SWIFTRecord = null;
        #region Option A
        private String m_Field59AccountNumber = null;
        #endregion
        #region No Option
        private String m_Field59Name = null;
        private String m_Field59AddressString = null;
        #endregion
        #endregion
        private String m_CurrentField59SWIFTText = null;
        #endregion
        #endregion
        #region Tag 54
        /// <summary>
        /// Record and text pair for field 54 option A; fields 55 and 56 below use the same scheme.
        /// </summary>
        private RSWIFTDictionaryRecord m_CurrentField54SWIFTRecord = null;
        #region Options
        #region Option A
        private String m_Field54AccountNumber = null;
        #endregion
        #region Option B
        #endregion
        #region Option D
        private String m_Field54Name = null;
        private String m_Field54AddressString = null;
        #endregion
        #endregion
        private String m_CurrentField54SWIFTText = null;
        #endregion
        #region Tag 55
        RSWIFTDictionaryRecord m_CurrentField55SWIFTRecord = null;
        #region Options
        #region Option A
        private String m_Field55AccountNumber = null;
        #endregion
        #region Option B
        #endregion
        #region Option D
        private String m_Field55Name = null;
        private String m_Field55AddressString = null;
        #endregion
        #endregion
        private String m_CurrentField55SWIFTText = null;
        #endregion
        #region Tag 56
        RSWIFTDictionaryRecord m_CurrentField56SWIFTRecord = null;
        #region Options
        #region Option A
        private String m_Field56AccountNumber = null;
        #endregion
        #region Option C
        #endregion
        #region Option D
        private String m_Field56Name = null;
        private String m_Field56AddressString = null;
        #endregion
        #endregion
        /// <summary>
        /// Code inside the chosen clearing system for field 56 option C, stored in the same "//"
        /// plus ID plus code form as field 57.
        /// </summary>
        private String m_Field56ClearingSystemCode = null;
        private String m_CurrentField56SWIFTText = null;
        RStandardCollectionItem m_CurrentField56ClearingSystem = null;
        /// <summary>
        /// Lazily loaded list of clearing systems for field 56, with two system IDs removed on
        /// first load.
        /// </summary>
        RStandardCollection m_ClearingSystemsDictionaryField56 = null;
        #endregion
        #region Tag 70
        /// <summary>
        /// Assignment types sorted by name, built once by the AssignmentTypes getter.
        /// </summary>
        RStandardCollection m_AssignmentTypes;
        /// <summary>
        /// The selected assignment item and the legal payment info type together compose
        /// AssignmentString as a prefix followed by the item's StringID.
        /// </summary>
        private RStandardCollectionItem m_CurrentAssignmentType;
        private String m_AssignmentString;
        private RSWIFTLegalPaymentInfoTypes m_CurrentLegalAssignmentType;
        #endregion
        #region Tag 72
        /// <summary>
        /// Field 72 text, written to the document's AdditionalInfo; field 72 is only put into the
        /// message when this is non-empty.
        /// </summary>
        private String m_AdditionalInfoField72 = null;
        /// <summary>
        /// Choosing a purpose overwrites the field 72 text with a fixed tag for the listed values.
        /// </summary>
        private RSWIFTAdditionalInstructionsPurposes m_CurrentAdditionalInstructionsPurpose;
        #endregion
        #endregion
        #region Control57 Properties

        //дата таможенной декларации
        private DateTime? m_CustomDeclarationDate;

        //дата паспорта сделки
        private DateTime? m_DealPassportDate;

        //номер таможенной декларации
        private String m_CustomDeclarationNumber;

        //номер паспорта сделки
        private String m_DealPassportNumber;
        #endregion
        /// <summary>
        /// Backing store for CreditRemittance, loaded on first access from the activity's DocID.
        /// </summary>
        public RSWIFTOperation m_CreditRemittance = null;

        /// <summary>
        /// Reads the launch parameters from the activity, then runs Initialize, which needs all of
        /// them already in place.
        /// </summary>
        public RSWIFTOperationMT103ViewModel(IActivity activity)
            : base(activity)
        {
            // The activity must be an RSWIFTOperationMT103Activity; the following lines
            // dereference it without a null check.
            RSWIFTOperationMT103Activity act = this.Activity as RSWIFTOperationMT103Activity;
            // Each launch parameter is a wrapper around a nullable value; a missing wrapper or an
            // empty value falls back to -1. For example, DocumentID wrapping 57 gives 57, and
            // DocumentID wrapping null gives -1.
            m_CurrentDocumentID = act.DocumentID == null || !act.DocumentID.Value.HasValue ? -1 : act.DocumentID.Value.Value;
            // A missing work mode becomes the enum value of -1, so Initialize matches none of its
            // branches and leaves the form in its default state.
            m_WorkMode = (SWIFTOperationWorkModes)(act.WorkMode == null || !act.WorkMode.Value.HasValue ? -1 : act.WorkMode.Value.Value);
            m_SenderAccountID = act.SenderAccountID == null || !act.SenderAccountID.Value.HasValue ? -1 : act.SenderAccountID.Value.Value;
            // Starts with an empty error list so that validation done during Initialize decides
            // what the form shows first.
            this.ErrorCollection.Clear();
            // Must come before Initialize: the NEW and return branches copy this date into the
            // value date.
            this.SWIFTOperationDate = act.ScriptState.ODDT;
            this.Initialize();
            Title = "Оформление заявления на перевод денежных средств в иностранной валюте";
        }

        /// <summary>
        /// Fills the form according to the work mode: a blank new transfer, a return built from a
        /// received credit remittance, or a stored document with its message for correction or
        /// viewing. Most assignments go through property setters so validation and visibility flags
        /// are updated as they are set.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // New transfer: preselects the sender account if one was passed, sets default options
            // and generates a document number.
            if (m_WorkMode == SWIFTOperationWorkModes.NEW)
            {
                if (m_SenderAccountID > 0)
                {
                    // Going through the SenderAccount setter also fills SenderAccountNumber and
                    // runs all sender checks.
                    SenderAccount = RBusinessObjectFactory.Current.GetObject(m_SenderAccountID, RObjectStandardTypes.Account) as RAccount;
                }
                else
                {
                    // Set directly on the field so no account checks run for an empty form, while
                    // chooseAccount still gets a non-null string.
                    m_SenderAccountNumber = String.Empty;
                }
                IsExpandedField50 = true;
                IsExpandedField57 = true;
                IsExpandedField59 = true;
                IsExpandedField70 = true;
                IsExpandedField54 = true;
                IsExpandedField55 = true;
                IsExpandedField56 = true;
                IsForeignCurrencyControlIsExpanded = true;
                // Default options: field 50 F, field 59 without a letter, and fields 54, 55, 56
                // and 57 not used. Each assignment flips the matching visibility flags and clears
                // or re-runs the related checks.
                CurrentOptionField50 = RSWIFTOptions.OptionF;
                CurrentOptionField57 = RSWIFTOptions.OptionNotNeed;
                CurrentOptionField59 = RSWIFTOptions.OptionWithoutOption;
                CurrentOptionField54 = RSWIFTOptions.OptionNotNeed;
                CurrentOptionField55 = RSWIFTOptions.OptionNotNeed;
                CurrentOptionField56 = RSWIFTOptions.OptionNotNeed;
                CommissionAccountNumber = String.Empty;
                // Using 0 rather than null makes the OperationSumm setter run its checks at once.
                OperationSumm = 0;
                // CreateDate is set before the template is interpreted, so the generated number is
                // based on the current time.
                CurrentDocument.CreateDate = DateTime.Now;
                // Reads the document type through the object factory by a fixed ID; the type's
                // NumberTemplate produces the number on the next line.
                CurrentDocument.Type = (ITypicalOperationDocument)
                                        RBusinessObjectFactory.Current.GetObject(190401, typeof(RTypicalOperationDocument)) as RTypicalOperationDocument;
                // Interprets the number template against the creation date with no extra
                // substitution values, and takes the resulting string.
                CurrentDocument.Number = (CurrentDocument.Type.NumberTemplate.Interpret(CurrentDocument.CreateDate, new Dictionary<String, String>())).Value;
                SWIFTOperationNumber = CurrentDocument.Number;
                IsBeneficierCosts = true;
                // Re-assigning these properties to themselves only re-runs their setters, which
                // validates the current values and raises change notifications.
                SWIFTOperationValueDate = SWIFTOperationValueDate;
                OperationSumm = OperationSumm;
                AssignmentString = AssignmentString;
                // The value date defaults to the operation date that the constructor took from
                // ScriptState.
                SWIFTOperationValueDate = SWIFTOperationDate;
            }
            else if (m_WorkMode == SWIFTOperationWorkModes.NewForReturnFromObscureSummAccount)
            {
                // Makes the return a new document, separate from the credit remittance it answers.
                m_CurrentDocumentID = -1;
                CommissionAccountNumber = String.Empty;
                CurrentDocument.Type = (ITypicalOperationDocument)
                                        RBusinessObjectFactory.Current.GetObject(190401, typeof(RTypicalOperationDocument)) as RTypicalOperationDocument;
                CurrentDocument.Number = (CurrentDocument.Type.NumberTemplate.Interpret(CurrentDocument.CreateDate, new Dictionary<String, String>())).Value;
                SWIFTOperationNumber = CurrentDocument.Number;
                IsBeneficierCosts = true;
                CurrentDocument.CreateDate = DateTime.Now;
                // Reading CreditRemittance loads the received document on first use; its amount
                // becomes the amount returned.
                OperationSumm = CreditRemittance.Sum.Amount;
                SWIFTOperationValueDate = SWIFTOperationDate;
                // The return sends field 50 with option A, so only the SWIFT code and account of
                // the sender apply.
                CurrentOptionField50 = RSWIFTOptions.OptionA;
                // The bank operation carries the account to debit as a parameter; when the
                // parameter is absent, the sender account stays unset.
                IBankOperationParameter currentParameter = this.ScriptState.BankOperation.Parameters.FirstOrDefault(cur => cur.Name == "ObscureSummAccountID");
                if (currentParameter != null)
                {
                    // Decimal.Parse throws if the parameter value is not a number; GetAccount
                    // resolves the ID to an account and the setter runs the sender checks,
                    // including the currency comparison used only in this mode.
                    this.SenderAccount = RAccount.GetAccount(Decimal.Parse(currentParameter.Value));
                }
                // The sender is the department's own bank, so its SWIFT code fills both the
                // document and the field 50 option A code.
                CurrentDocument.SenderSWIFTCode = this.ScriptState.Department.Bank.SWIFT;
                CurrentDocument.Payer.Denomination = ScriptState.Department.Name;
                CurrentField50SWIFTText = CurrentDocument.SenderSWIFTCode;
                CurrentDocument.Payer.Bank = ScriptState.Department.Bank as RBank;
                CurrentDocument.Payer.Bank.SWIFT = ScriptState.Department.Bank.SWIFT;
                // Loads the MT message created for the received remittance; its fields show which
                // options the incoming payment used.
                RSWIFTMessageMT SWIFTmes = RSWIFTMessageMT.GetSWIFTMessageBySourceDocument(CreditRemittance.ID);
                // The incoming field 53 option decides field 54 of the return, and the
                // remittance's sender correspondent data fill it.
                RSWIFTMessageField field53SWIFT = SWIFTmes.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "53");
                if (field53SWIFT != null)
                {
                    if (field53SWIFT.Option == "A")
                    {
                        CurrentOptionField54 = RSWIFTOptions.OptionA;
                        Field54AccountNumber = CreditRemittance.SenderCorrespondentAccount;
                        CurrentField54SWIFTText = CreditRemittance.SenderCorrespondentSWIFTCode;
                    }
                    else if (field53SWIFT.Option == "B")
                    {
                        CurrentOptionField54 = RSWIFTOptions.OptionB;
                        Field54AccountNumber = CreditRemittance.SenderCorrespondentAccount;
                    }
                    else if (field53SWIFT.Option == "D")
                    {
                        CurrentOptionField54 = RSWIFTOptions.OptionD;
                        Field54Name = CreditRemittance.SenderCorrespondentName;
                        Field54AddressString = CreditRemittance.SenderCorrespondentAddressString;
                    }
                }
                // The incoming field 52 becomes field 57 of the return, filled from the original
                // payer's bank: option A uses its account and SWIFT code, option D its name.
                RSWIFTMessageField field52SWIFT = SWIFTmes.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "52");
                if (field52SWIFT != null)
                {
                    if (field52SWIFT.Option == "A")
                    {
                        CurrentOptionField57 = RSWIFTOptions.OptionA;
                        Field57AccountNumber = CreditRemittance.Payer.Bank.LoroAccount;
                        CurrentField57SWIFTText = CreditRemittance.Payer.Bank.SWIFT;
                    }
                    else if (field52SWIFT.Option == "D")
                    {
                        CurrentOptionField57 = RSWIFTOptions.OptionD;
                        Field57Name = CreditRemittance.Payer.Bank.Name;
                        Field57AddressString = String.Empty;
                    }
                }
                // The incoming field 50 becomes field 59: option A keeps the account and SWIFT
                // code, options F and K map to the no-letter option with account, name and
                // address.
                RSWIFTMessageField field50SWIFT = SWIFTmes.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "50");
                if (field50SWIFT != null)
                {
                    if (field50SWIFT.Option == "A")
                    {
                        CurrentOptionField59 = RSWIFTOptions.OptionA;
                        Field59AccountNumber = CreditRemittance.Payer.Acc;
                        CurrentField59SWIFTText = CreditRemittance.SenderSWIFTCode;
                    }
                    else if ((field50SWIFT.Option == "F") || (field50SWIFT.Option == "K"))
                    {
                        CurrentOptionField59 = RSWIFTOptions.OptionWithoutOption;
                        Field59AccountNumber = CreditRemittance.Payer.Acc;
                        Field59Name = CreditRemittance.Payer.Denomination;
                        Field59AddressString = CreditRemittance.Payer.Address;
                    }
                }
                Field57ClearingSystemCode = "";
                // Purpose text is "RETURN FROM /IPI/" plus the incoming message reference; for
                // reference ABC123 it becomes "RETURN FROM /IPI/ABC123".
                AssignmentString = String.Concat("RETURN FROM /IPI/", SWIFTmes.Reference);
                // Field 72 carries the return reason lines followed by the incoming reference
                // after /MREF/.
                AdditionalInfoField72 = String.Concat("/RETN/59\n/BE03/Beneficiary specified no longer exists in the books\n/MREF/", SWIFTmes.Reference);

                // These self-assignments re-raise change notifications for the expanders without
                // changing their values.
                IsExpandedField50 = IsExpandedField50;
                IsExpandedField57 = IsExpandedField57;
                IsExpandedField59 = IsExpandedField59;
                IsExpandedField70 = IsExpandedField70;
                IsExpandedField54 = IsExpandedField54;
                IsExpandedField55 = IsExpandedField55;
                IsExpandedField56 = IsExpandedField56;
            }
            else if ((m_WorkMode == SWIFTOperationWorkModes.CORRECT) ||
                     (m_WorkMode == SWIFTOperationWorkModes.VIEW))
            {
                // Requires m_CurrentDocumentID to point to an existing RSWIFTOperation; the
                // following lines dereference the result without a check.
                CurrentDocument = RBusinessObjectFactory.Current.GetObject(m_CurrentDocumentID, 
                                  RObjectStandardTypes.RSWIFTOperation) as RSWIFTOperation;
                // Kept in m_CurrentMessage so formSWIFTMT103 can delete it when the document is
                // saved again.
                m_CurrentMessage = RSWIFTMessageMT.GetSWIFTMessageBySourceDocument(m_CurrentDocumentID);
                SWIFTOperationNumber = CurrentDocument.Number;
                SWIFTOperationPrimaryNumber = CurrentDocument.ExternalNumber;
                SWIFTOperationDate = CurrentDocument.Date;
                SWIFTOperationValueDate = CurrentDocument.AccountingTransactionDate;
                // A document without a payer account gets a new unsaved account object, so the
                // later lines can still set its currency.
                SenderAccount = CurrentDocument.PayerAccount != null ? RAccount.GetAccount(CurrentDocument.PayerAccount.Name) : new RAccount() { New = true };
                OperationSumm = CurrentDocument.Sum.Amount;
                // Copies the document currency onto the account object because saveSWIFTDocument
                // takes the currency from SenderAccount.Currency.
                SenderAccount.Currency = CurrentDocument.Sum.Currency;
                // The document stores the commission account as a number, so the account is looked
                // up by that number.
                CommissionAccount = RAccount.GetAccount(CurrentDocument.CommissionPayAccount);
                // Each message field is looked up by its code. An absent field leaves the option
                // at its default, and an unlisted option letter leaves the values empty.
                RSWIFTMessageField field50SWIFT = m_CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "50");
                if (field50SWIFT != null)
                {
                    if (field50SWIFT.Option == "A")
                    {
                        CurrentOptionField50 = RSWIFTOptions.OptionA;
                        SenderAccountNumber = CurrentDocument.Payer.Acc;
                        CurrentField50SWIFTText = CurrentDocument.SenderSWIFTCode;
                    }
                    else if (field50SWIFT.Option == "K")
                    {
                        CurrentOptionField50 = RSWIFTOptions.OptionK;
                        SenderAccountNumber = CurrentDocument.Payer.Acc;
                    }
                    else if (field50SWIFT.Option == "F")
                    {
                        CurrentOptionField50 = RSWIFTOptions.OptionF;
                        SenderAccountNumber = CurrentDocument.Payer.Acc;
                        // For an account whose agreement owner is not a legal entity, the
                        // document's PayerDocument holds the ID of the identity document as text,
                        // written that way by saveSWIFTDocument.
                        if (!((SenderAccount.Owner as RBaseAgree).Owner is RLegal))
                        {
                            // Decimal.Parse throws if PayerDocument is empty or not numeric.
                            SenderIdentDocObject = RBusinessObjectFactory.Current.GetObject(Decimal.Parse(CurrentDocument.PayerDocument), typeof(RClientIdentDoc)) as RClientIdentDoc;
                            // Writes the owner's current birthplace into the loaded document.
                            CurrentDocument.Payer.BithPlace = SenderBirthPlace;
                            AdditionalInformationField50 = CurrentDocument.Comment;
                        }
                    }
                }
                RSWIFTMessageField field54SWIFT = m_CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "54");
                if (field54SWIFT != null)
                {
                    if (field54SWIFT.Option == "A")
                    {
                        CurrentOptionField54 = RSWIFTOptions.OptionA;
                        Field54AccountNumber = CurrentDocument.ReceiverCorrespondentAccount;
                        CurrentField54SWIFTText = CurrentDocument.ReceiverCorrespondentSWIFTCode;
                    }
                    else if (field54SWIFT.Option == "B")
                    {
                        CurrentOptionField54 = RSWIFTOptions.OptionB;
                        Field54AccountNumber = CurrentDocument.ReceiverCorrespondentAccount;
                    }
                    else if (field54SWIFT.Option == "D")
                    {
                        CurrentOptionField54 = RSWIFTOptions.OptionD;
                        Field54Name = CurrentDocument.ReceiverCorrespondentName;
                        Field54AddressString = CurrentDocument.ReceiverCorrespondentAddressString;
                    }
                }
                RSWIFTMessageField field55SWIFT = m_CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "55");
                if (field55SWIFT != null)
                {
                    if (field55SWIFT.Option == "A")
                    {
                        CurrentOptionField55 = RSWIFTOptions.OptionA;
                        Field55AccountNumber = CurrentDocument.ThirdReimbursementInstitutionAccount;
                        CurrentField55SWIFTText = CurrentDocument.ThirdReimbursementInstitutionSWIFTCode;
                    }
                    else if (field55SWIFT.Option == "B")
                    {
                        CurrentOptionField55 = RSWIFTOptions.OptionB;
                        Field55AccountNumber = CurrentDocument.ThirdReimbursementInstitutionAccount;
                    }
                    else if (field55SWIFT.Option == "D")
                    {
                        CurrentOptionField55 = RSWIFTOptions.OptionD;
                        Field55Name = CurrentDocument.ThirdReimbursementInstitutionName;
                        Field55AddressString = CurrentDocument.ThirdReimbursementInstitutionAddressString;
                    }
                }
                RSWIFTMessageField field56SWIFT = m_CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "56");
                if (field56SWIFT != null)
                {
                    if (field56SWIFT.Option == "A")
                    {
                        CurrentOptionField56 = RSWIFTOptions.OptionA;
                        Field56AccountNumber = CurrentDocument.Intermediary.Bank.LoroAccount;
                        CurrentField56SWIFTText = CurrentDocument.Intermediary.Bank.SWIFT;
                    }
                    else if (field56SWIFT.Option == "C")
                    {
                        CurrentOptionField56 = RSWIFTOptions.OptionC;

                        // Option C values are stored as "//" plus a two-character system ID plus
                        // the code. For "//XY123456", Substring(2, 2) gives "XY" and Substring(4)
                        // gives "123456"; strings shorter than four characters would throw here.
                        String clearingSystemCode = CurrentDocument.Intermediary.Bank.LoroAccount.Substring(2, 2);
                        // The system is looked up in the field 56 list, which lacks two IDs; a
                        // stored ID not in the list leaves the clearing system null.
                        CurrentField56ClearingSystem = this.ClearingSystemsDictionaryField56.FirstOrDefault(cur => cur.StringID == clearingSystemCode) as RStandardCollectionItem;
                        Field56ClearingSystemCode = CurrentDocument.Intermediary.Bank.LoroAccount.Substring(4);
                    }
                    else if (field56SWIFT.Option == "D")
                    {
                        CurrentOptionField56 = RSWIFTOptions.OptionD;
                        Field56Name = CurrentDocument.Intermediary.Bank.Name;
                        Field56AddressString = CurrentDocument.BankIntermediaryAddress;
                    }
                }
                RSWIFTMessageField field57SWIFT = m_CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "57");
                if (field57SWIFT != null)
                {
                    if (field57SWIFT.Option == "A")
                    {
                        CurrentOptionField57 = RSWIFTOptions.OptionA;
                        Field57AccountNumber = CurrentDocument.Recipient.Bank.LoroAccount;
                        CurrentField57SWIFTText = CurrentDocument.Recipient.Bank.SWIFT;
                    }
                    else if (field57SWIFT.Option == "B")
                    {
                        CurrentOptionField57 = RSWIFTOptions.OptionB;
                        // Already set by the CurrentOptionField57 setter one line above; assigning
                        // it again runs its setter and re-validates the account.
                        IsField57OptionBVisible = true;
                        Field57AccountNumber = CurrentDocument.Recipient.Bank.LoroAccount;
                    }
                    else if (field57SWIFT.Option == "C")
                    {
                        CurrentOptionField57 = RSWIFTOptions.OptionC;
                        // Same "//" plus ID plus code parsing as field 56 option C, against the
                        // full clearing-system list.
                        String clearingSystemCode = CurrentDocument.Recipient.Bank.LoroAccount.Substring(2, 2);
                        CurrentField57ClearingSystem = this.ClearingSystemsDictionaryField57.FirstOrDefault(cur => cur.StringID == clearingSystemCode) as RStandardCollectionItem;
                        Field57ClearingSystemCode = CurrentDocument.Recipient.Bank.LoroAccount.Substring(4);
                    }
                    else if (field57SWIFT.Option == "D")
                    {
                        CurrentOptionField57 = RSWIFTOptions.OptionD;
                        Field57Name = CurrentDocument.Recipient.Bank.Name;
                        Field57AddressString = CurrentDocument.BankRecipientAddress;
                    }
                }
                RSWIFTMessageField field59SWIFT = m_CurrentMessage.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "59");
                if (field59SWIFT != null)
                {
                    if (field59SWIFT.Option == "A")
                    {
                        CurrentOptionField59 = RSWIFTOptions.OptionA;
                        Field59AccountNumber = CurrentDocument.Recipient.Acc;
                        CurrentField59SWIFTText = CurrentDocument.BeneficiarySWIFTCode;
                    }
                    else if (String.IsNullOrEmpty(field59SWIFT.Option))
                    {
                        CurrentOptionField59 = RSWIFTOptions.OptionWithoutOption;
                        Field59AccountNumber = CurrentDocument.Recipient.Acc;
                        Field59Name = CurrentDocument.Recipient.Denomination;
                        Field59AddressString = CurrentDocument.Recipient.Address;
                    }
                }
                // Maps the stored charge type back to the three cost flags: Payer to sender costs,
                // Recipient to beneficiary costs, and anything else to shared costs.
                if (CurrentDocument.Charges == RemittanceCharges.Payer)
                {
                    IsSenderCosts = true;
                }
                else if (CurrentDocument.Charges == RemittanceCharges.Recipient)
                {
                    IsBeneficierCosts = true;
                }
                else
                {
                    IsDiverseCosts = true;
                }
                AssignmentString = CurrentDocument.Description;
                AdditionalInfoField72 = CurrentDocument.AdditionalInfo;
                // Re-runs these two setters so their checks reflect the loaded values.
                SWIFTOperationValueDate = SWIFTOperationValueDate;
                OperationSumm = OperationSumm;
            }
        }

        #region Properties

        /// <summary>
        /// Image list for the form. It is loaded from the resource dictionary on first read with a
        /// blank Image inserted at position 0; the setter ignores any value.
        /// </summary>
        public ObservableCollection<Image> ImagesPull
        {
            get
            {
                if (m_ImagesPull == null)
                {
                    m_ImagesPull = RResourceDictionary.GetImagesList();
                    m_ImagesPull.Insert(0, new Image());
                }
                return m_ImagesPull;
            }
            set
            {
                //empty
            }
        }
        /// <summary>
        /// Resolves the operation for the SWIFT list form once and caches it.
        /// </summary>
        public ITypicalOperation SWIFTListTypicalOperation
        {
            get
            {
                if (m_SWIFTListTypicalOperation == null)
                {
                    m_SWIFTListTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.SWIFTViewedByClntListForm);
                }
                return m_SWIFTListTypicalOperation;
            }
        }
        /// <summary>
        /// Builds a new one-entry parameter list on every read, with the object-selection flag set
        /// to true.
        /// </summary>
        public RNamedNullableValueListBase SWIFTListTypicalOperationParameters
        {
            get
            {
                m_SWIFTListTypicalOperationParameters = new RNamedNullableValueList();
                RNamedNullableValue value = new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true));
                m_SWIFTListTypicalOperationParameters.Add(value);
                return m_SWIFTListTypicalOperationParameters;
            }
        }

        /// <summary>
        /// Reading this never returns null: a missing document is replaced by a new RSWIFTOperation
        /// marked New. Initialize in NEW and return mode relies on that.
        /// </summary>
        public RSWIFTOperation CurrentDocument
        {
            get
            {
                if (m_CurrentDocument == null)
                {
                    m_CurrentDocument = new RSWIFTOperation();
                    m_CurrentDocument.New = true;
                }
                return m_CurrentDocument;
            }
            set
            {
                // Replacing the document does not refresh the field properties; Initialize copies
                // its values into them explicitly.
                m_CurrentDocument = value;
                RaisePropertyChanged(() => CurrentDocument);
            }
        }

        /// <summary>
        /// Loaded once and used as the source for the field 57 option C system list.
        /// </summary>
        public RStandardCollection ClearingSystemsDictionaryField57
        {
            get
            {
                if (m_ClearingSystemsDictionaryField57 == null)
                {
                    m_ClearingSystemsDictionaryField57 = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SWIFTClearingSystems);
                }
                return m_ClearingSystemsDictionaryField57;
            }
        }
        /// <summary>
        /// Separate lazily loaded list for field 56; the first load removes the two entries noted
        /// below before the list is handed out.
        /// </summary>
        public RStandardCollection ClearingSystemsDictionaryField56
        {
            get
            {
                if (m_ClearingSystemsDictionaryField56 == null)
                {
                    m_ClearingSystemsDictionaryField56 = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SWIFTClearingSystems);
                    //поле 56 не может содержать коды 'PL' и 'ZA'
                    m_ClearingSystemsDictionaryField56.Remove(m_ClearingSystemsDictionaryField56.FirstOrDefault(cur => cur.StringID == "PL"));
                    // FirstOrDefault returns null when the ID is not in the list, and that null is
                    // passed to Remove.
                    m_ClearingSystemsDictionaryField56.Remove(m_ClearingSystemsDictionaryField56.FirstOrDefault(cur => cur.StringID == "ZA"));
                }
                return m_ClearingSystemsDictionaryField56;
            }
        }

        #region Tag 20
        public String SWIFTOperationNumber
        {
            get
            {
                return m_SWIFTOperationNumber;
            }
            set
            {
                m_SWIFTOperationNumber = value;
                RaisePropertyChanged(() => SWIFTOperationNumber);
            }
        }
        #endregion
        #region Tag 21
        public String SWIFTOperationPrimaryNumber
        {
            get
            {
                return m_SWIFTOperationPrimaryNumber;
            }
            set
            {
                m_SWIFTOperationPrimaryNumber = value;
                RaisePropertyChanged(() => SWIFTOperationPrimaryNumber);
            }
        }
        #endregion
        #region Tag 32
        public DateTime? SWIFTOperationDate
        {
            get
            {
                return m_SWIFTOperationDate;
            }
            set
            {
                m_SWIFTOperationDate = value;
                RaisePropertyChanged(() => SWIFTOperationDate);
            }
        }
        public DateTime? SWIFTOperationValueDate
        {
            get
            {
                return m_SWIFTOperationValueDate;
            }
            set
            {
                m_SWIFTOperationValueDate = value;
                // Passes null when the date is empty so the not-empty check reports the error;
                // otherwise the date's text is checked.
                checkFieldNotEmpty("SWIFTOperationValueDate", "Дата валютирования", m_SWIFTOperationValueDate.HasValue ? m_SWIFTOperationValueDate.ToString() : null);
                RaisePropertyChanged(() => SWIFTOperationValueDate);
            }
        }
        #endregion
        #region Tag 71
        /// <summary>
        /// Setting the account also rewrites CommissionAccountNumber, or sets it to an empty string
        /// for null, so the number's format check runs as well.
        /// </summary>
        public IAccount CommissionAccount
        {
            get
            {
                return m_CommissionAccount;
            }
            set
            {
                m_CommissionAccount = value;
                CommissionAccountNumber = value == null ? String.Empty : value.Name;
                RaisePropertyChanged(() => CommissionAccount);
            }
        }
        /// <summary>
        /// Only the SWIFT character format is checked, so an empty number is accepted;
        /// saveSWIFTDocument writes it for sender and shared costs.
        /// </summary>
        public String CommissionAccountNumber
        {
            get
            {
                return m_CommissionAccountNumber;
            }
            set
            {
                m_CommissionAccountNumber = value;
                checkForSWIFTFormat("CommissionAccountNumber", m_CommissionAccountNumber);
                RaisePropertyChanged(() => CommissionAccountNumber);
            }
        }
        /// <summary>
        /// Each cost flag setter also announces IsEnabledChooseCommissionAccount, whose value
        /// depends on these flags.
        /// </summary>
        public Boolean IsSenderCosts
        {
            get
            {
                return m_IsSenderCosts;
            }
            set
            {
                m_IsSenderCosts = value;
                RaisePropertyChanged(() => IsSenderCosts);
                RaisePropertyChanged(() => IsEnabledChooseCommissionAccount);
            }
        }
        public Boolean IsBeneficierCosts
        {
            get
            {
                return m_IsBeneficierCosts;
            }
            set
            {
                // Choosing beneficiary costs clears the from-account shared-cost flag, so that
                // flag can stay true only while beneficiary costs are off.
                m_IsBeneficierCosts = value;
                if (value)
                {
                    IsDiverseCostsFromAccount = false;
                }
                RaisePropertyChanged(() => IsBeneficierCosts);
                RaisePropertyChanged(() => IsEnabledChooseCommissionAccount);
            }
        }
        public Boolean IsDiverseCosts
        {
            get
            {
                return m_IsDiverseCosts;
            }
            set
            {
                m_IsDiverseCosts = value;
                RaisePropertyChanged(() => IsDiverseCosts);
                RaisePropertyChanged(() => IsEnabledChooseCommissionAccount);
            }
        }
        public Boolean IsDiverseCostsFromAccount
        {
            get
            {
                return m_IsDiverseCostsFromAccount;
            }
            set
            {
                m_IsDiverseCostsFromAccount = value;
                RaisePropertyChanged(() => IsDiverseCostsFromAccount);
            }
        }
        /// <summary>
        /// Commission account selection is allowed only when the sender pays, alone or shared,
        /// matching the cases where saveSWIFTDocument writes CommissionAccountNumber.
        /// </summary>
        public Boolean IsEnabledChooseCommissionAccount
        {
            get
            {
                return IsSenderCosts || IsDiverseCosts;
            }
        }
        #endregion
        #region Tag 32
        public Decimal? OperationSumm
        {
            get
            {
                return m_OperationSumm;
            }
            set
            {
                m_OperationSumm = value;
                // A null amount is accepted without errors; any value, 0 included, is checked for
                // presence, SWIFT format and being non-zero.
                if (m_OperationSumm != null)
                {
                    this.checkForNotEmptyAndSWIFTFormat("OperationSumm", "Сумма", m_OperationSumm.ToString());
                    this.checkSummNotZero("OperationSumm", "Сумма", m_OperationSumm.ToString());
                }
                RaisePropertyChanged(() => OperationSumm);
            }
        }
        #endregion
        #region Tag 50
        #region Field 50
        /// <summary>
        /// A new list is built on each read, in the order the drop-down shows.
        /// </summary>
        public List<RSWIFTOptions> Field50Options
        {
            get
            {
                return new List<RSWIFTOptions>()
                {
                    RSWIFTOptions.OptionNotNeed,
                    RSWIFTOptions.OptionA,
                    RSWIFTOptions.OptionK,
                    RSWIFTOptions.OptionF
                };
            }
        }
        public Boolean IsExpandedField50
        {
            get
            {
                return m_IsExpandedField50;
            }
            set
            {
                m_IsExpandedField50 = value;
                RaisePropertyChanged(() => IsExpandedField50);
            }
        }
        /// <summary>
        /// Showing option A clears the errors of options F and K and checks the SWIFT code; hiding
        /// it clears the code error. Either way the sender checks then run again for the new
        /// visibility.
        /// </summary>
        public Boolean IsField50OptionAVisible
        {
            get
            {
                return m_IsField50OptionAVisible;
            }
            set
            {
                m_IsField50OptionAVisible = value;
                if (m_IsField50OptionAVisible)
                {
                    clearErrorsField50OptionF();
                    clearErrorsField50OptionK();
                    this.checkForSWIFTCode("CurrentField50SWIFTText", m_CurrentField50SWIFTText);
                }
                else
                {
                    clearErrorsField50OptionA();
                }
                this.SenderAccount = SenderAccount;//для того чтобы выполнились проверки этого свойства независимо от видимости полей
                RaisePropertyChanged(() => IsField50OptionAVisible);
            }
        }
        /// <summary>
        /// Option K shares SenderName and SenderAddress errors with option F, so showing K clears F
        /// and A errors and then lets the sender re-check add back what K needs.
        /// </summary>
        public Boolean IsField50OptionKVisible
        {
            get
            {
                return m_IsField50OptionKVisible;
            }
            set
            {
                m_IsField50OptionKVisible = value;
                if (m_IsField50OptionKVisible)
                {
                    clearErrorsField50OptionF();
                    clearErrorsField50OptionA();
                }
                else
                {
                    clearErrorsField50OptionK();
                }
                this.SenderAccount = SenderAccount;//для того чтобы выполнились проверки этого свойства независимо от видимости полей
                RaisePropertyChanged(() => IsField50OptionKVisible);
            }
        }
        /// <summary>
        /// Showing option F clears K and A errors; the re-run sender checks then add the country,
        /// city, street, document and birth data checks that only F performs.
        /// </summary>
        public Boolean IsField50OptionFVisible
        {
            get
            {
                return m_IsField50OptionFVisible;
            }
            set
            {
                m_IsField50OptionFVisible = value;
                if (m_IsField50OptionFVisible)
                {
                    clearErrorsField50OptionK();
                    clearErrorsField50OptionA();
                }
                else
                {
                    clearErrorsField50OptionF();
                }
                this.SenderAccount = SenderAccount;//для того чтобы выполнились проверки этого свойства независимо от видимости полей
                RaisePropertyChanged(() => IsField50OptionFVisible);
            }
        }
        /// <summary>
        /// Sets all three flags in the order A, K, F. Each setter re-runs the sender checks, so the
        /// final state of the errors is the one after option F's flag is set.
        /// </summary>
        public RSWIFTOptions CurrentOptionField50
        {
            get
            {
                return m_CurrentOptionField50;
            }
            set
            {
                m_CurrentOptionField50 = value;
                IsField50OptionAVisible = (m_CurrentOptionField50 == RSWIFTOptions.OptionA);
                IsField50OptionKVisible = (m_CurrentOptionField50 == RSWIFTOptions.OptionK);
                IsField50OptionFVisible = (m_CurrentOptionField50 == RSWIFTOptions.OptionF);
                RaisePropertyChanged(() => CurrentOptionField50);
            }
        }
        #region Option A
        /// <summary>
        /// Choosing a record sets the text to its Code, or to an empty string for null, without
        /// another dictionary lookup; the text setter below does the reverse.
        /// </summary>
        public RSWIFTDictionaryRecord CurrentField50SWIFTRecord
        {
            get
            {
                return m_CurrentField50SWIFTRecord;
            }
            set
            {
                m_CurrentField50SWIFTRecord = value;
                m_CurrentField50SWIFTText = m_CurrentField50SWIFTRecord != null ? m_CurrentField50SWIFTRecord.Code : String.Empty;
                this.checkForSWIFTCode("CurrentField50SWIFTText", m_CurrentField50SWIFTText);
                this.SenderAccount = SenderAccount;//для того чтобы выполнились проверки этого свойства независимо от видимости полей
                RaisePropertyChanged(() => CurrentField50SWIFTRecord);
                RaisePropertyChanged(() => CurrentField50SWIFTRecordSWIFTName);
                RaisePropertyChanged(() => CurrentField50SWIFTText);
            }
        }
        public String CurrentField50SWIFTText
        {
            get
            {
                return m_CurrentField50SWIFTText;
            }
            set
            {
                m_CurrentField50SWIFTText = value;
                // A dictionary lookup happens only for exactly 11 characters. An 8-character code
                // gives no record, so CurrentField50SWIFTRecordSWIFTName stays empty while
                // checkForSWIFTCode still validates the text.
                m_CurrentField50SWIFTRecord = ((m_CurrentField50SWIFTText != null) && (m_CurrentField50SWIFTText.Length == 11)) ? RSWIFTDictionaryRecord.GetDictionaryRecordBySWIFTCode(m_CurrentField50SWIFTText) : null;
                this.checkForSWIFTCode("CurrentField50SWIFTText", m_CurrentField50SWIFTText);
                this.SenderAccount = SenderAccount;//для того чтобы выполнились проверки этого свойства независимо от видимости полей
                RaisePropertyChanged(() => CurrentField50SWIFTRecord);
                RaisePropertyChanged(() => CurrentField50SWIFTRecordSWIFTName);
                RaisePropertyChanged(() => CurrentField50SWIFTText);
            }
        }
        /// <summary>
        /// Display text "code - name" for the chosen record, empty when no record is found.
        /// </summary>
        public String CurrentField50SWIFTRecordSWIFTName
        {
            get
            {
                return (m_CurrentField50SWIFTRecord != null) ? m_CurrentField50SWIFTRecord.Code + " - " + m_CurrentField50SWIFTRecord.Name : String.Empty;
            }
        }
        /// <summary>
        /// Setting the account updates the ID (0 for null) and then assigns SenderAccountNumber,
        /// whose setter does all checks and notifications. This setter raises none of its own.
        /// </summary>
        public IAccount SenderAccount
        {
            get
            {
                return m_SenderAccount;
            }
            set
            {
                m_SenderAccount = value;
                m_SenderAccountID = value == null ? 0 : value.ID;
                SenderAccountNumber = value == null ? String.Empty : value.Name;
            }
        }
        /// <summary>
        /// Central sender validation. It checks the number, re-resolves the account when it differs
        /// from the number, validates the derived sender data for the visible field 50 option,
        /// picks the identification type, and announces every derived property.
        /// </summary>
        public String SenderAccountNumber
        {
            get
            {
                return m_SenderAccountNumber;
            }
            set
            {
                m_SenderAccountNumber = value;
                // The length and existence checks run only after the format check passes, and
                // existence only after the length is right. For example, a 19-character number
                // stops at the length error.
                if (this.checkForSWIFTFormatBool("SenderAccountNumber", m_SenderAccountNumber) && checkSenderAccountLength())
                {
                    // Both the existence check and the return-mode currency check report under the
                    // SenderAccountNumber key, so the later check decides which error, if any,
                    // stays.
                    checkSenderAccountExists();
                    if (m_WorkMode == SWIFTOperationWorkModes.NewForReturnFromObscureSummAccount)
                    {
                        checkSenderAccountCurrencyEqualsCreditDocumentCurrency();
                    }
                }
                RaisePropertyChanged(() => SenderAccountNumber);
                // A typed number that differs from the current account's name replaces the account
                // with the one found by number, or null, keeping the ID at 0 when nothing matches.
                if ((SenderAccount == null) || (SenderAccount.Name != m_SenderAccountNumber))
                {
                    m_SenderAccount = RAccount.GetAccount(m_SenderAccountNumber);
                    m_SenderAccountID = m_SenderAccount == null ? 0 : m_SenderAccount.ID;
                }
                if (this.SenderAccount != null)
                {
                    // Name is required for options K and F only; option A sends a code instead.
                    if (IsField50OptionKVisible || IsField50OptionFVisible)
                    {
                        this.checkForNotEmptyAndSWIFTFormat("SenderName", "Наименование перевододателя", SenderName);
                    }
                    // SenderAddressObject is never null, since it falls back to a new address, so
                    // the address checks below always run when a sender account exists.
                    if (this.SenderAddressObject != null)
                    {
                        if (this.IsField50OptionKVisible)
                        {
                            this.checkForNotEmptyAndSWIFTFormat("SenderAddress", "Адрес перевододателя", this.SenderAddress);
                        }
                        if (this.IsField50OptionFVisible)
                        {
                            this.checkForNotEmptyAndSWIFTFormat("SenderCountry", "Страна перевододателя", this.SenderCountry);
                            this.checkForNotEmptyAndSWIFTFormat("SenderCity", "Город перевододателя", this.SenderCity);
                            this.checkForNotEmptyAndSWIFTFormat("SenderAddressStreetAndBuild", "Адрес перевододателя", this.SenderAddressStreetAndBuild);
                        }
                    }
                    // Document and birth checks apply only to option F with a known identity
                    // document; birth data is checked only for senders that are not legal
                    // entities.
                    if (this.SenderIdentDocObject != null && IsField50OptionFVisible)
                    {
                        this.checkForNotEmptyAndSWIFTFormat("SenderDocOrganization", "Организация, выдавшая удостоверение личности перевододателя", SenderDocOrganization);
                        if (this.IsSenderNotLegal)
                        {
                            this.checkForNotEmptyAndSWIFTFormat("SenderBirthDate", "Дата рождения перевододателя", SenderBirthDate.ToString());
                            this.checkForNotEmptyAndSWIFTFormat("SenderBirthPlace", "Место рождения перевододателя", SenderBirthPlace);
                        }
                    }
                }
                // The identification type is chosen only for an account with a positive ID, so the
                // CurrentIdentificationType setter can reach the owner without null checks.
                if (m_SenderAccount != null && m_SenderAccount.ID > 0)
                {
                    if (this.IsSenderNotLegal)
                    {
                        this.CurrentIdentificationType = IdentificationTypes.CCPT;
                    }
                    else
                    {
                        RLegal senderLegal = (m_SenderAccount.Owner as RBaseAgree).Owner as RLegal;
                        // Resident legal entities are identified by TXID and non-residents by
                        // ARNU; non-legal senders always get CCPT above.
                        this.CurrentIdentificationType = senderLegal.Resident ? IdentificationTypes.TXID : IdentificationTypes.ARNU; 
                    }
                    if (IsField50OptionFVisible)
                    {
                        this.checkForNotEmptyAndSWIFTFormat("SenderDocID", "Идентификатор перевододателя", SenderDocID);
                    }
                }
                RaisePropertyChanged(() => SenderName);
                RaisePropertyChanged(() => SenderAccount);
                RaisePropertyChanged(() => SenderAddress);
                RaisePropertyChanged(() => SenderCountry);
                RaisePropertyChanged(() => SenderCity);
                RaisePropertyChanged(() => SenderAddressStreetAndBuild);
                RaisePropertyChanged(() => SenderDocOrganization);
                RaisePropertyChanged(() => SenderBirthDate);
                RaisePropertyChanged(() => SenderBirthPlace);
                RaisePropertyChanged(() => SenderDocID);
                RaisePropertyChanged(() => IsSenderLegal);
                RaisePropertyChanged(() => IsSenderNotLegal);
                RaisePropertyChanged(() => IdentificationTypesCollection);
            }
        }
        /// <summary>
        /// Transliterated name of the owner of the account's agreement; empty without an account
        /// with a positive ID.
        /// </summary>
        public String SenderName
        {
            get
            {
                String result = string.Empty;
                if (this.SenderAccount != null && this.SenderAccount.ID > 0)
                {
                    result = SWIFTTransliteration.Convert((this.SenderAccount.Owner as RBaseAgree).Owner.Name);
                }
                return result;
            }
        }
        /// <summary>
        /// True only for an account with a positive ID whose agreement owner is an RLegal; the
        /// owner is reached through the account's RBaseAgree owner.
        /// </summary>
        public Boolean IsSenderLegal
        {
            get
            {
                RLegal senderLegal = this.SenderAccount != null && this.SenderAccount.ID > 0 ? (this.SenderAccount.Owner as RBaseAgree).Owner as RLegal : null;
                return senderLegal != null;
            }
        }
        /// <summary>
        /// Also true when no account is set, so callers that need a client must still check
        /// SenderAccount first.
        /// </summary>
        public Boolean IsSenderNotLegal
        {
            get
            {
                return !IsSenderLegal;
            }
        }
        /// <summary>
        /// Legal entities use their address of type ADDR_ENG and other clients their ADDR_SWIFT
        /// address. When none is found, or no account is set, a new empty address is returned so
        /// the address getters below can read members without null checks.
        /// </summary>
        public RAddress SenderAddressObject
        {
            get
            {
                RAddress senderAddress = null;
                if (this.SenderAccount != null && this.SenderAccount.ID > 0)
                {
                    if (this.IsSenderLegal)
                    {
                        RLegal senderLegal = (this.SenderAccount.Owner as RBaseAgree).Owner as RLegal;
                        senderAddress = senderLegal.Addresses.FirstOrDefault(cur => cur.AddressType.SystemName == "ADDR_ENG");
                    }
                    else
                    {
                        RClient senderClient = (this.SenderAccount.Owner as RBaseAgree).Owner as RClient;
                        senderAddress = senderClient.Addresses.FirstOrDefault(cur => cur.AddressType.SystemName == "ADDR_SWIFT");
                    }
                }
                return senderAddress == null ? new RAddress(true) : senderAddress;
            }
        }
        /// <summary>
        /// Each of these address getters recomputes SenderAddressObject and transliterates the
        /// result for SWIFT.
        /// </summary>
        public String SenderAddress
        {
            get
            {
                return SWIFTTransliteration.Convert(this.SenderAddressObject.ToString());
            }
        }
        public String SenderCountry
        {
            get
            {
                if (this.SenderAddressObject.Country == null)
                {
                    return String.Empty;
                }
                else
                {
                    // Shows the two-letter country code and English name, for example "DE -
                    // Germany", after transliteration.
                    return SWIFTTransliteration.Convert(this.SenderAddressObject.Country.Char2CountryCode + " - " +
                                                        this.SenderAddressObject.Country.EngName);
                }
            }
        }
        public String SenderCity
        {
            get
            {
                if (this.SenderAddressObject.City == null)
                {
                    return String.Empty;
                }
                else
                {
                    return SWIFTTransliteration.Convert(this.SenderAddressObject.City.Name);
                }
            }
        }
        public String SenderAddressStreetAndBuild
        {
            get
            {
                // Street and house joined by one space; empty parts leave a lone space to
                // transliterate.
                return SWIFTTransliteration.Convert(this.SenderAddressObject.Street + " " +
                                                    this.SenderAddressObject.House);
            }
        }
        public RClientIdentDoc SenderIdentDocObject
        {
            get
            {
                return m_SenderIdentDocObject;
            }
            set
            {
                m_SenderIdentDocObject = value;
                RaisePropertyChanged(() => SenderIdentDocObject);
            }
        }
        public String SenderDocOrganization
        {
            get
            {
                if (this.SenderIdentDocObject == null)
                {
                    return String.Empty;
                }
                return SWIFTTransliteration.Convert(this.SenderIdentDocObject.OrganizationCode + " " + 
                                                    this.SenderIdentDocObject.Organization);
            }
        }
        /// <summary>
        /// Non-legal senders are identified by document series and number; legal senders by INN
        /// under TXID or by the foreign organization code under ARNU, and other types give an empty
        /// string.
        /// </summary>
        public String SenderDocID
        {
            get
            {
                String result = String.Empty;
                if (this.IsSenderNotLegal)
                {
                    result = this.SenderIdentDocObject != null ? SWIFTTransliteration.Convert(this.SenderIdentDocObject.Series + " " + this.SenderIdentDocObject.Number) : String.Empty;
                }
                else
                {
                    // Reached only for legal senders, which implies a sender account is set.
                    RLegal senderLegal = (this.SenderAccount.Owner as RBaseAgree).Owner as RLegal;
                    if (this.CurrentIdentificationType == IdentificationTypes.TXID)
                    {
                        result = senderLegal.INN;
                    }
                    else if (this.CurrentIdentificationType == IdentificationTypes.ARNU)
                    {
                        result = senderLegal.CodeOfForeignOrganization;
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Birth date of a client owner; null when no account is set or the owner is not an
        /// RClient.
        /// </summary>
        public DateTime? SenderBirthDate
        {
            get
            {
                RClient senderClient = null;
                if (this.SenderAccount != null)
                {
                    senderClient = (this.SenderAccount.Owner as RBaseAgree).Owner as RClient;
                }
                return senderClient == null ? null : senderClient.BITH;
            }
        }
        /// <summary>
        /// Transliterated birthplace of a client owner, empty when there is none.
        /// </summary>
        public String SenderBirthPlace
        {
            get
            {
                RClient senderClient = null;
                if (this.SenderAccount != null)
                {
                    senderClient = (this.SenderAccount.Owner as RBaseAgree).Owner as RClient;
                }
                if (senderClient == null)
                {
                    return string.Empty;
                }
                return SWIFTTransliteration.Convert(senderClient.BithPlace.ToString());
            }
        }
        #region Идентификатор клиента
        public IdentificationTypes CurrentIdentificationType
        {
            get
            {
                return m_CurrentIdentificationType;
            }
            // Callers in this class set it only after confirming the account has a positive ID,
            // because the non-legal branch dereferences the account owner directly.
            set
            {
                m_CurrentIdentificationType = value;
                if (IsSenderNotLegal)
                {
                    RClient senderClient = (this.SenderAccount.Owner as RBaseAgree).Owner as RClient;
                    if (m_CurrentIdentificationType == IdentificationTypes.CCPT)
                    {
                        // The first identity document is chosen by a type ID that depends on the
                        // client's Resident value, falling back to type ID 4 when none is found.
                        m_SenderIdentDocObject = senderClient.Resident == 0 ? senderClient.IdentDocs.FirstOrDefault(cur => cur.Type.ID == 11) :
                                                                              senderClient.IdentDocs.FirstOrDefault(cur => cur.Type.ID == 1);
                        if (m_SenderIdentDocObject == null)
                        {
                            m_SenderIdentDocObject = senderClient.IdentDocs.FirstOrDefault(cur => cur.Type.ID == 4);
                        }
                    }
                }
                else
                {
                    // Legal senders are identified by INN or foreign code, so no identity document
                    // is kept.
                    m_SenderIdentDocObject = null;
                }
                RaisePropertyChanged(() => CurrentIdentificationType);
                RaisePropertyChanged(() => SenderDocOrganization);
                RaisePropertyChanged(() => SenderDocID);
            }
        }
        /// <summary>
        /// Built anew on each read with one entry: TXID or ARNU for legal senders by residency, and
        /// CCPT for all other senders with an account. With no account the list is empty.
        /// </summary>
        public ObservableCollection<IdentificationTypes> IdentificationTypesCollection
        {
            get
            {
                ObservableCollection<IdentificationTypes> result = new ObservableCollection<IdentificationTypes>();
                if (this.SenderAccount != null && this.SenderAccount.ID > 0)
                {
                    if (this.IsSenderLegal)
                    {
                        RLegal senderLegal = (this.SenderAccount.Owner as RBaseAgree).Owner as RLegal;
                        if (senderLegal.Resident)
                        {
                            result.Add(IdentificationTypes.TXID);
                        }
                        else
                        {
                            result.Add(IdentificationTypes.ARNU);
                        }
                    }
                    else
                    {
                        RClient senderClient = (this.SenderAccount.Owner as RBaseAgree).Owner as RClient;
                        if (senderClient.Resident == 0)
                        {
                            result.Add(IdentificationTypes.CCPT);
                        }
                        else
                        {
                            result.Add(IdentificationTypes.CCPT);
                        }
                    }
                }
                return result;
            }
        }
        #endregion
        public String AdditionalInformationField50
        {
            get
            {
                return m_AdditionalInformationField50;
            }
            set
            {
                m_AdditionalInformationField50 = value;
                // Only the SWIFT character format is enforced; empty text is allowed.
                this.checkForSWIFTFormat("AdditionalInformationField50", m_AdditionalInformationField50);
                RaisePropertyChanged(() => AdditionalInformationField50);
            }
        }
        #endregion
        #region Field 57
        public List<RSWIFTOptions> Field57Options
        {
            get
            {
                return new List<RSWIFTOptions>()
                {
                    RSWIFTOptions.OptionNotNeed,
                    RSWIFTOptions.OptionA,
                    RSWIFTOptions.OptionB,
                    RSWIFTOptions.OptionC,
                    RSWIFTOptions.OptionD
                };
            }
        }
        public Boolean IsExpandedField57
        {
            get
            {
                return m_IsExpandedField57;
            }
            set
            {
                m_IsExpandedField57 = value;
                RaisePropertyChanged(() => IsExpandedField57);
            }
        }
        /// <summary>
        /// Showing option A clears the B, C and D errors and checks the code; hiding it clears its
        /// own errors. It then re-runs the account and code setters so their checks reflect the new
        /// state.
        /// </summary>
        public Boolean IsField57OptionAVisible
        {
            get
            {
                return m_IsField57OptionAVisible;
            }
            set
            {
                m_IsField57OptionAVisible = value;
                if (m_IsField57OptionAVisible)
                {
                    clearErrorsField57OptionB();
                    clearErrorsField57OptionC();
                    clearErrorsField57OptionD();
                    this.checkForSWIFTCode("CurrentField57SWIFTText", m_CurrentField57SWIFTText);
                }
                else
                {
                    clearErrorsField57OptionA();
                }
                this.Field57AccountNumber = Field57AccountNumber;
                this.CurrentField57SWIFTText = this.CurrentField57SWIFTText;
                RaisePropertyChanged(() => IsField57OptionAVisible);
            }
        }
        /// <summary>
        /// B shares the account with A; the account setter is re-run so its check applies to the
        /// new visibility.
        /// </summary>
        public Boolean IsField57OptionBVisible
        {
            get
            {
                return m_IsField57OptionBVisible;
            }
            set
            {
                m_IsField57OptionBVisible = value;
                if (m_IsField57OptionBVisible)
                {
                    clearErrorsField57OptionA();
                    clearErrorsField57OptionC();
                    clearErrorsField57OptionD();
                }
                else
                {
                    clearErrorsField57OptionB();
                }
                this.Field57AccountNumber = Field57AccountNumber;
                RaisePropertyChanged(() => IsField57OptionBVisible);
            }
        }
        /// <summary>
        /// Re-running the code setter re-validates the clearing code against the selected clearing
        /// system.
        /// </summary>
        public Boolean IsField57OptionCVisible
        {
            get
            {
                return m_IsField57OptionCVisible;
            }
            set
            {
                m_IsField57OptionCVisible = value;
                if (m_IsField57OptionCVisible)
                {
                    clearErrorsField57OptionA();
                    clearErrorsField57OptionB();
                    clearErrorsField57OptionD();
                }
                else
                {
                    clearErrorsField57OptionC();
                }
                this.Field57ClearingSystemCode = Field57ClearingSystemCode;
                RaisePropertyChanged(() => IsField57OptionCVisible);
            }
        }
        /// <summary>
        /// Re-runs the name and address setters, which only check the SWIFT format.
        /// </summary>
        public Boolean IsField57OptionDVisible
        {
            get
            {
                return m_IsField57OptionDVisible;
            }
            set
            {
                m_IsField57OptionDVisible = value;
                if (m_IsField57OptionDVisible)
                {
                    clearErrorsField57OptionA();
                    clearErrorsField57OptionB();
                    clearErrorsField57OptionC();
                }
                else
                {
                    clearErrorsField57OptionD();
                }
                this.Field57Name = Field57Name;
                this.Field57AddressString = Field57AddressString;
                RaisePropertyChanged(() => IsField57OptionDVisible);
            }
        }
        /// <summary>
        /// Clears every field 57 error whatever the value. CurrentOptionField57 sets this flag
        /// last, so each option change ends with no field 57 errors until a field setter runs
        /// again.
        /// </summary>
        public Boolean IsField57NotVisible
        {
            get
            {
                return m_IsField57NotVisible;
            }
            set
            {
                m_IsField57NotVisible = value;
                clearErrorsField57();
            }
        }
        /// <summary>
        /// Sets the four option flags and then the no-option flag; only one option flag is true,
        /// and the final flag clears all errors for the field.
        /// </summary>
        public RSWIFTOptions CurrentOptionField57
        {
            get
            {
                return m_CurrentOptionField57;
            }
            set
            {
                m_CurrentOptionField57 = value;
                IsField57OptionAVisible = (m_CurrentOptionField57 == RSWIFTOptions.OptionA);
                IsField57OptionBVisible = (m_CurrentOptionField57 == RSWIFTOptions.OptionB);
                IsField57OptionCVisible = (m_CurrentOptionField57 == RSWIFTOptions.OptionC);
                IsField57OptionDVisible = (m_CurrentOptionField57 == RSWIFTOptions.OptionD);
                IsField57NotVisible = (m_CurrentOptionField57 == RSWIFTOptions.OptionNotNeed);
                RaisePropertyChanged(() => CurrentOptionField57);
            }
        }
        #region Option A
        /// <summary>
        /// Record and text stay paired as for field 50; the account setter is re-run because its
        /// rule depends on whether a code is present.
        /// </summary>
        public RSWIFTDictionaryRecord CurrentField57SWIFTRecord
        {
            get
            {
                return m_CurrentField57SWIFTRecord;
            }
            set
            {
                m_CurrentField57SWIFTRecord = value;
                m_CurrentField57SWIFTText = m_CurrentField57SWIFTRecord != null ? m_CurrentField57SWIFTRecord.Code : String.Empty;
                this.checkForSWIFTCode("CurrentField57SWIFTText", m_CurrentField57SWIFTText);
                this.Field57AccountNumber = Field57AccountNumber;//для того чтобы выполнились проверки этого свойства независимо от видимости полей
                RaisePropertyChanged(() => CurrentField57SWIFTRecord);
                RaisePropertyChanged(() => CurrentField57SWIFTRecordSWIFTName);
                RaisePropertyChanged(() => CurrentField57SWIFTText);
            }
        }
        public String CurrentField57SWIFTText
        {
            get
            {
                return m_CurrentField57SWIFTText;
            }
            set
            {
                m_CurrentField57SWIFTText = value;
                m_CurrentField57SWIFTRecord = ((m_CurrentField57SWIFTText != null) && (m_CurrentField57SWIFTText.Length == 11)) ? RSWIFTDictionaryRecord.GetDictionaryRecordBySWIFTCode(m_CurrentField57SWIFTText) : null;
                this.checkForSWIFTCode("CurrentField57SWIFTText", m_CurrentField57SWIFTText);
                this.Field57AccountNumber = Field57AccountNumber;//для того чтобы выполнились проверки этого свойства независимо от видимости полей
                RaisePropertyChanged(() => CurrentField57SWIFTRecord);
                RaisePropertyChanged(() => CurrentField57SWIFTRecordSWIFTName);
                RaisePropertyChanged(() => CurrentField57SWIFTText);
            }
        }
        public String CurrentField57SWIFTRecordSWIFTName
        {
            get
            {
                return (m_CurrentField57SWIFTRecord != null) ? m_CurrentField57SWIFTRecord.Code + " - " + m_CurrentField57SWIFTRecord.Name : String.Empty;
            }
        }
        #endregion
        #region Option A & B
        /// <summary>
        /// With no SWIFT code the account is optional and only its characters are checked; once a
        /// code is entered the account is also required.
        /// </summary>
        public String Field57AccountNumber
        {
            get
            {
                return m_Field57AccountNumber;
            }
            set
            {
                m_Field57AccountNumber = value;
                if (String.IsNullOrEmpty(m_CurrentField57SWIFTText))
                {
                    this.checkForSWIFTFormat("Field57AccountNumber", m_Field57AccountNumber);
                }
                else
                {
                    this.checkForNotEmptyAndSWIFTFormat("Field57AccountNumber", "Номер счета банка получателя", m_Field57AccountNumber);
                }
                RaisePropertyChanged(() => Field57AccountNumber);
            }
        }
        #endregion
        #region Option D
        public String Field57Name
        {
            get
            {
                return m_Field57Name;
            }
            set
            {
                m_Field57Name = value;
                this.checkForSWIFTFormat("Field57Name", Field57Name);
                RaisePropertyChanged(() => Field57Name);
            }
        }
        public String Field57AddressString
        {
            get
            {
                return m_Field57AddressString;
            }
            set
            {
                m_Field57AddressString = value;
                this.checkForSWIFTFormat("Field57AddressString", Field57AddressString);
                RaisePropertyChanged(() => Field57AddressString);
            }
        }
        #endregion
        #region Option C
        public String Field57ClearingSystemCode
        {
            get
            {
                return m_Field57ClearingSystemCode;
            }
            set
            {
                // Checked twice: first for SWIFT characters, then against the pattern of the
                // chosen clearing system.
                m_Field57ClearingSystemCode = value;
                this.checkForSWIFTFormat("Field57ClearingSystemCode", Field57ClearingSystemCode);
                checkForClearingSystemCodeFormat("Field57ClearingSystemCode", this.Field57ClearingSystemCode, CurrentField57ClearingSystem);
                RaisePropertyChanged(() => Field57ClearingSystemCode);
            }
        }
        /// <summary>
        /// Choosing another system re-checks the current code against that system's pattern.
        /// </summary>
        public RStandardCollectionItem CurrentField57ClearingSystem
        {
            get
            {
                return this.m_CurrentField57ClearingSystem;
            }
            set
            {
                this.m_CurrentField57ClearingSystem = value;
                checkForClearingSystemCodeFormat("Field57ClearingSystemCode", this.Field57ClearingSystemCode, CurrentField57ClearingSystem);
                RaisePropertyChanged(() => CurrentField57ClearingSystem);
            }
        }
        #endregion
        #endregion
        #endregion
        #region Field 59
        public List<RSWIFTOptions> Field59Options
        {
            get
            {
                return new List<RSWIFTOptions>()
                {
                    RSWIFTOptions.OptionNotNeed,
                    RSWIFTOptions.OptionWithoutOption,
                    RSWIFTOptions.OptionA
                };
            }
        }
        public Boolean IsExpandedField59
        {
            get
            {
                return m_IsExpandedField59;
            }
            set
            {
                m_IsExpandedField59 = value;
                RaisePropertyChanged(() => IsExpandedField59);
            }
        }
        /// <summary>
        /// Showing option A clears the no-letter option's errors and checks the code; hiding it
        /// clears the option A errors.
        /// </summary>
        public Boolean IsField59OptionAVisible
        {
            get
            {
                return m_IsField59OptionAVisible;
            }
            set
            {
                m_IsField59OptionAVisible = value;
                if (m_IsField59OptionAVisible)
                {
                    clearErrorsField59WithoutOption();
                    this.checkForSWIFTCode("CurrentField59SWIFTText", m_CurrentField59SWIFTText);
                }
                else
                {
                    clearErrorsField59OptionA();
                }
                RaisePropertyChanged(() => IsField59OptionAVisible);
            }
        }
        /// <summary>
        /// Showing the no-letter option clears option A errors and requires a name and an address.
        /// </summary>
        public Boolean IsField59NoOptionVisible
        {
            get
            {
                return m_IsField59NoOptionVisible;
            }
            set
            {
                m_IsField59NoOptionVisible = value;
                if (m_IsField59NoOptionVisible)
                {
                    clearErrorsField59OptionA();
                    this.checkForNotEmptyAndSWIFTFormat("Field59Name", "Наименование бенефициара", this.Field59Name);
                    this.checkForNotEmptyAndSWIFTFormat("Field59AddressString", "Адрес бенефициара", this.Field59AddressString);
                }
                else
                {
                    clearErrorsField59WithoutOption();
                }
                RaisePropertyChanged(() => IsField59NoOptionVisible);
            }
        }
        /// <summary>
        /// OptionNotNeed sets both flags false, which clears the errors of both forms of field 59.
        /// </summary>
        public RSWIFTOptions CurrentOptionField59
        {
            get
            {
                return m_CurrentOptionField59;
            }
            set
            {
                m_CurrentOptionField59 = value;
                IsField59OptionAVisible = (m_CurrentOptionField59 == RSWIFTOptions.OptionA);
                IsField59NoOptionVisible = (m_CurrentOptionField59 == RSWIFTOptions.OptionWithoutOption);
                RaisePropertyChanged(() => CurrentOptionField59);
            }
        }
        #region Option A
        /// <summary>
        /// Unlike fields 54 to 57, the account here is always required, because
        /// Field59AccountNumber uses the not-empty check in every case.
        /// </summary>
        public RSWIFTDictionaryRecord CurrentField59SWIFTRecord
        {
            get
            {
                return m_CurrentField59SWIFTRecord;
            }
            set
            {
                m_CurrentField59SWIFTRecord = value;
                m_CurrentField59SWIFTText = m_CurrentField59SWIFTRecord != null ? m_CurrentField59SWIFTRecord.Code : String.Empty;
                this.checkForSWIFTCode("CurrentField59SWIFTText", m_CurrentField59SWIFTText);
                this.Field59AccountNumber = Field59AccountNumber;//для того чтобы выполнились проверки этого свойства независимо от видимости полей
                RaisePropertyChanged(() => CurrentField59SWIFTRecord);
                RaisePropertyChanged(() => CurrentField59SWIFTRecordSWIFTName);
                RaisePropertyChanged(() => CurrentField59SWIFTText);
            }
        }
        public String CurrentField59SWIFTText
        {
            get
            {
                return m_CurrentField59SWIFTText;
            }
            set
            {
                m_CurrentField59SWIFTText = value;
                m_CurrentField59SWIFTRecord = ((m_CurrentField59SWIFTText != null) && (m_CurrentField59SWIFTText.Length == 11)) ? RSWIFTDictionaryRecord.GetDictionaryRecordBySWIFTCode(m_CurrentField59SWIFTText) : null;
                this.checkForSWIFTCode("CurrentField59SWIFTText", m_CurrentField59SWIFTText);
                this.Field59AccountNumber = Field59AccountNumber;//для того чтобы выполнились проверки этого свойства независимо от видимости полей
                RaisePropertyChanged(() => CurrentField59SWIFTRecord);
                RaisePropertyChanged(() => CurrentField59SWIFTRecordSWIFTName);
                RaisePropertyChanged(() => CurrentField59SWIFTText);
            }
        }
        public String CurrentField59SWIFTRecordSWIFTName
        {
            get
            {
                return (m_CurrentField59SWIFTRecord != null) ? m_CurrentField59SWIFTRecord.Code + " - " + m_CurrentField59SWIFTRecord.Name : String.Empty;
            }
        }
        public String Field59AccountNumber
        {
            get
            {
                return m_Field59AccountNumber;
            }
            set
            {
                m_Field59AccountNumber = value;
                this.checkForNotEmptyAndSWIFTFormat("Field59AccountNumber", "Номер счета бенефициара", m_Field59AccountNumber);
                RaisePropertyChanged(() => Field59AccountNumber);
            }
        }
        #endregion
        #region No Option
        public String Field59Name
        {
            get
            {
                return m_Field59Name;
            }
            set
            {
                m_Field59Name = value;
                this.checkForNotEmptyAndSWIFTFormat("Field59Name", "Наименование бенефициара", this.Field59Name);
                RaisePropertyChanged(() => Field59Name);
            }
        }
        public String Field59AddressString
        {
            get
            {
                return m_Field59AddressString;
            }
            set
            {
                m_Field59AddressString = value;
                this.checkForNotEmptyAndSWIFTFormat("Field59AddressString", "Адрес бенефициара", this.Field59AddressString);
                RaisePropertyChanged(() => Field59AddressString);
            }
        }
        #endregion
        #endregion
        #endregion
        #region Tag 70
        public Boolean IsExpandedField70
        {
            get
            {
                return m_IsExpandedField70;
            }
            set
            {
                m_IsExpandedField70 = value;
                RaisePropertyChanged(() => IsExpandedField70);
            }
        }
        #region Control57 Interface
        /// <summary>
        /// Loaded once from the legal payment assignment types and sorted by Name into a new
        /// collection.
        /// </summary>
        public RStandardCollection AssignmentTypes
        {
            get
            {
                if (m_AssignmentTypes == null)
                {
                    var temp = 
                    from cur in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SWIFTLegalPaymentAssignmentTypes)
                    orderby cur.Name
                    select cur;
                    m_AssignmentTypes = new RStandardCollection(temp);
                }
                return m_AssignmentTypes;
            }
        }
        /// <summary>
        /// Choosing a type rewrites AssignmentString as the prefix from CurrentLegalAssignmentType
        /// followed by the item's StringID, replacing any typed text.
        /// </summary>
        public RStandardCollectionItem CurrentAssignmentType
        {
            get
            {
                return m_CurrentAssignmentType;
            }
            set
            {
                m_CurrentAssignmentType = value;
                this.AssignmentString = translateAssignmentType(m_CurrentLegalAssignmentType) +
                                        (this.CurrentAssignmentType != null ? CurrentAssignmentType.StringID : String.Empty);
                RaisePropertyChanged(() => CurrentAssignmentType);
            }
        }
        public String AssignmentString
        {
            get
            {
                return m_AssignmentString;
            }
            set
            {
                m_AssignmentString = value;
                // The SWIFT format is checked only when the not-empty check passes, so an empty
                // purpose reports just the missing value.
                if (this.checkFieldNotEmpty("AssignmentString", "Назначение платежа", AssignmentString))
                {
                    this.checkForSWIFTFormat("AssignmentString", AssignmentString);
                }
                RaisePropertyChanged(() => AssignmentString);
            }
        }
        public RSWIFTLegalPaymentInfoTypes CurrentLegalAssignmentType
        {
            get
            {
                return m_CurrentLegalAssignmentType;
            }
            // Rebuilds AssignmentString the same way as CurrentAssignmentType. For
            // REPLY_TO_THE_INVOICE and an item with StringID "X1", the result is "/INV/X1".
            set
            {
                m_CurrentLegalAssignmentType = value;
                AssignmentString = translateAssignmentType(m_CurrentLegalAssignmentType) +
                                        (this.CurrentAssignmentType != null ? CurrentAssignmentType.StringID : String.Empty);
                RaisePropertyChanged(() => CurrentLegalAssignmentType);
            }
        }
        /// <summary>
        /// Maps each listed legal payment info type to its slash-delimited tag; any other value
        /// gives an empty prefix.
        /// </summary>
        public String translateAssignmentType(RSWIFTLegalPaymentInfoTypes assType)
        {
            String result = String.Empty;
            switch (assType)
            {
                case RSWIFTLegalPaymentInfoTypes.REPLY_TO_THE_INVOICE: result = "/INV/"; break;
                case RSWIFTLegalPaymentInfoTypes.REPLY_TO_THE_INVOICE_PROFORMA: result = "/IPI/"; break;
                case RSWIFTLegalPaymentInfoTypes.REPLY_TO_THE_PLATING_AND_DELIVERY_CONTRACT: result = "/RFB/"; break;
                case RSWIFTLegalPaymentInfoTypes.REPLY_TO_THE_AGREEMENT_TO_PROVIDE_FUNDS: result = "/ROC/"; break;
                case RSWIFTLegalPaymentInfoTypes.RESPONSE_BY_LYING_ON_PAYMENT_SCHEDULE: result = "/TSU/"; break;
            }
            return result;
        }
        #endregion
        #endregion
        #region Tag 54
        public List<RSWIFTOptions> Field54Options
        {
            get
            {
                return new List<RSWIFTOptions>()
                {
                    RSWIFTOptions.OptionNotNeed,
                    RSWIFTOptions.OptionA,
                    RSWIFTOptions.OptionB,
                    RSWIFTOptions.OptionD
                };
            }
        }
        public Boolean IsExpandedField54
        {
            get
            {
                return m_IsExpandedField54;
            }
            set
            {
                m_IsExpandedField54 = value;
                RaisePropertyChanged(() => IsExpandedField54);
            }
        }
        /// <summary>
        /// Same pattern as field 57 option A: clears the errors of the other options and re-runs
        /// the account and code setters.
        /// </summary>
        public Boolean IsField54OptionAVisible
        {
            get
            {
                return m_IsField54OptionAVisible;
            }
            set
            {
                m_IsField54OptionAVisible = value;
                if (m_IsField54OptionAVisible)
                {
                    clearErrorsField54OptionB();
                    clearErrorsField54OptionD();
                }
                else
                {
                    clearErrorsField54OptionA();
                }
                // The field 54 setters re-run here all belong to field 54, so the errors they
                // report stay with this field.
                this.Field54AccountNumber = Field54AccountNumber;
                this.CurrentField54SWIFTText = this.CurrentField54SWIFTText;
                RaisePropertyChanged(() => IsField54OptionAVisible);
            }
        }
        public Boolean IsField54OptionBVisible
        {
            get
            {
                return m_IsField54OptionBVisible;
            }
            set
            {
                m_IsField54OptionBVisible = value;
                if (m_IsField54OptionBVisible)
                {
                    clearErrorsField54OptionA();
                    clearErrorsField54OptionD();
                }
                else
                {
                    clearErrorsField54OptionB();
                }
                this.Field54AccountNumber = Field54AccountNumber;
                RaisePropertyChanged(() => IsField54OptionBVisible);
            }
        }
        public Boolean IsField54OptionDVisible
        {
            get
            {
                return m_IsField54OptionDVisible;
            }
            set
            {
                m_IsField54OptionDVisible = value;
                if (m_IsField54OptionDVisible)
                {
                    clearErrorsField54OptionA();
                    clearErrorsField54OptionB();
                }
                else
                {
                    clearErrorsField54OptionD();
                }
                this.Field54Name = Field54Name;
                this.Field54AddressString = Field54AddressString;
                RaisePropertyChanged(() => IsField54OptionDVisible);
            }
        }
        /// <summary>
        /// Clears all field 54 errors whatever the value; CurrentOptionField54 calls it after
        /// setting the option flags.
        /// </summary>
        public Boolean IsField54NotVisible
        {
            get
            {
                return m_IsField54NotVisible;
            }
            set
            {
                m_IsField54NotVisible = value;
                clearErrorsField54();
            }
        }
        public RSWIFTOptions CurrentOptionField54
        {
            get
            {
                return m_CurrentOptionField54;
            }
            set
            {
                m_CurrentOptionField54 = value;
                IsField54OptionAVisible = (m_CurrentOptionField54 == RSWIFTOptions.OptionA);
                IsField54OptionBVisible = (m_CurrentOptionField54 == RSWIFTOptions.OptionB);
                IsField54OptionDVisible = (m_CurrentOptionField54 == RSWIFTOptions.OptionD);
                IsField54NotVisible = (m_CurrentOptionField54 == RSWIFTOptions.OptionNotNeed);
                RaisePropertyChanged(() => CurrentOptionField54);
            }
        }
        #region Option A
        /// <summary>
        /// Keeps record and text paired and re-runs the account setter, whose rule depends on
        /// whether a code is present.
        /// </summary>
        public RSWIFTDictionaryRecord CurrentField54SWIFTRecord
        {
            get
            {
                return m_CurrentField54SWIFTRecord;
            }
            set
            {
                m_CurrentField54SWIFTRecord = value;
                m_CurrentField54SWIFTText = m_CurrentField54SWIFTRecord != null ? m_CurrentField54SWIFTRecord.Code : String.Empty;
                this.checkForSWIFTCode("CurrentField54SWIFTText", m_CurrentField54SWIFTText);
                this.Field54AccountNumber = Field54AccountNumber;//для того чтобы выполнились проверки этого свойства независимо от видимости полей
                RaisePropertyChanged(() => CurrentField54SWIFTRecord);
                RaisePropertyChanged(() => CurrentField54SWIFTRecordSWIFTName);
                RaisePropertyChanged(() => CurrentField54SWIFTText);
            }
        }
        public String CurrentField54SWIFTText
        {
            get
            {
                return m_CurrentField54SWIFTText;
            }
            set
            {
                m_CurrentField54SWIFTText = value;
                m_CurrentField54SWIFTRecord = ((m_CurrentField54SWIFTText != null) && (m_CurrentField54SWIFTText.Length == 11)) ? RSWIFTDictionaryRecord.GetDictionaryRecordBySWIFTCode(m_CurrentField54SWIFTText) : null;
                this.checkForSWIFTCode("CurrentField54SWIFTText", m_CurrentField54SWIFTText);
                this.Field54AccountNumber = Field54AccountNumber;//для того чтобы выполнились проверки этого свойства независимо от видимости полей
                RaisePropertyChanged(() => CurrentField54SWIFTRecord);
                RaisePropertyChanged(() => CurrentField54SWIFTRecordSWIFTName);
                RaisePropertyChanged(() => CurrentField54SWIFTText);
            }
        }
        public String CurrentField54SWIFTRecordSWIFTName
        {
            get
            {
                return (m_CurrentField54SWIFTRecord != null) ? m_CurrentField54SWIFTRecord.Code + " - " + m_CurrentField54SWIFTRecord.Name : String.Empty;
            }
        }
        #endregion
        #region Option A & B
        public String Field54AccountNumber
        {
            get
            {
                return m_Field54AccountNumber;
            }
            set
            {
                m_Field54AccountNumber = value;
                // Drops the previous account error before running whichever check applies.
                base.RemoveError("Field54AccountNumber");
                // Without a SWIFT code only the characters are checked; with one, the account is
                // required too.
                if (String.IsNullOrEmpty(CurrentField54SWIFTText))
                {
                    this.checkForSWIFTFormat("Field54AccountNumber", m_Field54AccountNumber);
                }
                else
                {
                    this.checkForNotEmptyAndSWIFTFormat("Field54AccountNumber", "Номер счета корреспондента получателя", m_Field54AccountNumber);
                }
                RaisePropertyChanged(() => Field54AccountNumber);
            }
        }
        #endregion
        #region Option D
        public String Field54Name
        {
            get
            {
                return m_Field54Name;
            }
            set
            {
                m_Field54Name = value;
                this.checkForSWIFTFormat("Field54Name", Field54Name);
                RaisePropertyChanged(() => Field54Name);
            }
        }
        public String Field54AddressString
        {
            get
            {
                return m_Field54AddressString;
            }
            set
            {
                m_Field54AddressString = value;
                this.checkForSWIFTFormat("Field54AddressString", Field54AddressString);
                RaisePropertyChanged(() => Field54AddressString);
            }
        }
        #endregion
        #endregion
        #region Tag 55
        public List<RSWIFTOptions> Field55Options
        {
            get
            {
                return new List<RSWIFTOptions>()
                {
                    RSWIFTOptions.OptionNotNeed,
                    RSWIFTOptions.OptionA,
                    RSWIFTOptions.OptionB,
                    RSWIFTOptions.OptionD
                };
            }
        }
        public Boolean IsExpandedField55
        {
            get
            {
                return m_IsExpandedField55;
            }
            set
            {
                m_IsExpandedField55 = value;
                RaisePropertyChanged(() => IsExpandedField55);
            }
        }
        /// <summary>
        /// Field 55 repeats the field 54 scheme of visibility setters and error clearing.
        /// </summary>
        public Boolean IsField55OptionAVisible
        {
            get
            {
                return m_IsField55OptionAVisible;
            }
            set
            {
                m_IsField55OptionAVisible = value;
                if (m_IsField55OptionAVisible)
                {
                    clearErrorsField55OptionB();
                    clearErrorsField55OptionD();
                }
                else
                {
                    clearErrorsField55OptionA();
                }
                this.Field55AccountNumber = Field55AccountNumber;
                this.CurrentField55SWIFTText = this.CurrentField55SWIFTText;
                RaisePropertyChanged(() => IsField55OptionAVisible);
            }
        }
        public Boolean IsField55OptionBVisible
        {
            get
            {
                return m_IsField55OptionBVisible;
            }
            set
            {
                m_IsField55OptionBVisible = value;
                if (m_IsField55OptionBVisible)
                {
                    clearErrorsField55OptionA();
                    clearErrorsField55OptionD();
                }
                else
                {
                    clearErrorsField55OptionB();
                }
                this.Field55AccountNumber = Field55AccountNumber;
                RaisePropertyChanged(() => IsField55OptionBVisible);
            }
        }
        public Boolean IsField55OptionDVisible
        {
            get
            {
                return m_IsField55OptionDVisible;
            }
            set
            {
                m_IsField55OptionDVisible = value;
                if (m_IsField55OptionDVisible)
                {
                    clearErrorsField55OptionA();
                    clearErrorsField55OptionB();
                }
                else
                {
                    clearErrorsField55OptionD();
                }
                this.Field55Name = Field55Name;
                this.Field55AddressString = Field55AddressString;
                RaisePropertyChanged(() => IsField55OptionDVisible);
            }
        }
        /// <summary>
        /// Clears all field 55 errors whatever the value, after the option flags have been set.
        /// </summary>
        public Boolean IsField55NotVisible
        {
            get
            {
                return m_IsField55NotVisible;
            }
            set
            {
                m_IsField55NotVisible = value;
                clearErrorsField55();
            }
        }
        public RSWIFTOptions CurrentOptionField55
        {
            get
            {
                return m_CurrentOptionField55;
            }
            set
            {
                m_CurrentOptionField55 = value;
                IsField55OptionAVisible = (m_CurrentOptionField55 == RSWIFTOptions.OptionA);
                IsField55OptionBVisible = (m_CurrentOptionField55 == RSWIFTOptions.OptionB);
                IsField55OptionDVisible = (m_CurrentOptionField55 == RSWIFTOptions.OptionD);
                IsField55NotVisible = (m_CurrentOptionField55 == RSWIFTOptions.OptionNotNeed);
                RaisePropertyChanged(() => CurrentOptionField55);
            }
        }
        #region Option A
        /// <summary>
        /// Setting a record re-runs the account setter so the required-account rule follows the
        /// code.
        /// </summary>
        public RSWIFTDictionaryRecord CurrentField55SWIFTRecord
        {
            get
            {
                return m_CurrentField55SWIFTRecord;
            }
            set
            {
                m_CurrentField55SWIFTRecord = value;
                m_CurrentField55SWIFTText = m_CurrentField55SWIFTRecord != null ? m_CurrentField55SWIFTRecord.Code : String.Empty;
                this.checkForSWIFTCode("CurrentField55SWIFTText", m_CurrentField55SWIFTText);
                this.Field55AccountNumber = Field55AccountNumber;//для того чтобы выполнились проверки этого свойства независимо от видимости полей
                RaisePropertyChanged(() => CurrentField55SWIFTRecord);
                RaisePropertyChanged(() => CurrentField55SWIFTRecordSWIFTName);
                RaisePropertyChanged(() => CurrentField55SWIFTText);
            }
        }
        public String CurrentField55SWIFTText
        {
            get
            {
                return m_CurrentField55SWIFTText;
            }
            set
            {
                // The text setter does the 11-character lookup and code check like the other
                // fields.
                m_CurrentField55SWIFTText = value;
                m_CurrentField55SWIFTRecord = ((m_CurrentField55SWIFTText != null) && (m_CurrentField55SWIFTText.Length == 11)) ? RSWIFTDictionaryRecord.GetDictionaryRecordBySWIFTCode(m_CurrentField55SWIFTText) : null;
                this.checkForSWIFTCode("CurrentField55SWIFTText", m_CurrentField55SWIFTText);
                RaisePropertyChanged(() => CurrentField55SWIFTRecord);
                RaisePropertyChanged(() => CurrentField55SWIFTRecordSWIFTName);
                RaisePropertyChanged(() => CurrentField55SWIFTText);
            }
        }
        public String CurrentField55SWIFTRecordSWIFTName
        {
            get
            {
                return (m_CurrentField55SWIFTRecord != null) ? m_CurrentField55SWIFTRecord.Code + " - " + m_CurrentField55SWIFTRecord.Name : String.Empty;
            }
        }
        #endregion
        #region Option A & B
        public String Field55AccountNumber
        {
            get
            {
                return m_Field55AccountNumber;
            }
            set
            {
                m_Field55AccountNumber = value;
                // As for fields 54 and 57, the account is required only once a code has been
                // entered.
                if (String.IsNullOrEmpty(CurrentField55SWIFTText))
                {
                    this.checkForSWIFTFormat("Field55AccountNumber", m_Field55AccountNumber);
                }
                else
                {
                    this.checkForNotEmptyAndSWIFTFormat("Field55AccountNumber", "Номер счета третьего банка возмещения", m_Field55AccountNumber);
                }
                RaisePropertyChanged(() => Field55AccountNumber);
            }
        }
        #endregion
        #region Option D
        public String Field55Name
        {
            get
            {
                return m_Field55Name;
            }
            set
            {
                m_Field55Name = value;
                this.checkForSWIFTFormat("Field55Name", Field55Name);
                RaisePropertyChanged(() => Field55Name);
            }
        }
        public String Field55AddressString
        {
            get
            {
                return m_Field55AddressString;
            }
            set
            {
                m_Field55AddressString = value;
                this.checkForSWIFTFormat("Field55AddressString", Field55AddressString);
                RaisePropertyChanged(() => Field55AddressString);
            }
        }
        #endregion
        #endregion
        #region Tag 56
        public List<RSWIFTOptions> Field56Options
        {
            get
            {
                return new List<RSWIFTOptions>()
                {
                    RSWIFTOptions.OptionNotNeed,
                    RSWIFTOptions.OptionA,
                    RSWIFTOptions.OptionC,
                    RSWIFTOptions.OptionD
                };
            }
        }
        public Boolean IsExpandedField56
        {
            get
            {
                return m_IsExpandedField56;
            }
            set
            {
                m_IsExpandedField56 = value;
                RaisePropertyChanged(() => IsExpandedField56);
            }
        }
        /// <summary>
        /// Field 56 has options A, C and D; showing A clears the C and D errors and re-runs its
        /// account and code setters.
        /// </summary>
        public Boolean IsField56OptionAVisible
        {
            get
            {
                return m_IsField56OptionAVisible;
            }
            set
            {
                m_IsField56OptionAVisible = value;
                if (m_IsField56OptionAVisible)
                {
                    clearErrorsField56OptionC();
                    clearErrorsField56OptionD();
                }
                else
                {
                    clearErrorsField56OptionA();
                }
                this.Field56AccountNumber = Field56AccountNumber;
                this.CurrentField56SWIFTText = this.CurrentField56SWIFTText;
                RaisePropertyChanged(() => IsField56OptionAVisible);
            }
        }
        /// <summary>
        /// Re-runs the clearing code setter so the code is checked against the current system.
        /// </summary>
        public Boolean IsField56OptionCVisible
        {
            get
            {
                return m_IsField56OptionCVisible;
            }
            set
            {
                m_IsField56OptionCVisible = value;
                if (m_IsField56OptionCVisible)
                {
                    clearErrorsField56OptionA();
                    clearErrorsField56OptionD();
                }
                else
                {
                    clearErrorsField56OptionC();
                }
                this.Field56ClearingSystemCode = Field56ClearingSystemCode;
                RaisePropertyChanged(() => IsField56OptionCVisible);
            }
        }
        public Boolean IsField56OptionDVisible
        {
            get
            {
                return m_IsField56OptionDVisible;
            }
            set
            {
                m_IsField56OptionDVisible = value;
                if (m_IsField56OptionDVisible)
                {
                    clearErrorsField56OptionA();
                    clearErrorsField56OptionC();
                }
                else
                {
                    clearErrorsField56OptionD();
                }
                this.Field56Name = Field56Name;
                this.Field56AddressString = Field56AddressString;
                RaisePropertyChanged(() => IsField56OptionDVisible);
            }
        }
        /// <summary>
        /// Clears all field 56 errors whatever the value; CurrentOptionField56 calls it last.
        /// </summary>
        public Boolean IsField56NotVisible
        {
            get
            {
                return m_IsField56NotVisible;
            }
            set
            {
                m_IsField56NotVisible = value;
                clearErrorsField56();
            }
        }
        public RSWIFTOptions CurrentOptionField56
        {
            get
            {
                return m_CurrentOptionField56;
            }
            set
            {
                m_CurrentOptionField56 = value;
                IsField56OptionAVisible = (m_CurrentOptionField56 == RSWIFTOptions.OptionA);
                IsField56OptionCVisible = (m_CurrentOptionField56 == RSWIFTOptions.OptionC);
                IsField56OptionDVisible = (m_CurrentOptionField56 == RSWIFTOptions.OptionD);
                IsField56NotVisible = (m_CurrentOptionField56 == RSWIFTOptions.OptionNotNeed);
                RaisePropertyChanged(() => CurrentOptionField56);
            }
        }
        #region Option A
        /// <summary>
        /// Record and text pair for option A, kept in step as for the other fields.
        /// </summary>
        public RSWIFTDictionaryRecord CurrentField56SWIFTRecord
        {
            get
            {
                return m_CurrentField56SWIFTRecord;
            }
            set
            {
                m_CurrentField56SWIFTRecord = value;
                m_CurrentField56SWIFTText = m_CurrentField56SWIFTRecord != null ? m_CurrentField56SWIFTRecord.Code : String.Empty;
                this.checkForSWIFTCode("CurrentField56SWIFTText", m_CurrentField56SWIFTText);
                this.Field56AccountNumber = Field56AccountNumber;//для того чтобы выполнились проверки этого свойства независимо от видимости полей
                RaisePropertyChanged(() => CurrentField56SWIFTRecord);
                RaisePropertyChanged(() => CurrentField56SWIFTRecordSWIFTName);
                RaisePropertyChanged(() => CurrentField56SWIFTText);
            }
        }
        public String CurrentField56SWIFTText
        {
            get
            {
                return m_CurrentField56SWIFTText;
            }
            set
            {
                m_CurrentField56SWIFTText = value;
                m_CurrentField56SWIFTRecord = ((m_CurrentField56SWIFTText != null) && (m_CurrentField56SWIFTText.Length == 11)) ? RSWIFTDictionaryRecord.GetDictionaryRecordBySWIFTCode(m_CurrentField56SWIFTText) : null;
                this.checkForSWIFTCode("CurrentField56SWIFTText", m_CurrentField56SWIFTText);
                this.Field56AccountNumber = Field56AccountNumber;//для того чтобы выполнились проверки этого свойства независимо от видимости полей
                RaisePropertyChanged(() => CurrentField56SWIFTRecord);
                RaisePropertyChanged(() => CurrentField56SWIFTRecordSWIFTName);
                RaisePropertyChanged(() => CurrentField56SWIFTText);
            }
        }
        public String CurrentField56SWIFTRecordSWIFTName
        {
            get
            {
                return (m_CurrentField56SWIFTRecord != null) ? m_CurrentField56SWIFTRecord.Code + " - " + m_CurrentField56SWIFTRecord.Name : String.Empty;
            }
        }
        public String Field56AccountNumber
        {
            get
            {
                return m_Field56AccountNumber;
            }
            set
            {
                m_Field56AccountNumber = value;
                // Without a code only the characters are checked; with one, the account is
                // required.
                if (String.IsNullOrEmpty(CurrentField56SWIFTText))
                {
                    this.checkForSWIFTFormat("Field56AccountNumber", m_Field56AccountNumber);
                }
                else
                {
                    this.checkForNotEmptyAndSWIFTFormat("Field56AccountNumber", "Номер счета Банка посредника", m_Field56AccountNumber);
                }
                RaisePropertyChanged(() => Field56AccountNumber);
            }
        }
        #endregion
        #region Option D
        public String Field56Name
        {
            get
            {
                return m_Field56Name;
            }
            set
            {
                m_Field56Name = value;
                this.checkForSWIFTFormat("Field56Name", Field56Name);
                RaisePropertyChanged(() => Field56Name);
            }
        }
        public String Field56AddressString
        {
            get
            {
                return m_Field56AddressString;
            }
            set
            {
                m_Field56AddressString = value;
                this.checkForSWIFTFormat("Field56AddressString", Field56AddressString);
                RaisePropertyChanged(() => Field56AddressString);
            }
        }
        #endregion
        #region Option C
        public String Field56ClearingSystemCode
        {
            get
            {
                return m_Field56ClearingSystemCode;
            }
            set
            {
                // Format check, then the pattern check against the chosen clearing system, which
                // fails when no system is chosen.
                m_Field56ClearingSystemCode = value;
                this.checkForSWIFTFormat("Field56ClearingSystemCode", Field56ClearingSystemCode);
                checkForClearingSystemCodeFormat("Field56ClearingSystemCode", this.Field56ClearingSystemCode, CurrentField56ClearingSystem);
                RaisePropertyChanged(() => Field56ClearingSystemCode);
            }
        }
        /// <summary>
        /// Changing the system re-checks the existing code against its pattern.
        /// </summary>
        public RStandardCollectionItem CurrentField56ClearingSystem
        {
            get
            {
                return this.m_CurrentField56ClearingSystem;
            }
            set
            {
                this.m_CurrentField56ClearingSystem = value;
                checkForClearingSystemCodeFormat("Field56ClearingSystemCode", this.Field56ClearingSystemCode, CurrentField56ClearingSystem);
                RaisePropertyChanged(() => CurrentField56ClearingSystem);
            }
        }
        #endregion
        #endregion
        #region Tag 72
        public Boolean IsExpandedField72
        {
            get
            {
                return m_IsExpandedField72;
            }
            set
            {
                m_IsExpandedField72 = value;
                RaisePropertyChanged(() => IsExpandedField72);
            }
        }
        public String AdditionalInfoField72
        {
            get
            {
                return m_AdditionalInfoField72;
            }
            set
            {
                // Only the SWIFT character format is enforced; the text may span several lines.
                m_AdditionalInfoField72 = value;
                this.checkForSWIFTFormat("AdditionalInfoField72", AdditionalInfoField72);
                RaisePropertyChanged(() => AdditionalInfoField72);
            }
        }
        public RSWIFTAdditionalInstructionsPurposes CurrentAdditionalInstructionsPurpose
        {
            get
            {
                return m_CurrentAdditionalInstructionsPurpose;
            }
            set
            {
                // ACC, INS, INT and REC replace the whole field 72 text with their tag, for
                // example "/INS/"; other values leave the text unchanged.
                m_CurrentAdditionalInstructionsPurpose = value;
                switch (m_CurrentAdditionalInstructionsPurpose)
                {
                    case RSWIFTAdditionalInstructionsPurposes.ACC: AdditionalInfoField72 = "/ACC/"; break;
                    case RSWIFTAdditionalInstructionsPurposes.INS: AdditionalInfoField72 = "/INS/"; break;
                    case RSWIFTAdditionalInstructionsPurposes.INT: AdditionalInfoField72 = "/INT/"; break;
                    case RSWIFTAdditionalInstructionsPurposes.REC: AdditionalInfoField72 = "/REC/"; break;
                }
                RaisePropertyChanged(() => CurrentAdditionalInstructionsPurpose);
            }
        }
        #endregion
        #endregion
        #region Control57 Properties

        public Boolean IsForeignCurrencyControlIsExpanded
        {
            get
            {
                return this.m_IsForeignCurrencyControlIsExpanded;
            }
            set
            {
                this.m_IsForeignCurrencyControlIsExpanded = value;
                RaisePropertyChanged(() => IsForeignCurrencyControlIsExpanded);
            }
        }
        /// <summary>
        /// The currency-control values below are held for the form only and are not validated or
        /// written to the document in this class.
        /// </summary>
        public DateTime? CustomDeclarationDate
        {
            get
            {
                return this.m_CustomDeclarationDate;
            }
            set
            {
                this.m_CustomDeclarationDate = value;
                RaisePropertyChanged(() => CustomDeclarationDate);
            }
        }
        public DateTime? DealPassportDate
        {
            get
            {
                return this.m_DealPassportDate;
            }
            set
            {
                this.m_DealPassportDate = value;
                RaisePropertyChanged(() => DealPassportDate);
            }
        }
        public String CustomDeclarationNumber
        {
            get
            {
                return m_CustomDeclarationNumber;
            }
            set
            {
                m_CustomDeclarationNumber = value;
                RaisePropertyChanged(() => CustomDeclarationNumber);
            }
        }
        public String DealPassportNumber
        {
            get
            {
                return m_DealPassportNumber;
            }
            set
            {
                m_DealPassportNumber = value;
                RaisePropertyChanged(() => DealPassportNumber);
            }
        }
        #endregion
        #endregion
        #region Validation
        /// <summary>
        /// Field 54 goes into the message when the visible option has data in the document, or
        /// whenever the address string is non-empty. It is read in formSWIFTMT103 after
        /// saveSWIFTDocument has copied the form into the document.
        /// </summary>
        private Boolean IsNeedToCreateField54
        {
            get
            {
                // Option A needs a SWIFT code or an account, option B an account, option D a name;
                // the address term stands on its own.
                return (this.IsField54OptionAVisible && (!String.IsNullOrEmpty(this.CurrentDocument.ReceiverCorrespondentSWIFTCode) || (!String.IsNullOrEmpty(this.CurrentDocument.ReceiverCorrespondentAccount))) ||
                        (this.IsField54OptionBVisible && !String.IsNullOrEmpty(this.CurrentDocument.ReceiverCorrespondentAccount)) ||
                        (this.IsField54OptionDVisible && !String.IsNullOrEmpty(this.CurrentDocument.ReceiverCorrespondentName)) || 
                        !String.IsNullOrEmpty(this.CurrentDocument.ReceiverCorrespondentAddressString));
            }
        }
        /// <summary>
        /// Same rule as field 54, applied to the third reimbursement institution values.
        /// </summary>
        private Boolean IsNeedToCreateField55
        {
            get
            {
                return (this.IsField55OptionAVisible && (!String.IsNullOrEmpty(this.CurrentDocument.ThirdReimbursementInstitutionSWIFTCode) || (!String.IsNullOrEmpty(this.CurrentDocument.ThirdReimbursementInstitutionAccount))) ||
                        (this.IsField55OptionBVisible && !String.IsNullOrEmpty(this.CurrentDocument.ThirdReimbursementInstitutionAccount)) ||
                        (this.IsField55OptionDVisible && !String.IsNullOrEmpty(this.CurrentDocument.ThirdReimbursementInstitutionName)) || 
                        !String.IsNullOrEmpty(this.CurrentDocument.ThirdReimbursementInstitutionAddressString));
            }
        }
        /// <summary>
        /// Same rule applied to the intermediary bank; option C counts as filled when the combined
        /// clearing account string is set.
        /// </summary>
        private Boolean IsNeedToCreateField56
        {
            get
            {
                return (this.IsField56OptionAVisible && (!String.IsNullOrEmpty(this.CurrentDocument.Intermediary.Bank.SWIFT) || (!String.IsNullOrEmpty(this.CurrentDocument.Intermediary.Bank.LoroAccount))) ||
                        (this.IsField56OptionCVisible && !String.IsNullOrEmpty(this.CurrentDocument.Intermediary.Bank.LoroAccount)) ||
                        (this.IsField56OptionDVisible && !String.IsNullOrEmpty(this.CurrentDocument.Intermediary.Bank.Name)) || 
                        !String.IsNullOrEmpty(this.CurrentDocument.BankIntermediaryAddress));
            }
        }
        /// <summary>
        /// Options B and C both count as filled when LoroAccount is set, since option C stores its
        /// combined "//" code there.
        /// </summary>
        private Boolean IsNeedToCreateField57
        {
            get
            {
                return (this.IsField57OptionAVisible && (!String.IsNullOrEmpty(this.CurrentDocument.Recipient.Bank.SWIFT) || !String.IsNullOrEmpty(this.CurrentDocument.Recipient.Bank.LoroAccount)) ||
                        (this.IsField57OptionBVisible && !String.IsNullOrEmpty(this.CurrentDocument.Recipient.Bank.LoroAccount)) ||
                        (this.IsField57OptionCVisible && !String.IsNullOrEmpty(this.CurrentDocument.Recipient.Bank.LoroAccount)) ||
                        (this.IsField57OptionDVisible && !String.IsNullOrEmpty(this.CurrentDocument.Recipient.Bank.Name)) || 
                        !String.IsNullOrEmpty(this.CurrentDocument.BankRecipientAddress));
            }
        }
        /// <summary>
        /// Field 72 is added only when its text is non-empty.
        /// </summary>
        private Boolean IsNeedToCreateField72
        {
            get
            {
                return !String.IsNullOrEmpty(this.AdditionalInfoField72);
            }
        }
        #endregion
        /// <summary>
        /// Loaded on first access by the activity's DocID and fully loaded before use. The return
        /// branch of Initialize, the currency check and the return linking in saveSWIFTDocument
        /// rely on it.
        /// </summary>
        public RSWIFTOperation CreditRemittance
        {
            get
            {
                if (m_CreditRemittance == null)
                {
                    RSWIFTOperationMT103Activity act = this.Activity as RSWIFTOperationMT103Activity;
                    // Requires DocID to point to an existing RSWIFTOperation; Load is called on
                    // the result without a check.
                    m_CreditRemittance = RBusinessObjectFactory.Current.GetObject(act.DocID, typeof(RSWIFTOperation)) as RSWIFTOperation;
                    m_CreditRemittance.Load();
                }
                return m_CreditRemittance;
            }
        }
        #region Commands
        /// <summary>
        /// A new command wrapping the private method is created on every read.
        /// </summary>
        public ICommand SelectSenderAccountCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    selectSenderAccount();
                });
            }
        }
        public ICommand SelectCommissionAccountCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    selectCommissionAccount();
                });
            }
        }
        public ICommand SaveSWIFTDocument
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    saveSWIFTDocument();
                });
            }
        }
        public ICommand СloseFormCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    closeForm();
                });
            }
        }
        #region Cleanings
        /// <summary>
        /// Removes every error that option F can add for the sender, except the identifier check
        /// under SenderDocID.
        /// </summary>
        private void clearErrorsField50OptionF()
        {
            RemoveError("SenderName");
            RemoveError("SenderAddress");
            RemoveError("SenderCountry");
            RemoveError("SenderCity");
            RemoveError("SenderAddressStreetAndBuild");
            RemoveError("SenderDocOrganization");
            RemoveError("SenderBirthDate");
            RemoveError("SenderBirthPlace");
        }
        private void clearErrorsField50OptionA()
        {
            RemoveError("CurrentField50SWIFTText");
        }
        /// <summary>
        /// Option K only checks name and address, so only those two errors are removed.
        /// </summary>
        private void clearErrorsField50OptionK()
        {
            RemoveError("SenderName");
            RemoveError("SenderAddress");
        }
        private void clearErrorsField59OptionA()
        {
            RemoveError("Field59AccountNumber");
            RemoveError("CurrentField59SWIFTText");
        }
        private void clearErrorsField59WithoutOption()
        {
            RemoveError("Field59Name");
            RemoveError("Field59AddressString");
        }
        private void clearErrorsField57OptionA()
        {
            RemoveError("Field57AccountNumber");
            RemoveError("CurrentField57SWIFTText");
        }
        private void clearErrorsField57OptionB()
        {
            RemoveError("Field57AccountNumber");
        }
        private void clearErrorsField57OptionC()
        {
            RemoveError("Field57ClearingSystemCode");
        }
        private void clearErrorsField57OptionD()
        {
            RemoveError("Field57Name");
            RemoveError("Field57AddressString");
        }
        /// <summary>
        /// Removes every error field 57 can raise under any option.
        /// </summary>
        private void clearErrorsField57()
        {
            RemoveError("Field57AccountNumber");
            RemoveError("CurrentField57SWIFTText");
            RemoveError("Field57ClearingSystemCode");
            RemoveError("Field57Name");
            RemoveError("Field57AddressString");
        }
        private void clearErrorsField54OptionA()
        {
            RemoveError("Field54AccountNumber");
            RemoveError("CurrentField54SWIFTText");
        }
        private void clearErrorsField54OptionB()
        {
            RemoveError("Field54AccountNumber");
        }
        private void clearErrorsField54OptionD()
        {
            RemoveError("Field54Name");
            RemoveError("Field54AddressString");
        }
        private void clearErrorsField54()
        {
            RemoveError("CurrentField54SWIFTText");
            RemoveError("Field54AccountNumber");
            RemoveError("Field54Name");
            RemoveError("Field54AddressString");
        }
        private void clearErrorsField55OptionA()
        {
            RemoveError("Field55AccountNumber");
            RemoveError("CurrentField55SWIFTText");
        }
        private void clearErrorsField55OptionB()
        {
            RemoveError("Field55AccountNumber");
        }
        private void clearErrorsField55OptionD()
        {
            RemoveError("Field55Name");
            RemoveError("Field55AddressString");
        }
        private void clearErrorsField55()
        {
            RemoveError("CurrentField55SWIFTText");
            RemoveError("Field55AccountNumber");
            RemoveError("Field55Name");
            RemoveError("Field55AddressString");
        }
        private void clearErrorsField56OptionA()
        {
            RemoveError("Field56AccountNumber");
            RemoveError("CurrentField56SWIFTText");
        }
        private void clearErrorsField56OptionC()
        {
            RemoveError("Field56ClearingSystemCode");
        }
        private void clearErrorsField56OptionD()
        {
            RemoveError("Field56Name");
            RemoveError("Field56AddressString");
        }
        private void clearErrorsField56()
        {
            RemoveError("Field56AccountNumber");
            RemoveError("CurrentField56SWIFTText");
            RemoveError("Field56ClearingSystemCode");
            RemoveError("Field56Name");
            RemoveError("Field56AddressString");
        }
        #endregion
        /// <summary>
        /// Accepts exactly 20 characters. For example, 20 characters clear the error and return
        /// true, while an empty string or 19 characters add the length error and return false.
        /// </summary>
        private Boolean checkSenderAccountLength()
        {
            Boolean result = false;
            if (String.IsNullOrEmpty(SenderAccountNumber) || (SenderAccountNumber.Length != 20))
            {
                base.AddError("SenderAccountNumber", "Некорректная длина расчетного счета перевододателя");
            }
            else
            {
                result = true;
                base.RemoveError("SenderAccountNumber");
            }
            return result;
        }
        /// <summary>
        /// Looks the number up again and reports an error when no account has it.
        /// </summary>
        private void checkSenderAccountExists()
        {
            RAccount account = RAccount.GetAccount(SenderAccountNumber);

            if (account == null)
            {
                base.AddError("SenderAccountNumber", "Счёт с таким номером не найден");
            }
            else
            {
                base.RemoveError("SenderAccountNumber");
            }
        }
        /// <summary>
        /// Validates a clearing code against the chosen system. The system's ShortName holds a
        /// SWIFT-style pattern that the adapter converts to a regular expression, and the code
        /// passes only when the system has a non-zero ID, the code is non-empty and the expression
        /// matches.
        /// </summary>
        private void checkForClearingSystemCodeFormat(String fieldName, String clearingSystemCodeIn, RStandardCollectionItem clearingSystem)
        {
            // A null system is replaced by a new collection item so the adapter and the error text
            // can read its members.
            clearingSystem = clearingSystem != null ? clearingSystem : new RStandardCollectionItem() { New = true };
            RTransformSWIFTRegularExpressionToPOSIXAdapter SWIFTToPOSIXAdapter = new RTransformSWIFTRegularExpressionToPOSIXAdapter(clearingSystem.ShortName);
            SWIFTToPOSIXAdapter.Execute();
            if (((clearingSystem.ID != 0) && 
                !String.IsNullOrEmpty(clearingSystemCodeIn) && 
                System.Text.RegularExpressions.Regex.IsMatch(clearingSystemCodeIn, SWIFTToPOSIXAdapter.POSIXRegExpString)))
            {
                base.RemoveError(fieldName);
            }
            else
            {
                // The error shows the system name and the expression without its ^ and $ anchors.
                base.AddError(fieldName, "Несоотвествие формату кодов в клиринговой системе " + clearingSystem.Name + "(" + SWIFTToPOSIXAdapter.POSIXRegExpString.Replace("^", "").Replace("$","") + ")");
            }
        }
        /// <summary>
        /// Used only in return mode: the debited account must be in the same currency as the
        /// remittance being returned. An unknown account leaves any existing error in place and
        /// returns.
        /// </summary>
        private void checkSenderAccountCurrencyEqualsCreditDocumentCurrency()
        {
            RAccount account = RAccount.GetAccount(SenderAccountNumber);
            if (account == null)
            {
                return;
            }
            if (account.Currency.ID != CreditRemittance.Sum.Currency.ID)
            {
                base.AddError("SenderAccountNumber", "Валюта счета не соответствует валюте первичного документа для возврата");
            }
            else
            {
                base.RemoveError("SenderAccountNumber");
            }
        }
        #endregion
        /// <summary>
        /// Opens the account-selection form with the selection flag set and, as a prefix filter,
        /// the first five characters of the current number, or three when it has three or four. For
        /// "12345678901234567890" the filter is "12345"; shorter numbers get no filter. The number
        /// must not be null.
        /// </summary>
        private void chooseAccount(String accNumber, TerminateEventHandler backupFunction)
        {
            RNamedNullableValueListBase parameters = new RNamedNullableValueList();
            RNamedNullableValue parameter = new RNamedNullableValue("SelectObject", new BoolWrapper(true));
            parameters.Add(parameter);
            if (accNumber.Length >= 5)
		    {
			    parameter = new RNamedNullableValue("AccountBalance", new StringWrapper(accNumber.Substring(0, 5)));
                parameters.Add(parameter);
		    }
            else if (accNumber.Length >= 3)
		    {
			    parameter = new RNamedNullableValue("AccountBalance", new StringWrapper(accNumber.Substring(0, 3)));
                parameters.Add(parameter);
		    }
            ITypicalOperation selectAccountOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.SWIFTSelectAccountForm);
            // backupFunction runs when the selection form ends and receives the finished activity.
            base.CreateBankOperation(selectAccountOperation, backupFunction, parameters, null);
        }
        private void selectSenderAccount()
        {
            chooseAccount(SenderAccountNumber, this.selectSenderAccount_Terminated);
        }
        private void selectCommissionAccount()
        {
            chooseAccount(CommissionAccountNumber, this.selectCommissionAccount_Terminated);
        }
        /// <summary>
        /// Assigning the result runs the SenderAccount setter, so all sender checks follow; a
        /// cancelled or failed selection clears the account.
        /// </summary>
        void selectSenderAccount_Terminated(IActivity sender)
        {
            IAccount account;
            selectAccount_Terminated(sender, out account);
            SenderAccount = account;
        }
        /// <summary>
        /// A cancelled or failed selection sets the commission account to null, which empties its
        /// number.
        /// </summary>
        void selectCommissionAccount_Terminated(IActivity sender)
        {
            IAccount account;
            selectAccount_Terminated(sender, out account);
            CommissionAccount = account;
        }
        /// <summary>
        /// Turns the selection form's result into an account. Only an OK status with a numeric
        /// value above zero yields a loaded account; any other status, a non-positive value or a
        /// failed conversion leaves the out value null.
        /// </summary>
        void selectAccount_Terminated(IActivity sender, out IAccount account)
        {
            account = null;
            if (sender.Result.Status == ActivityResultStatus.OK)
            {
                String temp = (sender.Result.ResultObject as IBankOperationResult).Value.ToString();
                // Conversion and loading errors are swallowed, so callers only see a null account.
                try
                {
                    Decimal accountID = Convert.ToDecimal((sender.Result.ResultObject as IBankOperationResult).Value);
                    if (accountID > 0)
                    {
                        account = RBusinessObjectFactory.Current.GetObject(accountID, typeof(RAccount)) as RAccount;
                        account.Load();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Validates the form and stops with the error list if anything is wrong. Otherwise, in one
        /// transaction it copies the form into the document, saves it, builds and checks the MT103
        /// message, stores the message reference and return links, records the operation document,
        /// commits and closes.
        /// </summary>
        private void saveSWIFTDocument()
        {
            OnValidate();
            // Errors found by OnValidate abort the save before any transaction is opened.
            if (this.GetTemporaryErrors.Count > 0) { this.ShowErrors(this.GetTemporaryErrors); return; }
            IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                prov.BeginTransaction(this.ScriptState);
                // Every save stamps a new creation time and draws a new number from the template,
                // in every work mode.
                CurrentDocument.CreateDate = DateTime.Now;
                CurrentDocument.Type = (ITypicalOperationDocument)
                                        RBusinessObjectFactory.Current.GetObject(190401, typeof(RTypicalOperationDocument)) as RTypicalOperationDocument;
                CurrentDocument.Number = (CurrentDocument.Type.NumberTemplate.Interpret(CurrentDocument.CreateDate, new Dictionary<String, String>())).Value;
                CurrentDocument.Sum.Amount = OperationSumm;
                // The currency comes from the sender account; SenderAccount must be set at this
                // point.
                CurrentDocument.Sum.Currency = SenderAccount.Currency;
                // SWIFTOperationDate must have a value here, or reading Value throws inside the
                // try block and the transaction is rolled back.
                CurrentDocument.Date = SWIFTOperationDate.Value;
                CurrentDocument.AccountingTransactionDate = SWIFTOperationValueDate;
                // Only the visible option of field 50 writes its values; option A stores account
                // and code, K account, name and address, F the full identification block.
                if (IsField50OptionAVisible)
                {
                    CurrentDocument.Payer.Acc = SenderAccountNumber;
                    CurrentDocument.SenderSWIFTCode = CurrentField50SWIFTRecord != null ? CurrentField50SWIFTRecord.Code : String.Empty;
                }
                else if (IsField50OptionKVisible)
                {
                    CurrentDocument.Payer.Acc = SenderAccountNumber;
                    CurrentDocument.Payer.Denomination = SWIFTTransliteration.Convert(SenderName);
                    CurrentDocument.Payer.Address = SWIFTTransliteration.Convert(SenderAddress);
                }
                else if (IsField50OptionFVisible)
                {
                    CurrentDocument.Payer.Acc = SenderAccountNumber;
                    CurrentDocument.PayerAccount = SenderAccount as RAccount;
                    CurrentDocument.Payer.Denomination = SWIFTTransliteration.Convert(this.SenderName);
                    CurrentDocument.Payer.Citizenship = (ICountry)SenderAddressObject.Country;
                    // Option F stores the address as city and street joined by "|", for example
                    // "CITY|STREET 1".
                    CurrentDocument.Payer.Address = SWIFTTransliteration.Convert(this.SenderAddressObject.City.Name) + "|" +
                                            SWIFTTransliteration.Convert(this.SenderAddressStreetAndBuild);
                    // Legal senders store the identifier in INN when resident and in KPP
                    // otherwise; other senders store their identity document ID as text, read back
                    // by Initialize.
                    if (this.IsSenderLegal)
                    {
                        RLegal senderLegal = (this.SenderAccount.Owner as RBaseAgree).Owner as RLegal;
                        if (senderLegal.Resident)
                        {
                            this.CurrentDocument.Payer.INN = this.SenderDocID;
                        }
                        else
                        {
                            this.CurrentDocument.Payer.KPP = this.SenderDocID;
                        }
                    }
                    else
                    {
                        // Needs an identity document for a non-legal sender; the option F checks
                        // report it when missing.
                        CurrentDocument.PayerDocument = SenderIdentDocObject.ID.ToString();
                    }
                    CurrentDocument.Payer.Bith = this.SenderBirthDate;
                    CurrentDocument.Payer.BithPlace = SWIFTTransliteration.Convert(this.SenderBirthPlace);
                    CurrentDocument.Comment = SWIFTTransliteration.Convert(this.AdditionalInformationField50);
                }
                // The payer's bank is always the department's bank, whatever option field 50 uses.
                CurrentDocument.Payer.Bank = ScriptState.Department.Bank as RBank;
                CurrentDocument.Payer.Bank.SWIFT = ScriptState.Department.Bank.SWIFT;
                if (IsField59OptionAVisible)
                {
                    CurrentDocument.Recipient.Acc = Field59AccountNumber;
                    CurrentDocument.BeneficiarySWIFTCode = CurrentField59SWIFTRecord != null ? CurrentField59SWIFTRecord.Code : String.Empty;
                }
                else if (IsField59NoOptionVisible)
                {
                    CurrentDocument.Recipient.Acc = Field59AccountNumber;
                    CurrentDocument.Recipient.Denomination = Field59Name;
                    CurrentDocument.Recipient.Address = Field59AddressString;
                }
                if (IsField57OptionAVisible)
                {
                    CurrentDocument.Recipient.Bank.LoroAccount = Field57AccountNumber;
                    CurrentDocument.Recipient.Bank.SWIFT = CurrentField57SWIFTRecord != null ? CurrentField57SWIFTRecord.Code : String.Empty;
                }
                else if (IsField57OptionBVisible)
                {
                    CurrentDocument.Recipient.Bank.LoroAccount = Field57AccountNumber;
                }
                else if (IsField57OptionCVisible)
                {
                    // Stores option C as "//" plus the system's StringID plus the code, for
                    // example "//XY123456", the form Initialize parses back.
                    CurrentDocument.Recipient.Bank.LoroAccount = "//" + CurrentField57ClearingSystem.StringID + Field57ClearingSystemCode;
                }
                else if (IsField57OptionDVisible)
                {
                    CurrentDocument.Recipient.Bank.Name = SWIFTTransliteration.Convert(Field57Name);
                    CurrentDocument.BankRecipientAddress = SWIFTTransliteration.Convert(Field57AddressString);
                }
                if (IsField54OptionAVisible)
                {
                    CurrentDocument.ReceiverCorrespondentSWIFTCode = CurrentField54SWIFTRecord != null ? CurrentField54SWIFTRecord.Code : String.Empty;
                    CurrentDocument.ReceiverCorrespondentAccount = Field54AccountNumber;
                }
                else if (IsField54OptionBVisible)
                {
                    CurrentDocument.ReceiverCorrespondentAccount = Field54AccountNumber;
                }
                else if (IsField54OptionDVisible)
                {
                    CurrentDocument.ReceiverCorrespondentName = Field54Name;
                    CurrentDocument.ReceiverCorrespondentAddressString = Field54AddressString;
                }
                if (IsField55OptionAVisible)
                {
                    CurrentDocument.ThirdReimbursementInstitutionSWIFTCode = CurrentField55SWIFTRecord != null ? CurrentField55SWIFTRecord.Code : String.Empty;
                    CurrentDocument.ThirdReimbursementInstitutionAccount = Field55AccountNumber;
                }
                else if (IsField55OptionBVisible)
                {
                    CurrentDocument.ThirdReimbursementInstitutionAccount = Field55AccountNumber;
                }
                else if (IsField55OptionDVisible)
                {
                    CurrentDocument.ThirdReimbursementInstitutionName = Field55Name;
                    CurrentDocument.ThirdReimbursementInstitutionAddressString = Field55AddressString;
                }
                if (IsField56OptionAVisible)
                {
                    CurrentDocument.Intermediary.Bank.SWIFT = CurrentField56SWIFTRecord != null ? CurrentField56SWIFTRecord.Code : String.Empty;
                    CurrentDocument.Intermediary.Bank.LoroAccount = Field56AccountNumber;
                }
                else if (IsField56OptionCVisible)
                {
                    CurrentDocument.Intermediary.Bank.LoroAccount = "//" + CurrentField56ClearingSystem.StringID + Field56ClearingSystemCode;
                }
                else if (IsField56OptionDVisible)
                {
                    CurrentDocument.Intermediary.Bank.Name = Field56Name;
                    CurrentDocument.BankIntermediaryAddress = Field56AddressString;
                }
                CurrentDocument.Description = AssignmentString;
                // Sender costs and shared costs both store the commission account number;
                // beneficiary costs store none.
                if (IsSenderCosts)
                {
                    CurrentDocument.Charges = RemittanceCharges.Payer;
                    CurrentDocument.CommissionPayAccount = CommissionAccountNumber;
                }
                else if (IsBeneficierCosts)
                {
                    CurrentDocument.Charges = RemittanceCharges.Recipient;
                }
                else
                {
                    CurrentDocument.Charges = RemittanceCharges.Together;
                    CurrentDocument.CommissionPayAccount = CommissionAccountNumber;
                }
                CurrentDocument.AdditionalInfo = AdditionalInfoField72;
                CurrentDocument.OperationID = ScriptState.OPID;
                // The first save gives the document its ID, which formSWIFTMT103 needs as the
                // message's DocumentID.
                CurrentDocument.Save(prov);
                CurrentDocument.ReloadAfterSave();
                // Must follow the save and reload: the message is tied to CurrentDocument.ID, and
                // the IsNeedToCreateField checks read the values just written to the document.
                RSWIFTMessageMT103 msg = formSWIFTMT103(prov);
                RSWIFTMessageMT.checkSWIFTRules(msg, prov, ScriptState);
                //проставить References (ref в MT go, если возврат)
                CurrentDocument.IsSaveAlreadyCalled = false;
                // Resets these two flags before the second Save, which persists the reference and,
                // in return mode, the link.
                CurrentDocument.New = false;
                // The reference is taken from the value the new message now holds in field 20; the
                // message must contain field 20, or this line throws.
                CurrentDocument.Reference = msg.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "20").Value;
                // In return mode the new document and the received remittance are linked to each
                // other, and the remittance is saved in the same transaction.
                if (m_WorkMode == SWIFTOperationWorkModes.NewForReturnFromObscureSummAccount)
                {
                    (CurrentDocument as RSWIFTOperation).LinkedRemittance = CreditRemittance;
                    CurrentDocument.Payer.Denomination = SWIFTTransliteration.Convert(this.ScriptState.Department.Name);
                    CreditRemittance.LinkedRemittance = CurrentDocument as RSWIFTOperation;
                    CreditRemittance.Save(prov);
                }
                CurrentDocument.Save(prov);
                // Links the bank operation to the new message as its primary object and to the
                // document as its source.
                ROperationDocument opDoc = new ROperationDocument(ScriptState.BankOperation) { New = true, PrimaryObjectID = msg.ID, PrimaryObjectBaseTypeID = (Int64)RObjectStandardTypes.RSWIFTMessage, SourceDocument = CurrentDocument, SourceDocumentID = CurrentDocument.ID };
                opDoc.Save(prov);
                prov.Commit();
                // Closes the form only after a successful commit.
                CloseCommand.Execute(null);
            }
            catch (RGeneralException ex)
            {
                prov.Rollback();
                this.ShowErrors(new RGeneralException(ex.Message, ex).ErrorCollection);
            }
            catch (Exception ex)
            {
                prov.Rollback();
                this.ShowErrors(new RGeneralException("Ошибка заведения первичного документа", ex).ErrorCollection);
            }

        }
        /// <summary>
        /// Builds a new MT103 for the current document inside the caller's transaction. It deletes
        /// the previously loaded message, saves an empty header to get an ID, and creates the
        /// fields in message order through the adapter.
        /// </summary>
        private RSWIFTMessageMT103 formSWIFTMT103(IRSaveProvider prov)
        {
            if (m_CurrentMessage != null)
            {
                // Only set in CORRECT and VIEW mode, so a re-saved document keeps a single
                // message.
                m_CurrentMessage.Delete(prov);
            }
            RSWIFTMessageMT103 msg = new RSWIFTMessageMT103();
            msg.New = true;
            msg.DocumentID = this.CurrentDocument.ID;
            msg.Status = SWIFTMTStatuses.StatusNOTDEFINED;
            msg.TypeSymbol = ";";
            msg.Name = "MT103";
            // Saving here gives the message its ID, which the field adapter and the header field
            // need.
            msg.Save(prov);
            Decimal parentMessageID = msg.ID;
            Decimal? phID = ScriptState.PHID;
            // The first operation document of the script, if any, is passed to the field adapter;
            // otherwise null.
            Decimal? prodOpDocID = ScriptState.OperationDocuments.Count > 0 ? ScriptState.OperationDocuments[0].ID : (Decimal?)null;
            RCreateFieldByMessageAndOptionAdapter fieldMessageAndOptionAdapter = new RCreateFieldByMessageAndOptionAdapter(parentMessageID, phID, prodOpDocID, ScriptState.OPID);
            // Fields 20, 13, 23, 32, 59, 70 and 71 are always created, with fixed or form-chosen
            // options; the other fields depend on the form.
            fieldMessageAndOptionAdapter.CreateField("20", String.Empty, null, prov);
            fieldMessageAndOptionAdapter.CreateField("13", "C", null, prov);
            fieldMessageAndOptionAdapter.CreateField("23", "B", null, prov);
            fieldMessageAndOptionAdapter.CreateField("32", "A", null, prov);
            // Field 50 uses the option chosen on the form, as text from ToStr.
            fieldMessageAndOptionAdapter.CreateField("50", this.CurrentOptionField50.ToStr(), null, prov);
            // A return leaves field 52 out, matching Initialize, which filled field 57 from the
            // incoming field 52.
            if (m_WorkMode != SWIFTOperationWorkModes.NewForReturnFromObscureSummAccount)
            {
                fieldMessageAndOptionAdapter.CreateField("52", "A", null, prov);
            }
            if (IsNeedToCreateField54)
            {
                fieldMessageAndOptionAdapter.CreateField("54", this.CurrentOptionField54.ToStr(), null, prov);
            }
            if (IsNeedToCreateField55)
            {
                fieldMessageAndOptionAdapter.CreateField("55", this.CurrentOptionField55.ToStr(), null, prov);
            }
            if (IsNeedToCreateField56)
            {
                fieldMessageAndOptionAdapter.CreateField("56", this.CurrentOptionField56.ToStr(), null, prov);
            }
            if (IsNeedToCreateField57)
            {
                fieldMessageAndOptionAdapter.CreateField("57", this.CurrentOptionField57.ToStr(), null, prov);
            }
            fieldMessageAndOptionAdapter.CreateField("59", this.CurrentOptionField59.ToStr(), null, prov);
            fieldMessageAndOptionAdapter.CreateField("70", String.Empty, null, prov);
            fieldMessageAndOptionAdapter.CreateField("71", "A", null, prov);
            if (IsNeedToCreateField72)
            {
                fieldMessageAndOptionAdapter.CreateField("72", String.Empty, null, prov);
            }
            // Adds a system field carrying the department bank's SWIFT code for the message
            // header.
            RSWIFTMessageField curField = RSWIFTMessageField.CreateNewSWIFTMessageSystemField(String.Empty, "HEADER_SENDER_BANK_SWIFT", ScriptState.Department.Bank.SWIFT, "MT103", msg.ID, ScriptState, 1);
            curField.Save(prov);
            // Runs the existence check for the message fields in the given phase before the
            // message is returned to saveSWIFTDocument.
            RSWIFTMessageMT.checkSWIFTFieldsOnPhaseOnExistence(msg, prov, ScriptState, "1111");
            return msg;
        }
        /// <summary>
        /// Cancel path: marks the error collection with USER_CANCEL and then goes through the
        /// overridden OnCloseCommand, which adds the same marker before closing.
        /// </summary>
        protected void closeForm()
        {
            this.ErrorCollection.Add(RError.USER_CANCEL);
            this.OnCloseCommand();
        }
        /// <summary>
        /// Every close through this override adds USER_CANCEL before the base class closes the
        /// form.
        /// </summary>
        protected override void OnCloseCommand()
        {
            this.ErrorCollection.Add(RError.USER_CANCEL);
            base.OnCloseCommand();
        }
    }
}
