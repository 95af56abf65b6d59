/*
 * Runs the form step for entering a retail communal payment. It wraps an
 * RRetailOperPhaseCommunalPayment document and exposes its recipient agreement, kind of payment,
 * typed parameters, sums and description for binding. GetPhaseDocumentOnCreate creates or loads
 * the document. OnInitialize then either sets defaults for a new document or loads an existing
 * one. Setting RecipientAgree or KindOfPayment sets off a chain of updates: the cached list of
 * kinds is reset, the parameter collection is rebuilt, role handlers are attached and the
 * special-payment flags are recomputed. Parameter values that carry a role are copied into the
 * document sums, SetAccountingSum writes calculated sums, and the modelIsLoaded flag keeps changes
 * made during initialization apart from later user edits.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using QUARATOR.BankOperation;
using QUARATOR.BankProduct;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Payment.Service;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.BusinessFactory;
using QUARATOR.CardFile;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.ProviderServices;
using QUARATOR.Unity.Core;
using QUARATOR.XamlControls;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Adds recipient type, kind-of-payment, barcode and GIS GMP charge handling to the base retail
    /// phase. Every document-backed property reads CommunalPayment, so that property must be set
    /// before they are used.
    /// </summary>
    public class CommunalPaymentViewModel : RRetailOperPhaseViewModel
    {
        #region Nested types

        /// <summary>
        /// Names the control that should get focus on the parameters tab. FocusParametersTabElement
        /// returns either BarCodeControl or KindOfPaymentControl.
        /// </summary>
        public enum Focuses
        {
            None = 0,
            BarCodeControl = 1,
            ParametersControl = 2,
            KindOfPaymentControl = 3
        }

        #endregion

        #region construction\destruction

        /// <summary>
        /// Builds the model from the activity alone, reading the scanner flag and any serialized
        /// parameters from it. The activity must be a CommunalPaymentActivity because its members
        /// are read without a null check.
        /// </summary>
        public CommunalPaymentViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            CommunalPaymentActivity communalPaymentActivity = Activity as CommunalPaymentActivity;

            // A scanner flag that has no value counts as false.
            UseBarCodeScaner = communalPaymentActivity.UseBarCodeScaner.Value.HasValue ? communalPaymentActivity.UseBarCodeScaner.Value.Value : false;

            // A null value becomes an empty string. OnInitialize treats an empty string as meaning
            // no GIS GMP charge result was passed in.
            PresetSerializedParameters = !communalPaymentActivity.SerializedParameters.IsNull
                                             ? communalPaymentActivity.SerializedParameters.Value
                                             : string.Empty;
        }

        /// <summary>
        /// Builds the model from explicit preset values and passes the document, script state,
        /// client and flags to the base class. The serialized parameters are set empty, so this
        /// path never parses GIS GMP charges during OnInitialize.
        /// </summary>
        public CommunalPaymentViewModel(QUARATOR.Activity.Core.IActivity activity, ROperationDocument operationDocument,
                                        IScriptState scriptState, RHistoricalClient presetClient,
                                        bool rollbackOnClose, bool isReadOnly, bool useBarCodeScaner,
                                        RKindOfLegalPayment presetKindOfPayment,
                                        RHistoricalClientIdentDoc presetClientIdentDoc, bool presetConfirmSaveTemplate)
            : base(activity, operationDocument, scriptState, rollbackOnClose, isReadOnly, presetClient, presetClientIdentDoc, presetConfirmSaveTemplate)
        {
            UseBarCodeScaner = useBarCodeScaner;
            PresetKindOfPayment = presetKindOfPayment;
            PresetSerializedParameters = string.Empty;
        }


        #endregion

        #region prop

        /// <summary>
        /// Holds the payment document that GetPhaseDocumentOnCreate creates or loads. Most
        /// properties below read through it and fail if it is null.
        /// </summary>
        public RRetailOperPhaseCommunalPayment CommunalPayment
        {
            get { return communalPayment; }
            set
            {
                communalPayment = value;
                RaisePropertyChanged(() => CommunalPayment);
            }
        }

        public string PresetSerializedParameters
        {
            get { return presetSerializedParameters; }
            set
            {
                presetSerializedParameters = value;
                RaisePropertyChanged(() => PresetSerializedParameters);
            }
        }

        /// <summary>
        /// Builds a new dictionary of the CommunalRecipientTypes values on every read, for use as a
        /// selection list.
        /// </summary>
        public IDictionary<CommunalRecipientTypes, string> CommunalRecipientTypeList
        {
            get { return EnumUtility.GetDictionary<CommunalRecipientTypes>(false); }
        }

        /// <summary>
        /// Changing the recipient type clears the cached kinds of payment, so the next read of
        /// KindOfPayments filters again for the new type.
        /// </summary>
        public CommunalRecipientTypes CommunalRecipientType
        {
            get { return communalRecipientType; }
            set
            {
                communalRecipientType = value;
                RaisePropertyChanged(() => CommunalRecipientType);
                kindOfPayments = null;
                RaisePropertyChanged(() => KindOfPayments);
            }
        }

        /// <summary>
        /// Computed lazily from the recipient agreement's kinds of payment and cached in
        /// kindOfPayments. For the Budget type, only the kinds that belong to the first budget
        /// template are kept. If the recipient has no kinds, the result is null and is computed
        /// again on the next read.
        /// </summary>
        public RKindOfLegalPaymentCollection KindOfPayments
        {
            get
            {
                if (kindOfPayments == null)
                {
                    kindOfPayments = CommunalPayment.RecipientKindOfPayments;
                    if (kindOfPayments != null && CommunalRecipientType == CommunalRecipientTypes.Budget)
                        kindOfPayments = kindOfPayments.GetByTemplateID(RTypicalLegalPaymentTemplate.BudgetTemplates[0] as RTypicalLegalPaymentTemplate);
                }
                return kindOfPayments;
            }
        }

        /// <summary>
        /// The setter replaces the whole parameter collection with a new one built for the chosen
        /// kind and adds one empty value. CheckKindOfPayment then realigns the recipient type and
        /// attaches role handlers to the new parameters, which is why it runs after the collection
        /// is created.
        /// </summary>
        public RKindOfLegalPayment KindOfPayment
        {
            get { return CommunalPayment.KindOfPayment; }
            set
            {
                CommunalPayment.KindOfPayment = value;
                RaisePropertyChanged(() => KindOfPayment);
                CommunalPayment.PaymentParameters = new RProviderLegalPaymentParameterCollection(CommunalPayment.KindOfPayment, string.Empty, CommunalPayment.CreationDate);
                CommunalPayment.PaymentParameters.AddEmptyValue();
                RaisePropertyChanged(() => PaymentParameters);
                CheckKindOfPayment();
                RaisePropertyChanged(() => FocusParametersTabElement);

                #region Выбор типа платежа, вызывает проблемы как вообще сам тип - так и компонент типизированного реквизита

                // The flags are recomputed only while a document is being created. At most one of
                // the three becomes true, because each compares against a single result of
                // CheckIsSpecialPayment.
                if (IsCreationMode)
                {
                    RSpecialPaymentTypes tempSpecialPaymentType = CheckIsSpecialPayment();

                    IsBudgetPayment = tempSpecialPaymentType == RSpecialPaymentTypes.BudgetPayment;

                    IsIdentPayment = tempSpecialPaymentType == RSpecialPaymentTypes.IdentSpecialPayment;

                    IsGKXPayment = tempSpecialPaymentType == RSpecialPaymentTypes.GKXPayment;
                } 

                #endregion
            }
        }

        public RProviderLegalPaymentParameterCollection PaymentParameters
        {
            get { return CommunalPayment.PaymentParameters; }
            set
            {
                CommunalPayment.PaymentParameters = value;
                RaisePropertyChanged(() => PaymentParameters);
            }
        }

        /// <summary>
        /// Stores the agreement on the document as an RLegalAgree; any other object type becomes
        /// null there. It then clears the cached kinds of payment and may pick a kind
        /// automatically. The description and account currency are rebuilt only after
        /// initialization, so a loaded description is not overwritten while the model loads.
        /// </summary>
        public override IObject RecipientAgree
        {
            get { return base.RecipientAgree; }
            set
            {
                base.RecipientAgree = value;

                CommunalPayment.RecipientAgree = RecipientAgree as RLegalAgree;
                kindOfPayments = null;
                RaisePropertyChanged(() => KindOfPayments);

                // The preset kind takes priority: its typical kind of payment is looked up among
                // the recipient's kinds. If no kind is chosen after that and exactly one kind is
                // available, that one is selected. For example, a recipient with a single kind and
                // no preset gets it selected at once.
                if (KindOfPayment == null && PresetKindOfPayment != null && KindOfPayments != null)
                    KindOfPayment = KindOfPayments.FindByTypicalKindOfPaymentID(PresetKindOfPayment.TypicalKindOfPayment);

                if (KindOfPayment == null && KindOfPayments != null && KindOfPayments.Count == 1)
                    KindOfPayment = KindOfPayments[0] as RKindOfLegalPayment;

                // modelIsLoaded stays false until OnInitialize ends, so assignments made during
                // initialization skip rebuilding the description here.
                if (modelIsLoaded)
                {
                    Description = RemakeAssignment();
                    RecipientAgreeAccountCurrency = RecipientLegalAgree != null ? RecipientLegalAgree.AgreeCurrency : null;
                }
                // The description becomes read-only whenever it is non-empty, for example after
                // the agreement's template produces text.
                AssigmentIsReadOnly = !string.IsNullOrEmpty(Description);
                RaisePropertyChanged(() => FocusParametersTabElement);
                #region Выбор типа платежа, вызывает проблемы как вообще сам тип - так и компонент типизированного реквизита

                if (IsCreationMode)
                {

                    // After loading, the flags are always recomputed. During initialization they
                    // are recomputed only if none is set yet, so flags already set by the
                    // KindOfPayment setter are kept.
                    if ((!modelIsLoaded && !IsBudgetPayment && !IsIdentPayment && !IsGKXPayment) || modelIsLoaded) //выбранный тип платежа
                    {
                        RSpecialPaymentTypes tempSpecialPaymentType = CheckIsSpecialPayment();

                        IsBudgetPayment = tempSpecialPaymentType == RSpecialPaymentTypes.BudgetPayment;

                        IsIdentPayment = tempSpecialPaymentType == RSpecialPaymentTypes.IdentSpecialPayment;

                        IsGKXPayment = tempSpecialPaymentType == RSpecialPaymentTypes.GKXPayment;
                    }
                } 

                #endregion
            }
        }

        /// <summary>
        /// The document counts as multi-currency whenever the payer fee currency differs from the
        /// resident currency.
        /// </summary>
        public override bool IsMultiCurrencyDocument
        {
            get { return PayerFeeCurrency != RCurrency.ResidentCurrency; }
        }

        /// <summary>
        /// Also raises HasMultiCurrency, because that value depends on the fee currency.
        /// </summary>
        public ICurrency PayerFeeCurrency
        {
            get { return CommunalPayment.PayerFee.Currency; }
            set
            {
                CommunalPayment.PayerFee.Currency = value;
                RaisePropertyChanged(() => PayerFeeCurrency);
                RaisePropertyChanged(() => HasMultiCurrency);
            }
        }

        public string BarCode
        {
            get { return barCode; }
            set
            {
                barCode = value;
                RaisePropertyChanged(() => BarCode);
            }
        }

        /// <summary>
        /// The description is stored on the client source document, not on the payment itself.
        /// </summary>
        public string Description
        {
            get { return CommunalPayment.ClientSourceDoc.Description; }
            set
            {
                CommunalPayment.ClientSourceDoc.Description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// Changing this flag also updates the focus target, because FocusParametersTabElement
        /// depends on it.
        /// </summary>
        public bool UseBarCodeScaner
        {
            get { return useBarCodeScaner; }
            set
            {
                useBarCodeScaner = value;
                RaisePropertyChanged(() => UseBarCodeScaner);
                RaisePropertyChanged(() => FocusParametersTabElement);
            }
        }

        /// <summary>
        /// Focus goes to the barcode control only when all four conditions hold: a document is
        /// being created, the scanner is enabled, a recipient agreement is set and a kind of
        /// payment is chosen. If any one is missing, for example no kind selected yet, focus goes
        /// to the kind-of-payment control.
        /// </summary>
        public Focuses FocusParametersTabElement
        {
            get
            {
                if (!IsCreationMode || !UseBarCodeScaner || RecipientAgree == null || KindOfPayment == null)
                    return Focuses.KindOfPaymentControl;

                return Focuses.BarCodeControl;
            }
        }

        /// <summary>
        /// The preset kind is used in three places. OnInitialize loads its owning agreement, the
        /// RecipientAgree setter picks the matching kind, and GetTemplate adds it to its filters.
        /// </summary>
        public RKindOfLegalPayment PresetKindOfPayment
        {
            get { return presetKindOfPayment; }
            set
            {
                presetKindOfPayment = value;
                RaisePropertyChanged(() => PresetKindOfPayment);
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Prepares the document after the base initialization. A new document gets empty sums, the
        /// Juridical type, the default cash symbol, the preset recipient and any GIS GMP charges.
        /// An existing document is loaded and may be filled from a template. Any RGeneralException
        /// is shown to the user, copied into the script state, and the activity is terminated.
        /// </summary>
        protected override void OnInitialize()
        {
            try
            {
                base.OnInitialize();

                if (CommunalPayment.New)
                {
                    // если передали сумму и она не равна нулю, то берем ее
                    if (PresetSumm != null && PresetSumm.Amount != null && PresetSumm.Amount > 0)
                        CommunalPayment.PaymentSumm = PresetSumm;
                    else
                        // по умолчанию сумма равна Null
                        CommunalPayment.PaymentSumm.Amount = null;
                    // по умолчанию сумма комиссий равна Null
                    CommunalPayment.PayerFee.Amount = null;
                    // A null amount marks a sum as not yet set. Outside force mode,
                    // SetAccountingSum fills only amounts that are still null.
                    CommunalPayment.RecipientFee.Amount = null;
                    CommunalPayment.PeniSumm.Amount = null;

                    // по умолчанию тип платежа равен "Юридическое лицо"
                    CommunalRecipientType = CommunalRecipientTypes.Juridical;

                    // Takes the cash symbol that matches the typical operation document's default.
                    CashSymbol = TypicalOperationDocument.CashSymbolCollection.Find(TypicalOperationDocument.DefaultCashSymbol, null);

                    // Если заданы параметры платежа (скан штрихкода)
                    if (PresetKindOfPayment != null)
                    {
                        // Loads the agreement that owns the preset kind. The RecipientAgree setter
                        // then selects that kind and builds its parameters.
                        RecipientAgree = RBusinessObjectFactory.Current.GetObject(PresetKindOfPayment.Owner.ID, typeof(RLegalAgree)) as RLegalAgree;
                    }

                    // Признак того, что получен результат начислений по ГИС ГМП
                    if (!string.IsNullOrEmpty(presetSerializedParameters))
                    {
                        // The serialized result is parsed into key/value pairs and applied the
                        // same way as charges fetched on demand.
                        Dictionary<string, string> chargeParameters = ParseGISGMPResult(presetSerializedParameters);

                        OnGetGISGMPCharges(chargeParameters);
                    }
                }
                else
                {
                    // An existing document is loaded before the template is applied, so template
                    // values are written over the loaded data.
                    CommunalPayment.Load();

                    if (SourceTemplate != null)
                    {
                        FillFromSelectedTemplate(SourceTemplate);
                    }

                    CheckKindOfPayment();

                    RecipientAgreeAccountCurrency = RecipientLegalAgree != null ? RecipientLegalAgree.AgreeCurrency : null;
                }
                // Set only after every initial assignment, so later recipient changes rebuild the
                // description.
                modelIsLoaded = true;

                #region Задать активную вкладку при создании документа

                // Uses the same conditions as the barcode focus to open the Parameters tab, and
                // raises UseBarCodeScaner so the focus binding is read again.
                if (IsCreationMode && UseBarCodeScaner && RecipientAgree != null && KindOfPayment != null)
                {
                    TabItemSelectedName = "Parameters";
                    RaisePropertyChanged(() => UseBarCodeScaner);
                } 

                #endregion

                #region Выбор типа платежа, вызывает проблемы как вообще сам тип - так и компонент типизированного реквизита

                // The flags are recomputed here whenever a recipient is set, in both creation and
                // editing.
                if (RecipientAgree != null)
                {
                    RSpecialPaymentTypes tempSpecialPaymentType = CheckIsSpecialPayment();

                    IsBudgetPayment = tempSpecialPaymentType == RSpecialPaymentTypes.BudgetPayment;

                    IsIdentPayment = tempSpecialPaymentType == RSpecialPaymentTypes.IdentSpecialPayment;

                    IsGKXPayment = tempSpecialPaymentType == RSpecialPaymentTypes.GKXPayment;
                } 

                #endregion
            }
            catch (RGeneralException e)
            {
                // Сообщаем об ошибках сервиса пользователю
                ShowErrors(e.ErrorCollection);
                // Прерываем инициализацию, прокинув ошибку в сценарий
                ScriptState.ErrorCollection.AddRange(e.ErrorCollection);
                // Осуществляем выход из операционного шага                
                Activity.Terminate();
                return;
            }
        }

        /// <summary>
        /// Detaches the role handlers from the current parameters before the base class closes the
        /// step.
        /// </summary>
        protected override void OnClose()
        {
            Unsigned_ParameterValue_PropertyChanged();
            base.OnClose();
        }

        /// <summary>
        /// If a payer client with a non-zero ID is set, a document with a non-zero type ID is
        /// required. Otherwise an error is added.
        /// </summary>
        protected override void Validate(RErrorCollection errors)
        {
            if (PayerClient != null && PayerClient.ClientId != 0)
            {
                // проверка, что если задан плательщик, то задан и документ
                if (PayerSelectedDocument == null || PayerSelectedDocument.Type == null || PayerSelectedDocument.Type.ID == 0)
                    errors.Add(new RGeneralException("Не задан документ плательщика"));
            }
        }

        /// <summary>
        /// Works as a toggle. With no recipient agreement, it opens agreement selection with a
        /// filter list, and the Budget type adds one more filter entry. With an agreement set, it
        /// clears it, which runs the RecipientAgree setter.
        /// </summary>
        private void GetOrClearRecipientAgree()
        {
            if (RecipientLegalAgree == null)
            {
                var parameters = new RNamedNullableValueList {
                    new RNamedNullableValue("bacplist", new StringWrapper("5"))
                };
                if (CommunalRecipientType == CommunalRecipientTypes.Budget)
                    parameters.Add(new RNamedNullableValue("templid", new StringWrapper("~-1")));

                GetJuridicalAgree(parameters, OperPhaseContractorTypes.Recipient);
            }
            else RecipientAgree = null;
        }

        /// <summary>
        /// Derives the recipient type from the chosen kind's template: Budget if it matches the
        /// first budget template, otherwise Juridical. It writes the field directly rather than
        /// through the setter, so the cached kinds of payment are not cleared. It then attaches the
        /// role handlers.
        /// </summary>
        private void CheckKindOfPayment()
        {
            if (KindOfPayment != null && KindOfPayment.TemplateID == RTypicalLegalPaymentTemplate.BudgetTemplates[0].TemplateID)
                communalRecipientType = CommunalRecipientTypes.Budget;
            else
                communalRecipientType = CommunalRecipientTypes.Juridical;

            RaisePropertyChanged(() => CommunalRecipientType);
            CheckRoleParameters();
        }

        /// <summary>
        /// Rebuilds the description before the base calculation. For budget payments,
        /// ROperPhaseDescriptionRebuilder may replace it. Only a non-empty result is applied, so an
        /// agreement without a template does not erase a description typed by the user.
        /// </summary>
        protected override void OnVirtCalculate()
        {
            string res = RemakeAssignment();

            if (IsBudgetPayment)
            {
                ROperPhaseDescriptionRebuilder rORPDR = new ROperPhaseDescriptionRebuilder();

                rORPDR.RebuidDescription(this.CommunalPayment.OperationDocumentOnCreation.ID, res);

                if (!string.IsNullOrEmpty(rORPDR.NewDescription))
                    res = rORPDR.NewDescription;
            }

            if (!string.IsNullOrEmpty(res))
            {
                Description = res;
                AssigmentIsReadOnly = !string.IsNullOrEmpty(Description);
            }

            if (IsCreationMode)
            {
                // In creation mode, the document state is set to the application state whose ID is
                // -1.
                CommunalPayment.State = CommunalPayment.MetadataObject.ApplicationStates.FindByApplicationStateID(-1);
            }
            base.OnVirtCalculate();
        }

        /// <summary>
        /// Runs RemakeAssignment_ through SaveInVirtualTables and casts its result to string.
        /// </summary>
        private string RemakeAssignment()
        {
            return (string)SaveInVirtualTables(RemakeAssignment_);
        }

        /// <summary>
        /// Interprets the description template from the recipient agreement's external payment
        /// details. It returns an empty string when there is no agreement, no details or no
        /// template text.
        /// </summary>
        private string RemakeAssignment_()
        {
            string assigment = string.Empty;


            string assigmentTemplate = string.Empty;

            // извлекаем шаблон назначения платежа из договора получателя
            if (RecipientLegalAgree != null && RecipientLegalAgree.ExternalPaymentDetails != null)
            {
                assigmentTemplate = RecipientLegalAgree.ExternalPaymentDetails.Description;
            }
            else
            {
                assigmentTemplate = string.Empty;
            }

            // если шаблон есть, то преобразуем его по шаблону
            if (!string.IsNullOrEmpty(assigmentTemplate))
            {
                // создаем бизнес-объект "Шаблон назначения платежа" 
                ITemplate template = ServiceLocator.Instance.Resolve<ITemplate>();
                (template as RObject).DisableAutoLoad = true;
                // передаем шаблон
                template.Template = assigmentTemplate;

                // задаем словарь системных переменных
                var systemVariableDictionary = new Dictionary<string, string>();
                // SEID is added only when there is an operation document on creation, and ISRS
                // only when a payer client is set. AGID is always added; a non-empty template
                // implies the agreement is present.
                if (CommunalPayment.OperationDocumentOnCreation != null)
                {
                    systemVariableDictionary.Add("SEID", CommunalPayment.OperationDocumentOnCreation.ID.ToString());
                }
                systemVariableDictionary.Add("AGID", RecipientLegalAgree.ID.ToString());
                if (PayerClient != null)
                {
                    systemVariableDictionary.Add("ISRS", PayerClient.Resident.ToString());
                }

                // запускаем интерпретатор задания 
                var result = template.Interpret(ScriptState.ODDT, systemVariableDictionary);
                // присваеваем результат переменной description
                assigment = result.Value;
            }
            else assigment = string.Empty;

            return assigment;
        }

        /// <summary>
        /// Attaches ParameterValue_PropertyChanged to each parameter that has a template parameter
        /// with a role other than NoRole. Parameters without a template parameter are skipped.
        /// </summary>
        private void CheckRoleParameters()
        {
            if (PaymentParameters != null)
                foreach (var val in PaymentParameters)
                {
                    RTypicalLegalPaymentTemplateParameter tempparam = val.TypicalLegalPaymentTemplateParameter;
                    if (tempparam == null) continue;
                    if (tempparam.Role != RLegalPaymentTemplateParameterRoles.NoRole)
                        val.PropertyChanged += ParameterValue_PropertyChanged;
                }
        }

        /// <summary>
        /// Detaches the handler from every current parameter. Removing a handler that was never
        /// attached has no effect on a .NET event.
        /// </summary>
        private void Unsigned_ParameterValue_PropertyChanged()
        {
            if (PaymentParameters != null)
                foreach (var val in PaymentParameters)
                    val.PropertyChanged -= ParameterValue_PropertyChanged;
        }

        /// <summary>
        /// Reacts only to changes of Value on parameters that have a role. It parses the value to a
        /// decimal and copies it into the sum for that role: payment amount, payer fee, recipient
        /// fee or penalty. Sum and Number parameter types are treated the same, and GKX roles are
        /// passed to the GKX payment. For example, typing 150.00 into the amount parameter sets
        /// PaymentSumm.Amount to 150.00.
        /// </summary>
        private void ParameterValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                RProviderLegalPaymentParameter changedparam = sender as RProviderLegalPaymentParameter;
                RTypicalLegalPaymentTemplateParameter tempParam = changedparam.TypicalLegalPaymentTemplateParameter;
                if (tempParam.Role != RLegalPaymentTemplateParameterRoles.NoRole)
                {
                    decimal tempsum = 0;
                    // Stays null when the value does not parse, so an unparseable entry with no
                    // fallback clears the sum.
                    decimal? tempdecimal = null;

                    if (changedparam.Value.TryParseToDecimal(out tempsum))
                        tempdecimal = tempsum;

                    // When a non-GKX value is cleared, the first other parameter with the same
                    // role and a parseable value is used instead. For example, clearing one amount
                    // field while another holds 90 sets the amount to 90.
                    if (!RGKXPayment.IsGKXTemplateParameterRole(tempParam.Role) && string.IsNullOrEmpty(changedparam.Value))
                    {
                        // обработка случаев, когда параметр может существовать в нескольких полях, при этом поля могут содержать разные значения
                        foreach (var parameter in PaymentParameters)
                        {
                            if (parameter.TypicalLegalPaymentTemplateParameter != null && parameter.TypicalLegalPaymentTemplateParameter.Role == tempParam.Role && parameter.Name != changedparam.Name)
                            {
                                if (!string.IsNullOrEmpty(parameter.Value) && parameter.Value.TryParseToDecimal(out tempsum))
                                {
                                    tempdecimal = tempsum;
                                    break;
                                }
                            }
                        }
                    }

                    // Parameter types other than Sum and Number leave the sum unchanged. The GKX
                    // branch runs only for a GKX role while IsGKXPayment is true.
                    if (tempParam.Role == RLegalPaymentTemplateParameterRoles.PaymentAmount)
                    {
                        if (tempParam.TypicalLegalPaymentParameter.ParameterType == TypicalLegalPaymentTemplateParameterType.Sum)
                            CommunalPayment.PaymentSumm.Amount = tempdecimal;
                        else if (tempParam.TypicalLegalPaymentParameter.ParameterType == TypicalLegalPaymentTemplateParameterType.Number)
                            CommunalPayment.PaymentSumm.Amount = tempdecimal;
                    }
                    else if (tempParam.Role == RLegalPaymentTemplateParameterRoles.PayerFee)
                    {
                        if (tempParam.TypicalLegalPaymentParameter.ParameterType == TypicalLegalPaymentTemplateParameterType.Sum)
                            CommunalPayment.PayerFee.Amount = tempdecimal;
                        else if (tempParam.TypicalLegalPaymentParameter.ParameterType == TypicalLegalPaymentTemplateParameterType.Number)
                            CommunalPayment.PayerFee.Amount = tempdecimal;
                    }
                    else if (tempParam.Role == RLegalPaymentTemplateParameterRoles.RecipientFee)
                    {
                        if (tempParam.TypicalLegalPaymentParameter.ParameterType == TypicalLegalPaymentTemplateParameterType.Sum)
                            CommunalPayment.RecipientFee.Amount = tempdecimal;
                        else if (tempParam.TypicalLegalPaymentParameter.ParameterType == TypicalLegalPaymentTemplateParameterType.Number)
                            CommunalPayment.RecipientFee.Amount = tempdecimal;
                    }
                    else if (tempParam.Role == RLegalPaymentTemplateParameterRoles.Peni)
                    {
                        if (tempParam.TypicalLegalPaymentParameter.ParameterType == TypicalLegalPaymentTemplateParameterType.Sum)
                            CommunalPayment.PeniSumm.Amount = tempdecimal;
                        else if (tempParam.TypicalLegalPaymentParameter.ParameterType == TypicalLegalPaymentTemplateParameterType.Number)
                            CommunalPayment.PeniSumm.Amount = tempdecimal;
                    }
                    else if (RGKXPayment.IsGKXTemplateParameterRole(tempParam.Role) && IsGKXPayment)
                        CommunalPayment.SpecialPayment.GKXPayment.SetParameterValueByLegalPaymentParameter(changedparam);
                }
            }
        }

        /// <summary>
        /// Creates the document for the phase. For a draft, the document is built from its
        /// PrimaryObjectID. Otherwise it is built from the operation document and loaded, and a new
        /// empty document replaces it if RCommunalPaymentNotFountException is raised. A null
        /// operation document also gives a new empty document.
        /// </summary>
        protected override IRetailOperPhaseDocument GetPhaseDocumentOnCreate(IOperationDocument operationDocument)
        {
            CommunalPayment = null;
            if (operationDocument != null)
            {
                // если мы редактируем черновик документа
                if (operationDocument.PrimaryObjectTypeID == RRetailCommunalPayment.GetTypeID)
                {
                    // для загрузки документа, который мы редактируем надо записать его идентификатор в поле PrimaryObjectID,
                    // иначе загрузка происходит некоректно
                    CommunalPayment = new RRetailOperPhaseCommunalPayment((operationDocument as IDraftOperationDocument).PrimaryObjectID);
                }
                else
                {
                    try
                    {
                        CommunalPayment = new RRetailOperPhaseCommunalPayment(operationDocument);
                        CommunalPayment.Load();
                    }
                    catch (RCommunalPaymentNotFountException)
                    {
                        // если созданный при помощи конструктора документ равен null, то создаем пустой документ.
                        CommunalPayment = new RRetailOperPhaseCommunalPayment(true);
                    }
                }
            }
            else
            {
                // если созданный при помощи конструктора документ равен null, то создаем пустой документ.
                CommunalPayment = new RRetailOperPhaseCommunalPayment(true);
            }

            // Any document that is not new is loaded here, whichever branch built it.
            if (!CommunalPayment.New)
            {
                CommunalPayment.Load();
            }

            return CommunalPayment;
        }

        /// <summary>
        /// Applies a template's recipient and parameters, but only when it names a positive
        /// recipient ID and its recipient type is CommunalPayment or CommonRecipientBank. The order
        /// matters. Setting KindOfPayment builds and subscribes a fresh collection, so the handlers
        /// are detached before the template's parameters replace it and attached again afterwards.
        /// </summary>
        protected override void FillFromSelectedTemplate(RRetailPaymentTemplate template)
        {
            // Информацию о получателе и параметрах платежа заполняем только для "межорганизационных\межбанковских" шаблонов
            if (template.RecipientID != null && template.RecipientID > 0 && (template.RecipientTypeValue == RPaymentTemplateRecipientTypes.CommunalPayment ||
                template.RecipientTypeValue == RPaymentTemplateRecipientTypes.CommonRecipientBank))
            {
                RecipientAgree = RBusinessObjectFactory.Current.GetObject(template.RecipientID, typeof(RLegalAgree)) as RLegalAgree;
                KindOfPayment = template.KindOfPayment;
                Unsigned_ParameterValue_PropertyChanged();
                PaymentParameters = template.PaymentParameters;
                CheckRoleParameters();
            }
        }

        /// <summary>
        /// Вычисление сумм платежа
        /// </summary>
        /// <param name="sums">Сумы, вычисляемые бизнес-платежом, типа: сумма операции, кмиссия и т.д.</param>
        protected override void SetAccountingSum(RAccountingSumOrFactorCollection sums, bool forceMode)
        {
            // Force mode clears the record of forced sums; each sum written in this call is then
            // recorded again under its name.
            if (forceMode)
                ForceCalculatedSumms.Clear();

            // для каждого расчетного параметра
            foreach (var item in sums)
            {
                // если расчетный параметр - сумма
                if (item.StandardSumType == RAccountingSumOrFactorStandardTypes.OperationSum)
                {
                    // Outside force mode, only a null amount is filled, so a sum already entered
                    // by the user or through a parameter is kept. For example, an amount of 100
                    // stays 100 while a null amount takes the calculated value.
                    if (forceMode || CommunalPayment.PaymentSumm.Amount == null)
                    {
                        // присваиваем сумму
                        CommunalPayment.PaymentSumm.Amount = item.Sum.Amount;

                        // присваиваем валюту
                        PaymentCurrency = item.Sum.Currency;

                        if (forceMode)
                            ForceCalculatedSumms.Add("PaymentSumm", item);

                        // присваеваем сумму платежа бизнес-документу-источнику
                        if (CommunalPayment.ClientSourceDoc != null)
                        {
                            // Copies the payment sum onto the client source document when there is
                            // one.
                            CommunalPayment.ClientSourceDoc.Sum = CommunalPayment.PaymentSumm;
                        }
                    }
                }

                // если расчетный параметр - комиссия получателя
                if (item.StandardSumType == RAccountingSumOrFactorStandardTypes.RecipientClientFeeSum)
                {
                    if (forceMode || CommunalPayment.RecipientFee.Amount == null)
                    {
                        // присваиваем комиссию
                        CommunalPayment.RecipientFee.Amount = item.Sum.Amount;

                        // присваиваем валюту
                        PaymentCurrency = item.Sum.Currency;

                        if (forceMode)
                            ForceCalculatedSumms.Add("RecipientFee", item);

                    }
                }

                // Penalty sums follow the same rules: filled when forced or still null, and
                // recorded under PeniSumm in force mode.
                if (item.StandardSumType == RAccountingSumOrFactorStandardTypes.PenaltyFeeSum)
                {
                    if (forceMode || CommunalPayment.PeniSumm.Amount == null)
                    {
                        // присваиваем сумму пени
                        CommunalPayment.PeniSumm.Amount = item.Sum.Amount;

                        // присваиваем валюту
                        PaymentCurrency = item.Sum.Currency;

                        if (forceMode)
                            ForceCalculatedSumms.Add("PeniSumm", item);
                    }
                }

                // если расчетный параметр - комссия плательщика
                if (item.StandardSumType == RAccountingSumOrFactorStandardTypes.PayerClientFeeSum)
                {
                    // The payer fee sets PayerFeeCurrency instead of PaymentCurrency, which can
                    // make the document multi-currency.
                    if (forceMode || CommunalPayment.PayerFee.Amount == null)
                    {
                        // присваиваем комиссию
                        CommunalPayment.PayerFee.Amount = item.Sum.Amount;

                        // присваиваем валюту
                        PayerFeeCurrency = item.Sum.Currency;

                        if (forceMode)
                            ForceCalculatedSumms.Add("PayerFee", item);

                        // присваеваем сумму комиссии плательщика бизнес-документу-источнику
                        if (CommunalPayment.ClientSourceDoc != null)
                        {
                            CommunalPayment.ClientSourceDoc.OperationFeeSum = CommunalPayment.PayerFee;
                        }
                    }
                }

                // This runs for every item, so any non-empty sum list ends on the Main tab. An
                // empty list leaves the tab unchanged.
                TabItemSelectedName = "Main";
                RaisePropertyChanged(() => ForceCalculatedSumms);
            }
        }

        /// <summary>
        /// Builds the filter list for template selection and passes it to the base GetTemplate. The
        /// payer filter is the common user agreement when isCommon is true, otherwise the payer's
        /// legal agreement if one is set, otherwise the payer client. The recipient-type filter
        /// value for Budget differs from the one for other types. Currency and status filters are
        /// always added.
        /// </summary>
        private void GetTemplate(bool isCommon)
        {
            var agreeListParameters = new RNamedNullableValueList();
            RObjectStandardTypes payerAgreeType = RObjectStandardTypes.LegalAgree;
            if (isCommon)
            {
                payerAgreeType = RObjectStandardTypes.CommonUserAgree;
            }
            else if (PayerAgree != null)
            {
                payerAgreeType = RObjectStandardTypes.LegalAgree;
            }
            else
            {
                payerAgreeType = RObjectStandardTypes.Client;
            }
            // Sends the numeric value of the chosen payer type, prefixed with a tilde.
            agreeListParameters.Add(new RNamedNullableValue("clienttype", new StringWrapper("~" + ((decimal)payerAgreeType).ToString())));

            if (communalRecipientType == CommunalRecipientTypes.Budget)
                agreeListParameters.Add(new RNamedNullableValue("ctyplist", new StringWrapper("~4")));
            else
                agreeListParameters.Add(new RNamedNullableValue("ctyplist", new StringWrapper("~3")));

            // Валюта платежа
            agreeListParameters.Add(new RNamedNullableValue("curclist", new NumberWrapper(CommunalPayment.PaymentSumm.Currency.ID)));

            agreeListParameters.Add(new RNamedNullableValue("statlist", new StringWrapper("~1")));

            if (payerAgreeType == RObjectStandardTypes.LegalAgree)
            {
                agreeListParameters.Add(new RNamedNullableValue("clientlist", new StringWrapper("~" + PayerAgree.ID.ToString())));
                agreeListParameters.Add(new RNamedNullableValue("add_client", new NumberWrapper(1)));
            }
            else if (payerAgreeType == RObjectStandardTypes.Client)
            {
                // The client branch reads PayerClient directly, so a payer client must be set when
                // there is no payer agreement.
                agreeListParameters.Add(new RNamedNullableValue("clientlist", new StringWrapper("~" + PayerClient.ClientId.ToString())));
            }

            // Recipient and kind-of-payment filters are added only when a preset kind exists, and
            // the recipient filter also requires a recipient agreement.
            if (PresetKindOfPayment != null)
            {
                if (RecipientLegalAgree != null)
                    agreeListParameters.Add(new RNamedNullableValue("caidlist", new StringWrapper("~" + RecipientLegalAgree.ID.ToString())));

                // Список Id типизированных параметров операций, для которых взять шаблоны
                agreeListParameters.Add(new RNamedNullableValue("paymetntype", new StringWrapper(string.Format("~{0}", PresetKindOfPayment.TypicalKindOfPayment.ID.ToString()))));
            }

            base.GetTemplate(agreeListParameters);
        }

        /// <summary>
        /// Makes the preset client the payer, marks it as new and fixes the payer.
        /// </summary>
        private void SetPresetPayer()
        {
            Payer = PresetClient;
            Payer.New = true;
            FixPayer = true;
        }

        /// <summary>
        /// Applies GIS GMP charge data. CAID gives the recipient agreement and must be non-zero, or
        /// an error is shown. UIN sets SupplierBillID, UIP sets PayerID and SUMM sets the amount in
        /// minimal units. Parameters are then filled by their codes. Only RGeneralException is
        /// caught here, so a conversion failure from Convert.ToDecimal passes to the caller.
        /// </summary>
        protected override void OnGetGISGMPCharges(Dictionary<string, string> chargeParameters)
        {
            string tempValueStr;
            decimal? agreeID = null;
            string recieverAccount = string.Empty;
            string payerNameDocument = string.Empty;
            decimal? tempSum = null;
            try
            {
                if (chargeParameters.TryGetValue("CAID", out tempValueStr))
                {
                    // Convert.ToDecimal parses with the current culture.
                    agreeID = Convert.ToDecimal(tempValueStr);
                }

                if (!(agreeID.HasValue && agreeID != 0))
                {
                    throw new RGeneralException("TEXT", "По выбранному извещению не определен договор получателя коммунальных платежей");
                }

                #region Тип документа - платежный документ бюджетной системы типовой формы (ПД "Бюджетный")

                // If a key appears more than once, the last entry read wins. Missing keys leave
                // empty strings and a null sum.
                foreach (var element in chargeParameters)
                {
                    if (element.Key.Equals("UIN"))
                        recieverAccount = element.Value;

                    if (element.Key.Equals("UIP"))
                        payerNameDocument = element.Value;

                    if (element.Key.Equals("SUMM"))
                        tempSum = Convert.ToDecimal(element.Value);
                }

                //Устанавливает значение типового типа платежа = бюджетные платежи
                CommunalRecipientType = CommunalRecipientTypes.Budget;

                // The Budget type is set before the agreement, so when the RecipientAgree setter
                // picks a kind automatically, it chooses among kinds filtered by the budget
                // template.
                RecipientAgree = RBusinessObjectFactory.Current.GetObject(agreeID, typeof(RLegalAgree)) as RLegalAgree;

                CommunalPayment.SpecialPayment.BudgetPayment.SupplierBillID = recieverAccount;
                CommunalPayment.SpecialPayment.BudgetPayment.PayerID = payerNameDocument;
                // The charge sum is read as an amount in minimal units, not as a whole-currency
                // amount.
                CommunalPayment.PaymentSumm.AmountInMinimalUnit = tempSum;

                #endregion

                #region Установка значений в параметры

                // Parameters are filled only when the recipient change has produced a kind of
                // payment.
                if (KindOfPayment != null)
                {
                    foreach (RProviderLegalPaymentParameter item in CommunalPayment.PaymentParameters)
                    {
                        // A parameter whose code is missing from the charge data is set to an
                        // empty string. Each assignment can fire the role handler, which updates
                        // the matching sum.
                        if (chargeParameters.TryGetValue(item.TypicalLegalPaymentParameter.Code, out tempValueStr))
                        {
                            item.Value = tempValueStr;
                        }
                        else
                        {
                            item.Value = string.Empty;
                        }
                    }
                }

                #endregion
            }
            catch (RGeneralException exc)
            {
                // Сообщаем об ошибках сервиса пользователю
                ShowErrors(exc.ErrorCollection);
            }
        }

        #endregion

        #region commands

        /// <summary>
        /// Each read of the property creates a new RDelegateCommand.
        /// </summary>
        public ICommand GetOrClearRecipientAgreeCommand
        {
            get { return new RDelegateCommand(() => GetOrClearRecipientAgree()); }
        }

        public ICommand GetCommonTemplateCommand
        {
            get { return new RDelegateCommand(() => GetTemplate(true)); }
        }

        public ICommand GetPayerTemplateCommand
        {
            get { return new RDelegateCommand(() => GetTemplate(false)); }
        }

        public ICommand SetPayerClientCommand
        {
            get { return new RDelegateCommand(() => SetPresetPayer()); }
        }

        public ICommand GetGISGMPChargesCommand
        {
            get
            {
                // A SupplierBillID of "0" is treated as no bill and passed on as an empty string.
                // The command can run only while CanGetGISGMPCharges is true.
                return new RDelegateCommand(() => GetGISGMPCharges(PayerClient, (CommunalPayment.SpecialPayment.BudgetPayment.SupplierBillID != "0")
                    ? CommunalPayment.SpecialPayment.BudgetPayment.SupplierBillID : string.Empty, PayerSelectedDocument),
                    () => CanGetGISGMPCharges);
            }
        }

        #endregion

        #region variables

        private RRetailOperPhaseCommunalPayment communalPayment;
        private CommunalRecipientTypes communalRecipientType;
        /// <summary>
        /// Cache for KindOfPayments; null means compute again on the next read.
        /// </summary>
        private RKindOfLegalPaymentCollection kindOfPayments;
        private string barCode;
        /// <summary>
        /// False during OnInitialize and true after it, which switches RecipientAgree changes to
        /// rebuilding the description.
        /// </summary>
        private bool modelIsLoaded;
        private bool useBarCodeScaner;
        private RKindOfLegalPayment presetKindOfPayment;
        private string presetSerializedParameters;

        #endregion
    }
}
