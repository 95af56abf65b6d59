/*
 * Drives the form for creating, editing or inspecting one online legal payment remittance that
 * belongs to the current bank operation. The constructor loads the operation's single document as
 * the remittance. It derives the read-only and mode flags from the activity, then fills in the
 * currency, destination point, kind of payment, template, parameters, client, assignment and cash
 * symbol. Picking a destination point through the filtered chooser reloads the provider currencies
 * and can reset the kind of payment, which in turn drops parameters that do not fit the new
 * template. CalculateCommand runs Calculate on a background worker, which validates, saves,
 * registers with the provider, posts entries and the fee, and revalidates in one transaction.
 * Accept requires a calculated, unchanged remittance before it executes OkCommand; in edit mode a
 * successful calculation executes OkCommand by itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Client;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankTopology.Service;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core;
using System.Windows.Input;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Agree;
using QUARATOR.Collection;
using QUARATOR.Controls.Dialogs;
using QUARATOR.Business.Financial;
using QUARATOR.Client;
using QUARATOR.Business.BankOperation;
using QUARATOR.External_System;
using System.ComponentModel;
using QUARATOR.Business.External_System.Service;
using QUARATOR.Business.External_System.ClientService;
using QUARATOR.Business.External_System.Parameters;


namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// Shares Remittance, Service, ScriptState, the currency fields and the command plumbing with
	/// UniversalOnlineRemittanceCreatorViewModel; the constructor also assigns base.Remittance so
	/// both levels work on the same object.
	/// </summary>
	public class UniversalLegalPaymentCreatorViewModel : UniversalOnlineRemittanceCreatorViewModel
	{
		#region Fields

		/// <summary>
		/// Created on first use by the BackgroundCalculateWorker property and reused for every
		/// calculation, so its handlers are attached only once.
		/// </summary>
		private System.ComponentModel.BackgroundWorker backgroundCalculateWorker;

		/// <summary>
		/// Set only in the constructor from the operation's single document; every other member
		/// reads it through Remittance and assumes it is not null.
		/// </summary>
		private RBaseOnlineLegalPaymentRemittance remittance;
        private RKindOfLegalPayment selectedKindOfPayment;
		private bool isOpenDestinationPointsOfServicesChooser;
		/// <summary>
		/// Backing value for the chooser filter; its getter turns null into an empty string, so
		/// CurrentPointsOfServiceView never sees null.
		/// </summary>
		private string destinationPointsOfServiceFilterString;
		private RPointOfServiceCollection destinationPointsOfService;
		/// <summary>
		/// Point highlighted in the chooser; it reaches the remittance only when
		/// SetDestinationPoints copies it into RecipientPoint.
		/// </summary>
		private RPointOfService selectedPointOfService;
        /// <summary>
        /// Built once in LoadDestinationPoints from Service.LinkedService and reused on every later
        /// load of the destination points.
        /// </summary>
        private RGetByServicePointsOfServiceServiceAdapter destinationPointsOfServiceAdapter;
        /// <summary>
        /// Normally the remittance's own parameter collection. It is briefly null while
        /// SelectedKindOfPayment rebuilds the parameters after a template change.
        /// </summary>
        private RProviderLegalPaymentParameterCollection paymentParameters;
        /// <summary>
        /// Raw provider currency values for the current recipient point; LoadPaymentCurrencies
        /// reloads them whenever the point is set.
        /// </summary>
        private RProviderAnaliticalIndicationValueCollection paymentCurrencies;
        private RGetProviderCurrenciesListByDestinationPointOfLegalPaymentService paymentCurrenciesAdapter;
        /// <summary>
        /// Cache built from paymentCurrencies on first read of PaymentRCurrencies;
        /// LoadPaymentCurrencies sets it back to null so that it is rebuilt.
        /// </summary>
        private RCurrencyCollection paymentRCurrencies;
        private RCurrency selectedRcurrency;
        /// <summary>
        /// Cached recipient client; in pay-out services the getter fills it from the remittance on
        /// first read.
        /// </summary>
        private RHistoricalClient recipientClient;
        /// <summary>
        /// When true the sum was preset in create mode and the form locks it against change.
        /// </summary>
        private bool banForChangeRemittanceSumm;
        private RProviderAnaliticalIndicationValue currency;
		private bool isOpenRegistrInProviderAdditionInformation;

		#endregion

		#region Constructors

		/// <summary>
		/// Any RGeneralException raised while setting up is shown, copied into
		/// ScriptState.ErrorCollection, and ends the activity, so the instance may be left only
		/// partly filled in. Each activity setting is read through .Value.Value, which requires all
		/// three to hold values.
		/// </summary>
		public UniversalLegalPaymentCreatorViewModel(global::QUARATOR.Activity.Core.IActivity activity)
			:base(activity)
		{
			try
			{
				this.IsBankCalculateClientFee = ((Activities.UniversalLegalPaymentCreatorActivity)this.Activity).IsBankCalculateClientFee.Value.Value;
				this.WorkingMode = (WorkingModeTypes)((Activities.UniversalLegalPaymentCreatorActivity)this.Activity).WorkingMode.Value.Value;
                this.BanForChangingDestinationPointOfService = ((Activities.UniversalLegalPaymentCreatorActivity)this.Activity).BanForChangingDestinationPointOfService.Value.Value;

				// Only create mode is editable here; edit and inspector modes both start
				// read-only, though RecipientParametersIsReadOnly reopens some fields in edit
				// mode.
				if (this.WorkingMode == WorkingModeTypes.CreateMode)
				{
					this.IsReadOnly = false;
				}
				else
				{
					this.IsReadOnly = true;
				}

                // The unaddressed-mode controls are always read-only in this form, whatever the
                // working mode.
                this.IsReadOnlyUnAddressMode = true;

				// Exactly one operation document is required; zero or several documents throw
				// below and end in the catch at the bottom of the constructor.
				if (this.ScriptState.OperationDocuments.Count == 1)
				{
					decimal primaryId = this.ScriptState.OperationDocuments[0].PrimaryObjectID;
					long primaryTypeId = this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
					// The factory object must be an RBaseOnlineLegalPaymentRemittance, because the
					// following lines dereference the result of this cast at once.
					this.remittance = BusinessFactory.RBusinessObjectFactory.Current.GetObject(primaryId, primaryTypeId) as RBaseOnlineLegalPaymentRemittance;
                    this.Remittance.Load();
                    // Assigning the base property lets the inherited members such as sums,
                    // dual-currency handling and accounting work on this same remittance.
                    base.Remittance = this.Remittance;

                    // The pay-in currency from the activity is applied only when it holds a
                    // positive id; null or 0 leaves PayingInCurrency as the base class set it.
                    decimal? value = ((Activities.UniversalLegalPaymentCreatorActivity)this.Activity).PayInCurrency.Value;
                    if (value != null && value.HasValue && value.Value > 0)
                    {
                        this.PayingInCurrency = RCurrencyCollection.CurrencyServicingCollection.Find(value.Value);
                    }

                    // Currency is looked up by the id of the remittance sum currency, not by
                    // SelectedRCurrency, which is set further down.
                    this.Currency = this.AvailableCurriencies.FindByID(this.Remittance.Sum.Currency.ID);

                    // Pay-out services take the destination from the supposed discharge point; all
                    // other services take it from the recipient's point.
                    if (this.IsPayOutService)
                    {
                        this.DestinationPointOfServiceLoadInfo = this.Remittance.SupposedDischargePointOfService;
                    }
                    else
                    {
                        this.DestinationPointOfServiceLoadInfo = this.Remittance.Recipient.PointOfService;
                    }

                    try
                    {
                        // A payment that has no template yet gets the template of the point's
                        // first kind of payment that is valid on the creation date. If the point
                        // has no kinds, the template stays unset and is not loaded.
                        if (this.Remittance.LegalPayment.Template == null && this.RecipientPoint.KindOfPaymentList.Count > 0)
                        {
                            this.Remittance.LegalPayment.Template = this.RecipientPoint.KindOfPaymentList[0].Templates.GetTemplateForDate(this.Remittance.CreateDate) as RTypicalLegalPaymentTemplate;
                            this.SelectedKindOfPayment = this.RecipientPoint.KindOfPaymentList[0] as RKindOfLegalPayment;
                        }
                        if (this.Remittance.LegalPayment.Template != null && !this.Remittance.LegalPayment.Template.IsLoad)
                        {
                            this.Remittance.LegalPayment.Template.Load();
                        }
                    }
                    catch (RGeneralException)
                    {
                        // Rethrown as an RGeneralException so that the constructor's outer catch
                        // shows it and terminates the activity.
                        throw new RGeneralException("Ошибка целостности данных в сохраненных значениях параметров платежа (Не найден шаблон платежа по ИД=" + this.Remittance.LegalPayment.Template.ID + ")");
                    }
                    // Runs after the destination and template are set, because it loads currencies
                    // for RecipientPoint; it may pick a currency, but the next line overwrites it
                    // with the sum currency.
                    this.LoadPaymentCurrencies();

                    // Going through the property also refreshes Currency and raises
                    // IsNotEqualCurrency, whose getter can clear IsDualCurrencyRemittance.
                    this.SelectedRCurrency = (RCurrency)this.Remittance.Sum.Currency;
                    // Assigned to the field, so no PropertyChanged is raised during construction.
                    this.paymentParameters = this.Remittance.LegalPayment.Parameters;

                    // A preset non-zero amount in create mode locks the sum. For example, an
                    // amount of 1500 sets the ban, while an amount of 0 or a null Sum leaves the
                    // sum editable.
                    if (this.WorkingMode == WorkingModeTypes.CreateMode && this.Remittance.Sum != null && this.Remittance.Sum.Amount != 0)
                    {
                        this.BanForChangeRemittanceSumm = true;
                    }

                    if (this.IsDualCurrencyRemittance)
                    {
                        // && binds tighter than ||, so this is true either for pay-in outside
                        // create mode or for any return pay-out; in those cases the pay-in
                        // currency follows the stored client sum.
                        if(this.IsPayInService && this.WorkingMode != WorkingModeTypes.CreateMode || this.IsReturnPayOutService)
                            this.PayingInCurrency = this.DualCurrencyRemittance.ClientSum.Currency;
                    }

                    // IsCalculated becomes true only when entries already exist for this document
                    // id, so reopening an already calculated payment allows Accept without
                    // recalculating.
                    IsCalculated = false;
                    AccountingTransactionCollection = new RAccountingTransactionCollection();
                    AccountingTransactionCollection.OperationDocumentID = this.remittance.ID;
                    AccountingTransactionCollection.Load();
                    if (AccountingTransactionCollection.Count() > 0)
                        IsCalculated = true;

                    // The defaults below are filled in only in create mode; read-only modes just
                    // copy the stored cash symbol.
                    if (!this.IsReadOnly)
                    {
                        if (this.WorkingMode == WorkingModeTypes.CreateMode)
                        {
                            // A preset client becomes the payer in pay-in services and the
                            // recipient in pay-out services. The source document's client follows
                            // whichever was set, and the payer address is then read from that
                            // client, so that client must exist.
                            if (this.PresetClientID != null)
                            {
                                if (this.IsPayInService)
                                {
                                    this.remittance.Payer.Client = RHistoricalClient.GetHistoricalClient(this.PresetClientID.Value);
                                    this.remittance.ClientSourceDoc.Client = this.remittance.Payer.Client;
                                }
                                if (this.IsPayOutService)
                                {
                                    this.remittance.Recipient.Client = RHistoricalClient.GetHistoricalClient(this.PresetClientID.Value);
                                    this.remittance.ClientSourceDoc.Client = this.remittance.Recipient.Client;
                                }
                                this.Remittance.ClientSourceDoc.PayerAddress = this.Remittance.ClientSourceDoc.Client.GetRClientFullAddress();
                            }
                        }
                        // An empty description takes the document type's first assignment, but
                        // only when that assignment is flagged as default. Otherwise the
                        // assignment whose Value equals the description is selected; if none
                        // matches, SelectedAssignment stays as it was.
                        if (this.Remittance.Description == null || this.Remittance.Description == string.Empty)
                        {
                            if (this.ScriptState.BankOperation.OperationDocuments[0].TypicalOperationDocument.AssignmentCollection.Count > 0 && ScriptState.BankOperation.OperationDocuments[0].TypicalOperationDocument.AssignmentCollection[0].IsDefault)
                            {
                                // Автоматически подставляем назначение из заполнителей формы ввода, если пользователь не задал назначение используя выбор из списка значений
                                this.SelectedAssignment = this.ScriptState.BankOperation.OperationDocuments[0]
                                                                                            .TypicalOperationDocument
                                                                                                .AssignmentCollection[0]
                                                                                                    .Interpret(this.ScriptState.BankOperation.OperDate, new Dictionary<string, string>()); ;
                            }
                        }
                        else
                        {
                            foreach (var assignment in this.AssigmentCollection)
                            {
                                if (assignment.Value == Remittance.Description)
                                {
                                    SelectedAssignment = assignment;
                                    break;
                                }
                            }
                        }
                        // With no stored cash symbol, the document type's default symbol is looked
                        // up in its own collection; a stored symbol always wins.
                        if (this.remittance.ClientSourceDoc.CashSymbol == null)
                        {
                            this.CashSymbol = this.TypicalOperationDocument.CashSymbolCollection.Find(this.TypicalOperationDocument.DefaultCashSymbol, null);
                        }
                        else
                        {
                            this.CashSymbol = this.remittance.ClientSourceDoc.CashSymbol;
                        }
                    }
                    else
                    {
                        this.CashSymbol = this.remittance.ClientSourceDoc.CashSymbol;
                    }

				}
				else
				{
					// Handled by the catch below, which shows the error and terminates the
					// activity.
					throw new RGeneralException("Количество операционных документов по операции не равно одному");
				}
			}
			catch(RGeneralException ex)
			{
				// ShowErrors displays the errors before they are added to the script state, and
				// Terminate then ends the activity, so the caller sees the errors in ScriptState.
				this.ShowErrors(ex.ErrorCollection);
				this.ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
				this.Activity.Terminate();
			}
		}
		#endregion

        #region Properties

        /// <summary>
        /// Read-only; the remittance can be replaced only in the constructor.
        /// </summary>
        public RBaseOnlineLegalPaymentRemittance Remittance
        {
            get
            {
                return this.remittance;
            }
        }

        public bool BanForChangeRemittanceSumm
        {
            get
            {
                return this.banForChangeRemittanceSumm;
            }

            set
            {
                this.banForChangeRemittanceSumm = value;
                this.RaisePropertyChanged("BanForChangeRemittanceSumm");
            }
        }

        /// <summary>
        /// Список валют провайдерской точки назначения
        /// </summary>
        public RProviderAnaliticalIndicationValueCollection PaymentCurrencies
        {
            // Never returns null: the first read creates an empty collection, which
            // LoadPaymentCurrencies later clears and reloads in place.
            get
            {
                if (this.paymentCurrencies == null)
                {
                    this.paymentCurrencies = new RProviderAnaliticalIndicationValueCollection();
                }
                return this.paymentCurrencies;
            }
            set
            {
                this.paymentCurrencies = value;
                this.RaisePropertyChanged("PaymentCurrencies");
            }
        }
        /// <summary>
        /// Built once by looking up each provider value's RefValue in the servicing currency list;
        /// values with no match are skipped. For example, provider values referring to ids 1 and 2,
        /// where only 1 is serviced, give a one-item list.
        /// </summary>
        public RCurrencyCollection PaymentRCurrencies
        {
            get
            {
                if (this.paymentRCurrencies == null)
                {
                    this.paymentRCurrencies = new RCurrencyCollection();
                    foreach (RProviderAnaliticalIndicationValue item in this.PaymentCurrencies)
                    {
                        ICurrency currency = RCurrencyCollection.CurrencyServicingCollection.Find(item.RefValue.Value);
                        if (currency != null)
                        {
                            this.paymentRCurrencies.Add(currency);
                        }
                    }
                }

                return this.paymentRCurrencies;
            }
        }
        /// <summary>
        /// The setter recomputes Currency from the remittance sum currency, not from the new value;
        /// the sum takes SelectedRCurrency only when SaveRemittance runs.
        /// </summary>
        public RCurrency SelectedRCurrency
        {
            get
            {
                return this.selectedRcurrency;
            }
            set
            {
                this.selectedRcurrency = value;
                this.RaisePropertyChanged("SelectedRCurrency");
                this.Currency = this.AvailableCurriencies.FindByID(this.Remittance.Sum.Currency.ID);
                this.RaisePropertyChanged("Currency");
                this.RaisePropertyChanged("IsNotEqualCurrency");      
            }
        }

        /// <summary>
        /// Created once with the service and source point; LoadPaymentCurrencies sets its
        /// destination point before each load.
        /// </summary>
        private RGetProviderCurrenciesListByDestinationPointOfLegalPaymentService PaymentCurrenciesAdapter
        {
            get
            {
                if (this.paymentCurrenciesAdapter == null)
                {
                    this.paymentCurrenciesAdapter = new RGetProviderCurrenciesListByDestinationPointOfLegalPaymentService(this.Service, this.SourcePointOfServiceFullInfo);
                }
                return this.paymentCurrenciesAdapter;
            }
        }

        /// <summary>
        /// Клиент плательщика
        /// </summary>
        public RHistoricalClient PayerClient
        {
            get
            {
                return this.Remittance.Payer.Client;
            }
        }

        /// <summary>
        /// Клиент получателя
        /// </summary>
        public RHistoricalClient RecipientClient
        {
            // Only pay-out services fall back to the remittance's recipient client, and only once;
            // in other services the getter returns whatever the setter last stored, possibly null.
            get
            {
                if (IsPayOutService)
                {
                    if (this.recipientClient == null)
                    {
                        this.recipientClient = this.Remittance.Recipient.Client;
                    }
                }
                return recipientClient;
            }
            set 
            {
                this.recipientClient = value;
                this.RaisePropertyChanged("RecipientClient");
            }
        }

        /// <summary>
        /// Выбранный документ клиента получателя
        /// </summary>
        public RHistoricalClientIdentDoc RecipientClientDocument
        {
            // Pay-out services only; outside them the getter returns null and the setter is
            // ignored. It shares SelectedClientIdentDoc with PayerClientDocument, which uses it in
            // pay-in services.
            get
            {
                RHistoricalClientIdentDoc selectedDoc = null;

                if (IsPayOutService)
                {
                    selectedDoc = this.Remittance.ClientSourceDoc.SelectedClientIdentDoc;
                }
                return selectedDoc;
            }
            set
            {
                if (IsPayOutService)
                {
                    this.Remittance.ClientSourceDoc.SelectedClientIdentDoc = value;
                    this.RaisePropertyChanged("RecipientClientDocument");
                }
            }
        }

        /// <summary>
        /// Точка получателя
        /// </summary>
        public RPointOfService RecipientPoint
        {
            // Without an expected destination, the recipient's point is returned. If that point is
            // not loaded, it is first reloaded by code and provider system and replaces the object
            // stored on the remittance. With an expected destination, the full info of that point
            // is returned instead.
            get
            {
                RPointOfService recipientPoint = null;

                if (!this.HasExpectedDestinationPointOfService)
                {
                    if (this.Remittance.Recipient.PointOfService != null && !this.Remittance.Recipient.PointOfService.IsLoad)
                    {
                        this.Remittance.Recipient.PointOfService = RPointOfService.GetPointOfService(this.Remittance.Recipient.PointOfService.Code, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(this.Service.ProviderSysName));
                    }
                    recipientPoint = this.Remittance.Recipient.PointOfService;
                }
                else
                {
                    recipientPoint = this.ExpectedDestinationPointOfServiceFullInfo;
                }

                return recipientPoint;
            }

            // With an expected destination the value goes to SupposedDischargePointOfService,
            // while the getter reads ExpectedDestinationPointOfServiceFullInfo, so reading the
            // property back may not return the assigned object.
            set
            {
                // Запоминаем текущую точку получателя перед сменой, чтобы опеределить была ли она изменена.
                RPointOfService currentRecipientPoint = this.RecipientPoint;

                if (!this.HasExpectedDestinationPointOfService)
                {
                    this.Remittance.Recipient.PointOfService = value;
                }
                else
                {
                    this.Remittance.SupposedDischargePointOfService = value;
                }

                // Clears the cached recipient point info so that it is recomputed for the new
                // point.
                this.RecipientPointOfServiceFullInfo = null;

                // Reads the point back through the getter; when it is null, currencies are not
                // reloaded and no change notifications are raised.
                if (this.RecipientPoint != null)
                {
                    this.LoadPaymentCurrencies();
                    this.RaisePropertyChanged("RecipientPoint");
                    this.RaisePropertyChanged("KindOfPayments");
                    // The first assignment, when there was no previous point, keeps the current
                    // kind of payment; the comparison is by reference, so a reloaded object for
                    // the same point also counts as a change.
                    if (currentRecipientPoint != null && currentRecipientPoint != this.RecipientPoint)
                    {
                        // Меняем вид платежа, если поменялась точка
                        RKindOfLegalPayment newKindOfPayment = null;
                        // A point with no kinds of payment sets the selection to null, which marks
                        // it as not correct and stops the getter from restoring it from the
                        // remittance.
                        if (KindOfPayments.Count > 0)
                        {
                            newKindOfPayment = KindOfPayments[0] as RKindOfLegalPayment;
                        }
                        this.SelectedKindOfPayment = newKindOfPayment;
                    }
                }
            }
        }
        /// <summary>
        /// Список видов платежа для точки получателя (TypeTypicalPaymentList)
        /// </summary>
        public RKindOfLegalPaymentCollection KindOfPayments
        {
            get
            {
                // Requires a non-null RecipientPoint; callers such as the constructor and the
                // setter check for that before reading.
                return this.RecipientPoint.KindOfPaymentList;
            }
        }

        /// <summary>
        /// Becomes false once a null kind is chosen, so that the getter does not restore the old
        /// kind from the remittance afterwards.
        /// </summary>
        bool isCorrectKindOfPayment = true;
        public RKindOfLegalPayment SelectedKindOfPayment
        {
            get
            {
                // Lazily resolved from the remittance's stored kind, matched among the recipient
                // point's kinds by typical kind of payment.
                if (this.selectedKindOfPayment == null && this.Remittance.LegalPayment.KindOfPayment != null && this.isCorrectKindOfPayment)
                {
                    selectedKindOfPayment = this.KindOfPayments.FindByTypicalKindOfPaymentID(this.Remittance.LegalPayment.KindOfPayment) as RKindOfLegalPayment;
                }

                return this.selectedKindOfPayment;
            }

            // A non-null kind writes its typical kind and its template for the creation date into
            // the payment; a null kind leaves the payment's kind and template as they were.
            set
            {
                RKindOfLegalPayment oldKindOfPayment = this.selectedKindOfPayment;
                this.selectedKindOfPayment = value;
                if (this.selectedKindOfPayment != null)
                {
                    this.Remittance.LegalPayment.KindOfPayment = this.selectedKindOfPayment.TypicalKindOfPayment;
                    this.Remittance.LegalPayment.Template = this.selectedKindOfPayment.Templates.GetTemplateForDate(Remittance.CreateDate);
                    this.isCorrectKindOfPayment = true;
                }
                else
                {
                    this.isCorrectKindOfPayment = false;
                }

                // A missing kind counts as template id 0. For example, going from a kind with
                // template 10 to another with template 10 keeps the parameters, while going to one
                // with template 12 rebuilds them.
                decimal newTemplateId = this.selectedKindOfPayment == null ? 0 : this.selectedKindOfPayment.Templates.TemplateId;
                decimal oldTemplateId = oldKindOfPayment == null ? 0 : oldKindOfPayment.Templates.TemplateId;

                if (newTemplateId != oldTemplateId)
                {
                    // Cleared and announced first so that bound views drop the old parameter list
                    // before it is changed.
                    this.paymentParameters = null;
                    this.RaisePropertyChanged("PaymentParameters");
                    RProviderLegalPaymentParameterCollection paymentParameterDelete = new RProviderLegalPaymentParameterCollection(this.Remittance.LegalPayment);
                    bool notDelete;
                    // Stored parameters are only marked Deleted. New, unsaved ones are collected
                    // and removed after the loop, so the collection being enumerated is not
                    // changed during the loop.
                    foreach (RProviderLegalPaymentParameter parameter in this.Remittance.LegalPayment.Parameters)
                    {
                        notDelete = true;
                        // когда создание свободного перевода и заполнены параметры, не удаляем их
                        if (this.IsFreePaymentSendService 
                            && !string.IsNullOrEmpty(parameter.Value) 
                            && !parameter.Deleted
                            && this.Remittance.LegalPayment.Template.Parameters.FindByCode(parameter.Name) != null)
                        {
                            notDelete = false;
                        }
                        if (notDelete)
                        {
                            if (!parameter.New)
                            {
                                parameter.Deleted = true;
                            }
                            else
                            {
                                paymentParameterDelete.Add(parameter);
                            }
                        }
                    }
                    foreach (RProviderLegalPaymentParameter parameter in paymentParameterDelete)
                    {
                        this.Remittance.LegalPayment.Parameters.Remove(parameter);
                    }
                    // Points the bound list back at the payment's collection, which now holds the
                    // kept and deleted-marked parameters.
                    this.paymentParameters = this.Remittance.LegalPayment.Parameters;
                }
                // Both notifications are raised even when the template did not change.
                this.RaisePropertyChanged("SelectedKindOfPayment");
                this.RaisePropertyChanged("PaymentParameters");

            }
        }

        /// <summary>
        /// Список параметров платежа
        /// </summary>
        public RProviderLegalPaymentParameterCollection PaymentParameters
        {
            get
            {
                    // May be null between the reset and reassignment in SelectedKindOfPayment;
                    // bindings receive the final value through the later notification.
                    return this.paymentParameters;
            }
            set
            {
                this.paymentParameters = value;
                this.RaisePropertyChanged("PaymentParameters");
            }
        }

        public RHistoricalClientIdentDoc PayerClientDocument
        {

            // Pay-in services use the document chosen on the source document. Other services show
            // the payer's first active identity document, or null when there is none.
            get
            {
                RHistoricalClientIdentDoc selectedClientDoc = null;

                if (IsPayInService)
                {
                    selectedClientDoc = this.Remittance.ClientSourceDoc.SelectedClientIdentDoc;
                }
                else if(this.Remittance.Payer.Client.ActiveIdentDocs != null && this.Remittance.Payer.Client.ActiveIdentDocs.Count > 0)
                {
                    selectedClientDoc = this.Remittance.Payer.Client.ActiveIdentDocs[0];
                }

                return selectedClientDoc;
            }

            set
            {
                // Only pay-in services store the payer's document; elsewhere the setter does
                // nothing.
                if (IsPayInService)
                {
                    this.Remittance.ClientSourceDoc.SelectedClientIdentDoc = value;
                    this.RaisePropertyChanged("PayerClientDocument");

                }
            }
        }

		/// <summary>
		/// Задний рабочий поток, выполняющий расчеты
		/// </summary>
		private System.ComponentModel.BackgroundWorker BackgroundCalculateWorker
		{
			// DoWork runs Calculate off the UI thread and RunWorkerCompleted finishes the action;
			// cancellation is off, so a calculation that has started always runs to the end.
			get
			{
                if (this.backgroundCalculateWorker == null)
                {
                    this.backgroundCalculateWorker = new System.ComponentModel.BackgroundWorker();
                    this.backgroundCalculateWorker.DoWork += new DoWorkEventHandler(backgroundCalculateWorker_DoWork);
                    this.backgroundCalculateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundCalculateWorker_RunWorkerCompleted);
                    this.backgroundCalculateWorker.WorkerSupportsCancellation = false;
                }
                return this.backgroundCalculateWorker;
			}
		}

		public bool IsOpenDestinationPointsOfServicesChooser
		{
			get
			{
				return this.isOpenDestinationPointsOfServicesChooser;
			}
			set
			{
				this.isOpenDestinationPointsOfServicesChooser = value;
				this.RaisePropertyChanged("IsOpenDestinationPointsOfServicesChooser");
			}
		}

		public bool IsOpenRegistrInProviderAdditionInformation
		{
			get
			{
				return this.isOpenRegistrInProviderAdditionInformation;
			}
			set
			{
				this.isOpenRegistrInProviderAdditionInformation = value;
				this.RaisePropertyChanged("IsOpenRegistrInProviderAdditionInformation");
			}
		}

		/// <summary>
		/// Возвращает отфильтрованный список точек обслуживания в соответствии с фильтровым текстом.
		/// </summary>
		public RPointOfServiceCollection CurrentPointsOfServiceView
		{
			// Matching is a case-insensitive substring test on Name after ToUpper. For example,
			// the filter "cen" matches "Central office". An empty filter returns the loaded
			// collection itself; any other filter returns a new collection.
			get
			{
				RPointOfServiceCollection pointsOfService = this.DestinationPointsOfService;
					
				if (this.DestinationPointsOfServiceFilterString != string.Empty)
				{
					string search = this.DestinationPointsOfServiceFilterString.ToUpper();

					IEnumerable<RPointOfService> filteringResult = pointsOfService.Where(entry => !(entry.Name.ToUpper().IndexOf(search) == -1));
					RPointOfServiceCollection result = new RPointOfServiceCollection(filteringResult);

					return result;
				}
				else
				{
					return pointsOfService;
				}
			}
		}
		
		/// <summary>
		/// Возвращает или устанавливает фильтровую строку для отображения точек обслуживания.
		/// </summary>
		public string DestinationPointsOfServiceFilterString
		{
			// Null is turned into an empty string, so CurrentPointsOfServiceView can compare the
			// filter against string.Empty safely.
			get
			{
				if (this.destinationPointsOfServiceFilterString == null)
					this.destinationPointsOfServiceFilterString = string.Empty;

				return this.destinationPointsOfServiceFilterString;
			}
			set
			{
				// CurrentPointsOfServiceView is also raised because the filtered list depends on
				// this value.
				this.destinationPointsOfServiceFilterString = value;
				this.RaisePropertyChanged("DestinationPointsOfServiceFilterString");
				this.RaisePropertyChanged("CurrentPointsOfServiceView");
			}
		}

		/// <summary>
		/// Возвращает или устанавливает выбранный в данный момент элемент в списке точек обслуживания
		/// </summary>
		public RPointOfService SelectedPointOfService
		{
			get
			{
				return this.selectedPointOfService;
			}
			set
			{
				this.selectedPointOfService = value;
				this.RaisePropertyChanged("SelectedPointOfService");
			}
		}

		/// <summary>
		/// Never returns null; LoadDestinationPoints clears and refills this same instance.
		/// </summary>
		public RPointOfServiceCollection DestinationPointsOfService
		{
			get
			{
				if (this.destinationPointsOfService == null)
					this.destinationPointsOfService = new RPointOfServiceCollection();

				return this.destinationPointsOfService;
			}
			set
			{
				this.destinationPointsOfService = value;
				this.RaisePropertyChanged("DestinationPointsOfService");
			}
		}
        
        public bool RecipientParametersIsReadOnly
        {
            get
            {
                // && binds first: (IsReadOnly && not edit mode) || pay-out. Inspector mode and
                // every pay-out service are read-only; edit mode and create mode are editable
                // unless the service is a pay-out.
                return IsReadOnly && WorkingMode != WorkingModeTypes.EditMode || IsPayOutService;
            }
        }

        /// <summary>
        /// Является услугой создания платежа со свободным выбором точки выплаты
        /// </summary>
        public bool IsFreePaymentSendService
        {
            get
            {
                // An exact, case-sensitive comparison of the service id.
                return Service.ServiceId == "FreePaymentSend";
            }
        }

        public RProviderAnaliticalIndicationValue Currency
        {
            get
            {
                return this.currency;
            }
            set
            {
                this.currency = value;
                this.RaisePropertyChanged("Currency");
            }
        }

        /// <summary>
        /// Необходимо переопределить, точка назначения в этой работы указывается в в платеже
        /// </summary>
        public override RPointOfService DestinationPointOfServiceFullInfo
        {
            // The destination of this form is always the recipient point, so the base full-info
            // property is redirected to RecipientPoint.
            get { return this.RecipientPoint; }
        }

        /// <summary>
        /// Исходные данные для установки атрибутов контрола выбора точки выплаты
        /// Значение NULL, если не используется селектор атрибутов точки выплаты
        /// </summary>
        public RDestinationPointSelectorInputData LegalDestinationSelectorInputData
        {
            // Only the free payment send service gets selector input data; every other service
            // gets null, which the comment above ties to the selector not being used.
            get
            {
                if (IsFreePaymentSendService)
                {
                    return DestinationSelectorInputData;
                }
                return null;
            }
        }

        /// <summary>
        /// Доступность точки выплаты для редактирования
        /// </summary>
        public bool IsReadOnlyDestinationPointOfService
        {
            get
            {
                // Always true in create mode, so the destination can be changed only in edit mode
                // for a service that is not a pay-out and without the activity's ban.
                return RecipientParametersIsReadOnly || WorkingMode == WorkingModeTypes.CreateMode || this.BanForChangingDestinationPointOfService;
            }
        }

        public bool PayerClientIsReadOnly
        {
            get
            {
                // True once the source document carries a client with a non-zero id; a source
                // document whose Client is null cannot be checked here.
                bool retVal = this.remittance.ClientSourceDoc != null && this.remittance.ClientSourceDoc.Client.ClientId != 0;
                
                return retVal;
            }
        }

        public bool IsNotEqualCurrency
        {
            get
            {
                // A reference comparison. Reading this property has a side effect: whenever the
                // currencies are not different, including when PayingInCurrency is null, it
                // switches IsDualCurrencyRemittance off.
                bool retVal = this.PayingInCurrency != null && this.PayingInCurrency != this.SelectedRCurrency;
                if (!retVal)
                {
                    IsDualCurrencyRemittance = false;
                }
                return retVal;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Records why the form was closed before the base handling: USER_BREAK in create mode,
        /// USER_CANCEL in edit mode, and no error in inspector mode.
        /// </summary>
        protected override void OnCloseCommand()
        {
            if (WorkingMode == WorkingModeTypes.CreateMode)
            {
                this.ScriptState.AddError("USER_BREAK", "");
            }
            else if (WorkingMode == WorkingModeTypes.EditMode)
            {
                this.ScriptState.AddError("USER_CANCEL", "");
            }
            base.OnCloseCommand();
        }

        private void MakeCalculate()
        {
            // A request made while a calculation is still running is ignored rather than queued.
            if (!this.BackgroundCalculateWorker.IsBusy)
            {
                this.BackgroundCalculateWorker.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Сохранение платежа
        /// </summary>
        /// <param name="pConnection"></param>
        private void SaveRemittance(IRSaveProvider pConnection)
        {
            // In edit mode, an unchanged remittance is refused, so calculating an unedited payment
            // ends with that error shown.
            if (this.WorkingMode == WorkingModeTypes.EditMode && this.Remittance.NeedToSave == false)
            {
                throw new RGeneralException("Параметры платежа не были изменены, редактирование не выполнялось!");
            }
            // Saves when there are pending changes or no completed calculation yet, copying
            // SelectedRCurrency into the sum first; any failure is wrapped as an RGeneralException
            // carrying the full exception text.
            if (this.Remittance.NeedToSave || !this.IsCalculated)
            {
                try
                {
                    this.Remittance.Sum.Currency = this.SelectedRCurrency;
                    Remittance.Save(pConnection);
                }
                catch (Exception ex)
                {
                    throw new RGeneralException(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Регистрация платежа в провайдере
        /// </summary>
        /// <param name="pConnection"></param>
        private void RegistrRemittanceInProvider(IRSaveProvider pConnection)
        {
            // Tries the unconditional forwarding interface first and the conditional one second; a
            // remittance that implements neither throws. RGeneralException errors are rewrapped
            // with their own collection and any other exception by its text.
            RErrorCollection errorManager = new RErrorCollection();

            try
            {
                // Регистрация отправки
                IUnconditionalForwardingOnlineRemittance unconditionalForwardingRemittance = this.Remittance as IUnconditionalForwardingOnlineRemittance;
                if (unconditionalForwardingRemittance != null)
                {
                    unconditionalForwardingRemittance.RegisterInProvider(pConnection, ScriptState, 0);
                }
                else
                {
                    IConditionalForwardingOnlineRemittance conditionalForwardingRemittance = this.Remittance as IConditionalForwardingOnlineRemittance;
                    if (conditionalForwardingRemittance != null)
                    {
                        conditionalForwardingRemittance.RegisterInProvider(pConnection, ScriptState, 0, null);
                    }
                    else
                    {
                        throw new RGeneralException("Класс " + this.Remittance + " не поддерживает реализацию метода RegisterInProvider");
                    }
                }
            }
            catch (RGeneralException ex)
            {
                throw new RGeneralException(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                throw new RGeneralException(ex.ToString());
            }
        }

        private void RegistrDischargeInProvider(IRSaveProvider pConnection, IRegisterDischargeAddOnlineRemittance pAddDischargeInterface)
        {
            RErrorCollection errorManager = new RErrorCollection();

            try
            {
                // Registers the discharge with the current point of service as the place of
                // payout, using the same error wrapping as provider registration.
                pAddDischargeInterface.RegisterDischargeAddInProvider(pConnection, ScriptState, this.CurrentPointOfService);
            }
            catch (RGeneralException ex)
            {
                throw new RGeneralException(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                throw new RGeneralException(ex.ToString());
            }
        }

        private void Calculate()
        {
            bool showErrors = false;
            // Reset first, so any failure path leaves it false for the completion handler and the
            // final check.
            this.CalculateIsOk = false;

            try
            {
                // Получим соединение
                using (IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    RErrorCollection warningErrors = new RErrorCollection();

                    // Locking the pooled connection keeps other users of the same provider object
                    // out for the whole transaction.
                    lock (connection)
                    {
                        try
                        {
                            // Form validation runs before the transaction starts, so invalid input
                            // fails without opening a transaction.
                            Validate();

                            connection.BeginTransaction(this.ScriptState);

                            // Cleared for the duration, so Accept stays unavailable until this
                            // pass ends.
                            this.IsCalculated = false;
                            this.Remittance.NeedUserValidate = false;
                            this.SaveRemittance(connection);

                            // Выполним предварительный расчет
                            try
                            {
                                // In the first provider-side validation, warnings are ignored and
                                // not collected; only real errors abort.
                                this.Remittance.Validate(connection);
                            }
                            catch (RGeneralException ex)
                            {
                                if (!ex.ErrorCollection.ContainsOnlyWarnings)
                                {
                                    throw new RGeneralException(ex.ErrorCollection);
                                }
                            }

                            // Если оплата внесением, то регистрируем платеж в системе провайдера
                            if (IsPayInService && (WorkingMode == WorkingModeTypes.CreateMode))
                            {
                                RegistrRemittanceInProvider(connection);

                                this.Remittance.NeedUserValidate = false;
                                this.Remittance.IsSaveAlreadyCalled = false;

                                if (IsDualCurrencyRemittance)
                                {
                                    if (!(this.Remittance.Sum.Amount > 0))
                                    {
                                        warningErrors.Add(new RGeneralException("Для бивалютного платежа не удалось рассчитать сумму в валюте выплаты"));
                                    }

                                    if (!(ClientSum.Amount > 0))
                                    {
                                        warningErrors.Add(new RGeneralException("Для бивалютного платежа не удалось рассчитать сумму в валюте внесения"));
                                    }

                                    if (!warningErrors.IsEmpty)
                                    {
                                        throw new RGeneralException(warningErrors);
                                    }
                                }

                                // The remittance's binary data is loaded after registration, and
                                // the remittance is saved again to keep what the provider
                                // returned.
                                this.BinaryData.LoadData((RBaseOnlineRemittance)this.Remittance);
                                this.SaveRemittance(connection);
                            }
                            else if (IsPayOutService
                                && (
                                    this.IsRealPayOutService
                                    || this.IsDualCurrencyRemittance
                                   )
                                && WorkingMode == WorkingModeTypes.CreateMode)
                            {
                                // A remittance that does not implement the discharge interface
                                // skips provider registration silently.
                                IRegisterDischargeAddOnlineRemittance dischargeInterface = this.Remittance as IRegisterDischargeAddOnlineRemittance;
                                if (dischargeInterface != null)
                                {
                                    RegistrDischargeInProvider(connection, dischargeInterface);

                                    this.Remittance.NeedUserValidate = false;
                                    this.Remittance.IsSaveAlreadyCalled = false;
                                    this.SaveRemittance(connection);
                                }

                            }
                            else if (IsPayInService && (WorkingMode == WorkingModeTypes.EditMode))
                            {
                                // Edit-mode pay-in sends the change to the provider with an empty
                                // comment.
                                string modifyComment = string.Empty;
                                ((RBaseOnlineRemittance)Remittance).ModifyInProvider(connection, this.ScriptState.User, modifyComment);
                            }

                            // Existing entries for the document are rolled back before new ones
                            // are made, so calculating again does not double them. This first pass
                            // passes false to MakeAccountingTransactions, and its warnings are
                            // kept.
                            if (WorkingMode == WorkingModeTypes.CreateMode)
                            {
                                // Выполним откат текущих проводок платежа (вдруг повторно проводятся)
                                try
                                {
                                    this.RollBackAccountingTransaction(connection, this.ScriptState, this.ScriptState.OperationDocuments[0]);

                                    // Выполним проводки
                                    this.MakeAccountingTransactions(connection, false, this.ScriptState, this.ScriptState.OperationDocuments[0]);

                                    // Выполним начисление комиссии
                                    this.CalculateAndSaveBankPayerFee(connection);
                                }
                                catch (RGeneralException ex)
                                {
                                    if (!ex.ErrorCollection.ContainsOnlyWarnings)
                                    {
                                        throw new RGeneralException(ex.ErrorCollection);
                                    }
                                    else
                                    {
                                        warningErrors.AddRange(ex.ErrorCollection);
                                    }
                                }
                            }

                            // Повторно выполним предварительный расчет, чтобы проверить, корретно ли завершились
                            // выполнены проводки
                            try
                            {
                                // The second validation checks the result after the entries; this
                                // time warnings are collected.
                                this.Remittance.Validate(connection);
                            }
                            catch (RGeneralException ex)
                            {
                                if (!ex.ErrorCollection.ContainsOnlyWarnings)
                                {
                                    throw new RGeneralException(ex.ErrorCollection);
                                }
                                else
                                {
                                    warningErrors.AddRange(ex.ErrorCollection);
                                }
                            }

                            // Any collected warning aborts the pass, which rolls back everything,
                            // including provider registration done in this transaction.
                            if (!warningErrors.IsEmpty) //если есть ошибки
                            {
                                throw new RGeneralException(warningErrors);
                            }

                            connection.Commit();

                            this.CalculateIsOk = true;
                        }
                        catch (RGeneralException ex)
                        {
                            // Rolls back only when a transaction is still active, then rethrows
                            // with the same errors to the outer catch.
                            if (connection.IsTransactionActive)
                            {
                                connection.Rollback();
                            }

                            throw new RGeneralException(ex.ErrorCollection);
                        }
                        catch (Exception ex)
                        {
                            if (connection.IsTransactionActive)
                            {
                                connection.Rollback();
                            }

                            throw new RGeneralException(ex.ToString());
                        }
                    }
                }
            }
            catch (RGeneralException ex)
            {
                // The result of ShowErrors decides whether the second pass below runs; in create
                // mode the shown entries and sums are cleared.
                showErrors = this.ShowErrors(ex.ErrorCollection);
                if (this.WorkingMode == WorkingModeTypes.CreateMode)
                {
                    this.AccountingTransactionCollection.Clear();
                    this.AccountingSumOrFactorCollection.Clear();
                }
            }

            // The second pass saves the remittance and binary data, then remakes the entries with
            // true passed to MakeAccountingTransactions. Warnings are ignored here, form
            // validation and provider registration are not repeated, and it sets CalculateIsOk on
            // commit.
            if (showErrors)
            {
                // Получим соединение
                using (IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (connection)
                    {
                        try
                        {
                            connection.BeginTransaction(this.ScriptState);

                            try
                            {
                                this.Remittance.NeedUserValidate = false;
                                this.Remittance.Save(connection);
                                this.BinaryData.Save(connection);
                            }
                            catch (Exception ex)
                            {
                                throw new RGeneralException(ex.ToString());
                            }

                            if (this.WorkingMode == WorkingModeTypes.CreateMode)
                            {
                                try
                                {
                                    // Выполним откат текущих проводок платежа (вдруг повторно проводятся)
                                    this.RollBackAccountingTransaction(connection, this.ScriptState, this.ScriptState.OperationDocuments[0]);

                                    // Выполним проводки
                                    this.MakeAccountingTransactions(connection, true, this.ScriptState, this.ScriptState.OperationDocuments[0]);

                                    // Выполним начисление комиссии
                                    this.CalculateAndSaveBankPayerFee(connection);
                                }
                                catch (RGeneralException ex)
                                {
                                    if (!ex.ErrorCollection.ContainsOnlyWarnings)
                                    {
                                        if (connection.IsTransactionActive)
                                        {
                                            connection.Rollback();
                                        }

                                        throw new RGeneralException(ex.ErrorCollection);
                                    }
                                }
                            }

                            // Выполним предварительный расчет, чтобы проверить, корретно ли завершились
                            // выполнены проводки
                            try
                            {
                                this.Remittance.Validate(connection);
                            }
                            catch (RGeneralException ex)
                            {
                                if (!ex.ErrorCollection.ContainsOnlyWarnings)
                                {
                                    if (connection.IsTransactionActive)
                                    {
                                        connection.Rollback();
                                    }

                                    throw new RGeneralException(ex.ErrorCollection);
                                }
                            }

                            connection.Commit();

                            this.CalculateIsOk = true;
                        }
                        catch (RGeneralException ex)
                        {
                            if (connection.IsTransactionActive)
                            {
                                connection.Rollback();
                            }

                            // A failed second pass only shows its errors and clears the
                            // create-mode collections; CalculateIsOk stays false.
                            this.ShowErrors(ex.ErrorCollection);
                            if (this.WorkingMode == WorkingModeTypes.CreateMode)
                            {
                                this.AccountingTransactionCollection.Clear();
                                this.AccountingSumOrFactorCollection.Clear();
                            }
                        }
                    }
                }
            }

            // Only create mode with entries present marks the payment as calculated and switches
            // to tab 6. Edit mode never sets IsCalculated here and relies on CalculateIsOk in the
            // completion handler instead.
            if (this.CalculateIsOk && this.WorkingMode == WorkingModeTypes.CreateMode &&
                this.AccountingTransactionCollection.Count > 0)
            {
                this.IsCalculated = true;
                this.TabSelectedIndex = 6;
            }
        }

        /// <summary>
        /// Collects every problem before throwing once, so the user sees all missing fields
        /// together.
        /// </summary>
        private void Validate()
        {
            RErrorCollection errors = new RErrorCollection();

            // Обязательное условие для приема скрипта
            if (this.SelectedRCurrency == null)
            {
                errors.Add(new RGeneralException("Не задана валюта платежа"));
            }
            if (IsDualCurrencyRemittance)
            {
                // The || terms make the check pass when either sum is positive or the recipient
                // point allows a null amount. For example, Sum 0 with ClientSum 100 passes, while
                // both at 0 fails unless the point allows a null amount.
                if (!(this.Remittance.Sum != null && (this.Remittance.Sum.Amount > 0) 
                    || (this.ClientSum != null && (this.ClientSum.Amount > 0))
                    || RBaseOnlineRemittance.IsNullableAmountProviderPoint(RecipientPoint != null ? this.RecipientPoint.Code : string.Empty, Service.ProviderSysName)))
                {
                    errors.Add(new RGeneralException("Для бивалютного платежа должна быть задана либо сумма внесения, либо сумма к выдачи"));
                }
            }
            else if ((this.Remittance.Sum == null || !(this.Remittance.Sum.Amount > 0)) && !RBaseOnlineRemittance.IsNullableAmountProviderPoint(RecipientPoint != null ? this.RecipientPoint.Code : string.Empty, Service.ProviderSysName))
            {
                errors.Add(new RGeneralException("Не задана сумма платежа"));
            }
            // Edit mode checks only the edit rules, skipping pay-in currency, cash symbol,
            // documents and description.
            if (this.WorkingMode == WorkingModeTypes.EditMode)
            {
                this.ValidatePayInEdit(errors);
                
            }
            else
            {
                if (IsPayInService)
                {
                    if (PayingInCurrency == null || PayingInCurrency.ID == 0)
                        errors.Add(new RGeneralException("Не выбрана валюта внесения"));
                }
                if (CashSymbol == null)
                {
                    errors.Add(new RGeneralException("Не выбран кассовый символ"));
                }

                if (this.Remittance.ClientSourceDoc != null)
                {
                    if (this.Remittance.ClientSourceDoc.SelectedClientIdentDoc == null ||
                        this.Remittance.ClientSourceDoc.SelectedClientIdentDoc.Type.ID == 0)
                    {
                        // In pay-in services the payer's document is demanded only when a client
                        // was preset; a pay-out service always requires the recipient's document.
                        if (IsPayInService && WorkingMode == WorkingModeTypes.CreateMode)
                        {
                            if (this.PresetClientID != null)
                            {
                                errors.Add(new RGeneralException("Не выбран документ, предъявленный плательщиком"));
                            }
                        }
                        if (IsPayOutService)
                        {
                            errors.Add(new RGeneralException("Не выбран документ, предъявленный получателем"));
                        }
                    }
                }
                // A null or empty description raises this error.
                if (string.IsNullOrEmpty(Remittance.Description))
                {
                    errors.Add(new RGeneralException("Не задано назначение платежа"));
                }
            }

            // The point and kind checks run in every mode.
            if (this.RecipientPoint == null)
            {
                errors.Add(new RGeneralException("Не задана точка зачисления платежа"));
            }
            if (this.SelectedKindOfPayment == null)
            {
                errors.Add(new RGeneralException("Не задан вид платежа"));
            }

            if (!errors.IsEmpty)
            {
                throw new RGeneralException(errors);
            }
        }

        /// <summary>
        /// The edit rules append to the caller's list. Changing the currency away from the original
        /// sum currency is an error, and free payment send services get the destination checks.
        /// </summary>
        private void ValidatePayInEdit(RErrorCollection errors)
        {
            if(this.SelectedRCurrency != null && this.remittance.Sum.Currency.ID != SelectedRCurrency.ID)
            {
                string message = "Исходная валюта платежа (" + this.remittance.Sum.Currency.ShortName + ") отличается от заданной в процессе редактирования (" + (this.SelectedRCurrency == null ? "<Не задана>" : this.SelectedRCurrency.ShortName) + ")";
                errors.Add(new RGeneralException(message));
            }

            if (this.IsFreePaymentSendService)
            {
                if(this.DestinationSelectorInputData.AddressedWorkingMode == RDestinationPointSelectorInputData.AddressedWorkingModeTypes.UnAddressed)
                {
                    // Set before HasDestinationPointOfService is read, so that the check can be
                    // made for the unaddressed region.
                    this.GetHasDestinationPointOfService = true;
                    if (this.HasDestinationPointOfService == false)
                    {
                        errors.Add(new RGeneralException("В выбранном регионе нет доступных точек выплаты"));
                    }
                }
                else if(RecipientPoint == null)
                {
                    errors.Add(new RGeneralException("Не задана точка выплаты"));
                }
                if (this.DestinationSelectorInputData.BanForChangeAgentOnEdit)
                {
                    if (RecipientPoint != null)
                    {
                        // The agent is found by the point code within the provider's external
                        // system; it is compared by code with the agent the payment was loaded
                        // with.
                        RPointOfService recipientPointAgent = RPointOfService.GetAgentByPointCode(this.RecipientPoint.Code, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(Service.ProviderSysName));
                        if (recipientPointAgent == null)
                        {
                            errors.Add(new RGeneralException("Для выбранной точки выплаты (" + this.RecipientPoint.Name + ") не удалось определить агента по регистрации топологии"));
                            // Returns early with the error added; the agent comparison below is
                            // skipped.
                            return;
                        }
                        if (recipientPointAgent != null && this.DestinationAgentPointOfServiceLoadInfo != null && this.DestinationAgentPointOfServiceLoadInfo.Code != recipientPointAgent.Code)
                        {
                            errors.Add(new RGeneralException("Агент изначально заданной точки выплаты (" + this.DestinationAgentPointOfServiceLoadInfo.Name + ") отличается от агента выбранной точки (" + recipientPointAgent.Name + ")"));
                        }
                    }
                }
            }
        }

        private void Accept()
        {
            // Inspector mode accepts at once with no checks.
            if (this.WorkingMode == WorkingModeTypes.InspectorMode)
            {
                this.OkCommand.Execute(null);
            }
            else
            {
                // Any change after the last calculation, or no calculation at all, blocks
                // acceptance until the user calculates again.
                if (this.Remittance.NeedToSave || !this.IsCalculated)
                {
                    this.ShowErrors(new RErrorCollection("TEXT", "Платеж был изменен, выполните перерасчет!"));
                }
                else
                {
                    try
                    {
                        // Validates again before accepting; on success, pay-in services write
                        // PayingInCurrency's id back to the activity when the activity holds that
                        // setting.
                        this.Validate();
                        //Вернем в презентацию
                        if (IsPayInService && ((Activities.UniversalLegalPaymentCreatorActivity)this.Activity).PayInCurrency != null)
                        {
                            ((Activities.UniversalLegalPaymentCreatorActivity)this.Activity).PayInCurrency.Value = this.PayingInCurrency.ID;
                        }
                        this.OkCommand.Execute(null);
                    }
                    catch (RGeneralException ex)
                    {
                        this.ShowErrors(ex.ErrorCollection);
                    }
                }
            }
        }

        private bool CanAccept()
        {
            // Accept is enabled only after a successful create-mode calculation, a load with
            // existing entries, or in inspector mode.
            return this.IsCalculated || this.WorkingMode == WorkingModeTypes.InspectorMode; 
        }

        void backgroundCalculateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // IsLongAction is set on the worker thread before the calculation starts; the
            // completion handler clears it.
            this.IsLongAction = true;
            this.Calculate();

        }

        void backgroundCalculateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.IsLongAction = false;
            // A successful edit-mode calculation accepts at once through OkCommand, without the
            // checks in Accept.
            if (this.CalculateIsOk && this.WorkingMode == WorkingModeTypes.EditMode)
            {
                this.OkCommand.Execute(null);
            }
        }

		/// <summary>
		/// Adds no key bindings, so this form has no keyboard shortcuts of its own.
		/// </summary>
		protected override void OnGetInputCommands(List<KeyBinding> inputCommands)
		{
		}

        private void LoadPaymentCurrencies()
        {
            // Clears and reloads the same collection instance through the adapter pointed at the
            // current recipient point, then drops the derived cache so that PaymentRCurrencies is
            // rebuilt.
            this.PaymentCurrencies.Clear();
            this.PaymentCurrenciesAdapter.DestPointOfService = this.RecipientPoint;
            this.PaymentCurrencies.Adapter = this.PaymentCurrenciesAdapter;
            this.PaymentCurrencies.Load();
            this.paymentRCurrencies = null;
            this.RaisePropertyChanged("PaymentRCurrencies");
            // The sum's currency is chosen only when nothing is selected yet and the provider
            // lists currencies; if the provider does not list it, the selection becomes null.
            if (this.PaymentRCurrencies.Count > 0 && this.SelectedRCurrency == null && this.Remittance.Sum.Currency != null)
            {
                this.SelectedRCurrency = (RCurrency)this.PaymentRCurrencies.Find(this.Remittance.Sum.Currency.ID);
            }
        }

        private void LoadDestinationPoints()
        {
            if (this.destinationPointsOfServiceAdapter == null)
            {
                this.destinationPointsOfServiceAdapter = new RGetByServicePointsOfServiceServiceAdapter(Service.LinkedService);
            }
            // Reloads the points from the linked service on every call.
            this.DestinationPointsOfService.Clear();
            this.DestinationPointsOfService.Adapter = destinationPointsOfServiceAdapter;
            this.DestinationPointsOfService.Load();
        }

        private void FindDestinationPoints()
        {
            // Reloads the list, highlights the current recipient point by code (null if it is not
            // in the list), opens the chooser and clears the filter.
            LoadDestinationPoints();
            if (this.RecipientPoint != null)
            {
                this.SelectedPointOfService = this.DestinationPointsOfService.FindPointByCode(this.RecipientPoint.Code);
            }
            else
            {
                this.SelectedPointOfService = null;
            }
            this.IsOpenDestinationPointsOfServicesChooser = true;
            this.DestinationPointsOfServiceFilterString = string.Empty;
        }

        private bool CanFindDestinationPoints()
        {
            // Finding destination points is always allowed.
            bool retVal = true;

            return retVal;
        }

        private bool CanSetDestinationPoints()
        {
            // Confirming is possible only with a highlighted point.
            return this.SelectedPointOfService != null;
        }

        private void SetDestinationPoints()
        {
            // Goes through the RecipientPoint setter, which reloads currencies and can reset the
            // kind of payment and its parameters.
            this.RecipientPoint = this.SelectedPointOfService;
            this.IsOpenDestinationPointsOfServicesChooser = false;
        }

        private void CloseFindDestinationPoints()
        {
            this.IsOpenDestinationPointsOfServicesChooser = false;
        }

        private void OpenRegistrInProviderAdditionInformation()
        {
            this.IsOpenRegistrInProviderAdditionInformation = true;
        }

        private void CloseRegistrInProviderAdditionInformation()
        {
            this.IsOpenRegistrInProviderAdditionInformation = false;
        }
        #endregion

        #region Commands

        /// <summary>
        /// Команда - расчитать
        /// </summary>
        public ICommand CalculateCommand
        {
            get
            {
                // Each read of a command property returns a new RDelegateCommand; this one has no
                // can-execute check, and MakeCalculate drops requests while the worker is busy.
                return new RDelegateCommand(() =>
                    {
                        this.MakeCalculate();
                    }

                    );
            }
        }

        /// <summary>
        /// Команда - принять
        /// </summary>
        public ICommand AcceptCommand
        {
            get
            {
                // Availability follows CanAccept, which in turn depends on IsCalculated and the
                // working mode.
                return new RDelegateCommand(() =>
                    {
                        this.Accept();
                    },
                    () =>
                    {
                        return this.CanAccept();
                    }
                    );
            }
        }

        /// <summary>
        /// Команда - найти точки выплаты
        /// </summary>
        public ICommand FindDestinationPointsCommand
        {
            get
            {
                // Always enabled, since CanFindDestinationPoints returns true.
                return new RDelegateCommand(() =>
                    {
                        this.FindDestinationPoints();
                    },
                    () =>
                    {
                        return this.CanFindDestinationPoints();
                    }
                    );
            }
        }

        /// <summary>
        /// Команда - подтвержддение точки выплаты
        /// </summary>
        public ICommand SetDestinationPointsCommand
        {
            get
            {
                // Enabled only while a point is highlighted in the chooser.
                return new RDelegateCommand(() =>
                    {
                        this.SetDestinationPoints();
                    },
                    () =>
                    {
                        return this.CanSetDestinationPoints();
                    }
                    );
            }
        }

        /// <summary>
        /// Команда - закрыть диалог выбора точки выплаты
        /// </summary>
        public ICommand CloseFindDestinationPointsCommand
        {
            get
            {
                // Closes the chooser without changing the recipient point.
                return new RDelegateCommand(() =>
                    {
                        this.CloseFindDestinationPoints();
                    }
                    );
            }
        }

        /// <summary>
        /// Команда - развернуть\свернуть дополнительную информацию при регистрации
        /// </summary>
        public ICommand OpenRegistrInProviderAdditionInformationCommand
        {
            get
            {
                // Only opens the additional registration information panel; the close command sets
                // the same flag back to false.
                return new RDelegateCommand(() =>
                    {
                        this.OpenRegistrInProviderAdditionInformation();
                    }
                    );
            }
        }

        /// <summary>
        /// Команда - закрыть дополнительную информацию при регистрации
        /// </summary>
        public ICommand CloseRegistrInProviderAdditionInformationCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    this.CloseRegistrInProviderAdditionInformation();
                }
                );
            }
        }
        #endregion
	}
}
