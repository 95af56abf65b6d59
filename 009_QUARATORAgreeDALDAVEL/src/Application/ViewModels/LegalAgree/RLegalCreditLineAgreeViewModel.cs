/*
 * These view models cover legal-entity agreements: a credit line, an MBK credit line, a tranche
 * credit line, an MBK tranche and a bank cell rental. Each one hides the client-organisation group
 * and overrides the client button in the same way. FindClient raises the busy flag and starts a
 * typical bank operation with opActiviti_Terminated as its callback. That handler writes a nonzero
 * result into AgreeVM.OwnerID and clears the flag. The MBK line model manages the agreement's
 * collection of disbursement payment templates: it creates new ones prefilled from the agreement
 * and marks deleted ones with a flag. The MBK tranche model builds one list from the tranche's own
 * template plus copies of the main agreement's templates.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Contragent.RWS;
using QUARATOR.Core;
using QUARATOR.Core.Expressions;
using QUARATOR.Core.Query;
using QUARATOR.ReportGeneration;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels.LegalAgree
{
    /// <summary>
    /// Модель представления корпоративного договора об открытии кредитной линии
    /// </summary>
    public class RLegalCreditLineAgreeViewModel : RCreditAgreeViewModel
    {
        /// <summary>
        /// The agreement is passed unchanged to the credit agreement base view model.
        /// </summary>
        public RLegalCreditLineAgreeViewModel(IActivity activity, RCreditLineAgree agree) : base(activity, agree) { }

        /// <summary>
        /// Видимость группы с организацией
        /// </summary>
        public virtual bool IsShowClientOrganisation
        {
            // A constant false keeps the organisation group hidden for this agreement, whatever
            // the client is.
            get { return false; }
        }

        /// <summary>
        /// Обработка нажатия кнопки в реквизитах клиента
        /// </summary>
        /// <param name="param"></param>
        protected override void FindClient(object param)
        {
            try
            {
                // The busy flag is raised before anything can fail, and one of two places clears
                // it: the catch block below or opActiviti_Terminated once the operation ends.
                IsLongAction = true;
                LongActionText = "Выбор/Создание/Просмотр клиента по договору";
                // The list stays empty, so the operation starts without any preset input values.
                RNamedNullableValueList namedValues = new RNamedNullableValueList();
                // The operation is looked up by its system name in the global system preferences,
                // so each of these view models starts the same client operation.
                ITypicalOperation ocTypicalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.IncaseOfPaymentContractClientDefined);
                // The handler goes in as the completion callback, and AgreeVM.OwnerID is only
                // updated when it runs.
                OperationEngineHelper.StartBankOperation(ocTypicalOperation, namedValues, opActiviti_Terminated);
            }
            catch (Exception ex)
            {
                // If the lookup or the start throws, the callback never fires, so the flag must be
                // reset here or the view stays busy.
                IsLongAction = false;
                ShowErrors(ex);
            }
        }

        /// <summary>
        /// Обработчик события завершения бан.операции
        /// </summary>
        /// <param name="sender"></param>
        protected override void opActiviti_Terminated(IActivity sender)
        {
            // The handler detaches itself first, so a later Terminated from the same activity does
            // not run it again.
            sender.Terminated -= opActiviti_Terminated;
            // The result must be a bank operation result whose value converts to a nonzero
            // decimal. For example, a value of 15 sets OwnerID to 15, while 0 or null converts to
            // 0 and leaves the current owner in place.
            if (sender.Result.ResultObject is QUARATOR.Business.BankOperation.IBankOperationResult operationResult && Convert.ToDecimal(operationResult.Value) != 0)
            {
                this.AgreeVM.OwnerID = Convert.ToDecimal(operationResult.Value);
            }
            // The flag is cleared on every path, including a cancelled operation or one with no
            // usable result.
            IsLongAction = false;
        }

    }

    /// <summary>
    /// Модель представления корпоративного договора об открытии кредитной линии с МБК
    /// </summary>
    public class RLegalCreditLineMBKAgreeViewModel : RCreditAgreeViewModel
    {
        /// <summary>
        /// The agreement must be an MBK credit line agreement, and the payment template commands
        /// cast AgreeVM back to that type.
        /// </summary>
        public RLegalCreditLineMBKAgreeViewModel(IActivity activity, RLegalCreditLineMBKAgree agree) : base(activity, agree) { }

        /// <summary>
        /// Видимость группы с организацией
        /// </summary>
        public virtual bool IsShowClientOrganisation
        {
            // Hidden for the same reason as in the plain credit line view model.
            get { return false; }
        }

        /// <summary>
        /// Видимость платежных реквизитов выдачи МБК
        /// </summary>
        public System.Windows.Visibility IsVisiblePaymentsTemplateTab
        {
            // This model shows the disbursement templates tab; the MBK tranche view model reverses
            // both tab visibilities.
            get { return System.Windows.Visibility.Visible; }
        }

        /// <summary>
        /// Видимость платежных реквизитов сделки
        /// </summary>
        public System.Windows.Visibility IsVisiblePaymentDetailsTab
        {
            // The deal payment details tab is collapsed here, because the templates tab replaces
            // it for this agreement type.
            get { return System.Windows.Visibility.Collapsed; }
        }
        /// <summary>
        /// Holds the row selected in the payment templates grid; the delete command and the edit
        /// flag both read it.
        /// </summary>
        private QUARATOR.Business.PaymentTemplate.IRetailPaymentTemplate _selectedPaymentTemplate;
        public QUARATOR.Business.PaymentTemplate.IRetailPaymentTemplate SelectedPaymentTemplate
        {
            get { return _selectedPaymentTemplate; }
            set
            {
                // Notifications fire only when the reference changes. IsEnableEditPaymentTemplate
                // is also raised because it depends on this selection.
                if (value != _selectedPaymentTemplate)
                {
                    _selectedPaymentTemplate = value;
                    this.NotifyPropertyChanged(() => this.SelectedPaymentTemplate);
                    this.NotifyPropertyChanged(() => this.IsEnableEditPaymentTemplate);
                }
            }
        }


        /// <summary>
        /// Коллекция команд ToolBar-а
        /// грида платежных реквизитов
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<object> PaymentTepmlateGridToolBarItems
        {
            get
            {
                // A new collection is built on each read: a separator, then the add and delete
                // items bound to their commands.
                return new System.Collections.ObjectModel.ObservableCollection<object>()
                        {
                            QUARATOR.ViewModel.Core.RViewModelSeparator.Empty,
                            new QUARATOR.ViewModel.Core.RViewModelMenuItem()
                            {
                                Icon = Controls.Images.Plus16X16BitmapImage,
                                ToolTip = "Добавить",
                                ItemCommand = AddPaymentTemplateCommand
                            },
                            new QUARATOR.ViewModel.Core.RViewModelMenuItem()
                            {
                                Icon = Controls.Images.Delete16X16BitmapImage,
                                ToolTip = "Удалить",
                                ItemCommand = DeletePaymentTemplateCommand
                            }
                        };
            }
        }

        #region Команды для платежных реквизитов выдачи МБК

        /// <summary>
        /// Команда кнопки "Добавить платежный реквизит выдачи МБК"
        /// </summary>
        public System.Windows.Input.ICommand AddPaymentTemplateCommand
        {
            get
            {
                // A new command is created on each read; its can-execute check looks at the
                // agreement's current state.
                return new QUARATOR.Core.RDelegateCommand(() => AddPaymentTemplateExecute(), () => AddPaymentTemplateCanExecute());
            }
        }


        private bool AddPaymentTemplateCanExecute()
        {
            var agree = this.AgreeVM as RLegalCreditLineMBKAgree;
            // Adding needs a nonzero ModeOfWork and an MBK line agreement whose template
            // collection already exists, which matches the checks in AddPaymentTemplateExecute.
            return this.ModeOfWork != 0 && agree != null && agree.PaymentTemplateCollection != null;
        }

        private void AddPaymentTemplateExecute()
        {
            var agree = this.AgreeVM as RLegalCreditLineMBKAgree;
            if (agree != null && agree.PaymentTemplateCollection != null)
            {

                // The template is built from the agreement itself.
                QUARATOR.Business.PaymentTemplate.RRetailPaymentTemplate newPaymentTemplate = new QUARATOR.Business.PaymentTemplate.RRetailPaymentTemplate(agree);
                // New must be set before filling, because _fillPaymentTemplate only fills
                // templates marked New.
                newPaymentTemplate.New = true;
                _fillPaymentTemplate(newPaymentTemplate);

                // The template joins the agreement's collection and then becomes the selection,
                // which also enables editing for it.
                agree.PaymentTemplateCollection.Add(newPaymentTemplate);
                this.SelectedPaymentTemplate = newPaymentTemplate;
            }
        }


        /// <summary>
        /// Команда кнопки "Удалить платежный реквизит выдачи МБК"
        /// </summary>
        public System.Windows.Input.ICommand DeletePaymentTemplateCommand
        {
            get
            {
                return new QUARATOR.Core.RDelegateCommand(() => DeletePaymentTemplateExecute(), () => DeletePaymentTemplateCanExecute());
            }
        }


        /// <summary>
        /// Deleting needs a nonzero ModeOfWork and a selected template that is not already marked
        /// deleted.
        /// </summary>
        private bool DeletePaymentTemplateCanExecute()
        {
            return this.ModeOfWork != 0 && this.SelectedPaymentTemplate != null && this.SelectedPaymentTemplate.Deleted == false;
        }

        private void DeletePaymentTemplateExecute()
        {
            var agree = this.AgreeVM as RLegalCreditLineMBKAgree;
            if (agree != null && agree.PaymentTemplateCollection != null)
            {
                // The template stays in the collection and is only flagged.
                // IsEnableEditPaymentTemplate and this command's can-execute check both turn false
                // for it.
                this.SelectedPaymentTemplate.Deleted = true;
                this.RaisePropertyChanged(() => IsEnableEditPaymentTemplate);
            }
        }

        /// <summary>
        /// Runs only for a new agreement that already has a nonzero ID and OwnerID. It replaces the
        /// template collection with one loaded for that ID and owner.
        /// </summary>
        private void InitPaymentTemplate()
        {
            var agree = this.AgreeVM as RLegalCreditLineMBKAgree;
            if (agree != null && agree.New == true && agree.ID != 0 && agree.OwnerID != 0)
            {
                agree.PaymentTemplateCollection = new RPaymentTemplateInvestmentMBKCollection(agree.ID, agree.OwnerID, true);
                agree.PaymentTemplateCollection.Load();
                foreach (QUARATOR.Business.PaymentTemplate.RRetailPaymentTemplate pt in agree.PaymentTemplateCollection)
                {
                    // Every loaded template gets its description rebuilt. For example, agreement
                    // name A-1 with no subscription date gives text ending in "№ A-1 от ." because
                    // the date part becomes an empty string.
                    pt.Description = string.Format("Выдача МБК по договору № {0} от {1}.", agree.Name, agree.AgreeSubscriptionDate.HasValue ? agree.AgreeSubscriptionDate.Value.ToShortDateString() : "");
                }

            }
        }


        /// <summary>
        /// Prefills a new template with the agreement's details. Templates that are not New, or
        /// agreements with a zero ID or OwnerID, are left untouched.
        /// </summary>
        private void _fillPaymentTemplate(QUARATOR.Business.PaymentTemplate.RRetailPaymentTemplate template)
        {
            var agree = this.AgreeVM as RLegalCreditLineMBKAgree;
            if (agree != null && template.New == true && agree.ID != 0 && agree.OwnerID != 0)
            {
                // The currency always follows the agreement, so a template added before the
                // currency changes keeps the old one.
                template.Currency = this.AgreeVM.AgreeCurrency; 
                // Direction and recipient type are set by fixed codes with empty texts.
                template.Direction = new RStandardCollectionItem(4, "", "", "");
                template.RecipientType = new RStandardCollectionItem(2, "", "", "");
                // Uses the same description format as InitPaymentTemplate.
                template.Description = string.Format("Выдача МБК по договору № {0} от {1}.", agree.Name, agree.AgreeSubscriptionDate.HasValue ? agree.AgreeSubscriptionDate.Value.ToShortDateString() : "");

                // Recipient name, INN and KPP are copied only when the owner is a legal entity;
                // otherwise those fields keep their defaults.
                QUARATOR.Business.Legal.ILegal legal = agree.Owner as QUARATOR.Business.Legal.ILegal;
                if (legal != null)
                {
                    template.RecipientName = legal.ShortName;
                    template.RecipientINN = legal.INN;
                    // The KPP comes from the legal entity's CodeOfRegistration.
                    template.RecipientKPP = legal.CodeOfRegistration;
                }
            }
        }


        /// <summary>
        /// Editing is enabled only for a selected template that has not been flagged deleted.
        /// </summary>
        public bool IsEnableEditPaymentTemplate
        {
            get { return this.SelectedPaymentTemplate != null && this.SelectedPaymentTemplate.Deleted==false; }
        }



        #endregion

        /// <summary>
        /// Обработка нажатия кнопки в реквизитах клиента
        /// </summary>
        /// <param name="param"></param>
        protected override void FindClient(object param)
        {
            try
            {
                IsLongAction = true;
                LongActionText = "Выбор/Создание/Просмотр клиента по договору";
                RNamedNullableValueList namedValues = new RNamedNullableValueList();
                ITypicalOperation ocTypicalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.IncaseOfPaymentContractClientDefined);
                OperationEngineHelper.StartBankOperation(ocTypicalOperation, namedValues, opActiviti_Terminated);
            }
            catch (Exception ex)
            {
                IsLongAction = false;
                ShowErrors(ex);
            }
        }

        /// <summary>
        /// Обработчик события завершения бан.операции
        /// </summary>
        /// <param name="sender"></param>
        protected override void opActiviti_Terminated(IActivity sender)
        {
            sender.Terminated -= opActiviti_Terminated;
            if (sender.Result.ResultObject is QUARATOR.Business.BankOperation.IBankOperationResult operationResult && Convert.ToDecimal(operationResult.Value) != 0)
            {
                this.AgreeVM.OwnerID = Convert.ToDecimal(operationResult.Value);
            }
            IsLongAction = false;
        } 
    }

    /// <summary>
    /// Модель представления корпоративного договора об открытии кредитной линии с траншами
    /// </summary>
    public class RLegalCreditTranshLineAgreeViewModel : RCreditTranshLineAgreeBaseViewModel
    {

        /// <summary>
        /// Accepts any tranche line agreement base, so the MBK tranche subclass can pass its own
        /// agreement type through.
        /// </summary>
        public RLegalCreditTranshLineAgreeViewModel(IActivity activity, RCreditTranshLineAgreeBase agree) : base(activity, agree) { }

        /// <summary>
        /// Видимость группы с организацией
        /// </summary>
        public virtual bool IsShowClientOrganisation
        {
            // Hidden here too; the MBK tranche subclass inherits this value.
            get { return false; }
        }

        /// <summary>
        /// Обработка нажатия кнопки в реквизитах клиента
        /// </summary>
        /// <param name="param"></param>
        protected override void FindClient(object param)
        {
            // Same client selection flow as the credit line view model, with this class's handler
            // as the callback.
            try
            {
                IsLongAction = true;
                LongActionText = "Выбор/Создание/Просмотр клиента по договору";
                RNamedNullableValueList namedValues = new RNamedNullableValueList();
                ITypicalOperation ocTypicalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.IncaseOfPaymentContractClientDefined);
                OperationEngineHelper.StartBankOperation(ocTypicalOperation, namedValues, opActiviti_Terminated);
            }
            catch (Exception ex)
            {
                IsLongAction = false;
                ShowErrors(ex);
            }
        }

        /// <summary>
        /// Обработчик события завершения бан.операции
        /// </summary>
        /// <param name="sender"></param>
        protected override void opActiviti_Terminated(IActivity sender)
        {
            // Detaches before reading the result, as in the other classes.
            sender.Terminated -= opActiviti_Terminated;
            if (sender.Result.ResultObject is QUARATOR.Business.BankOperation.IBankOperationResult operationResult && Convert.ToDecimal(operationResult.Value) != 0)
            {
                this.AgreeVM.OwnerID = Convert.ToDecimal(operationResult.Value);
            }
            // Cleared whether or not OwnerID changed.
            IsLongAction = false;
        }
    }

    /// <summary>
    /// Модель представления корпоративного договора о предоставлении транша по МБК
    /// </summary>
    public class RLegalCreditMBKTranshAgreeViewModel : RLegalCreditTranshLineAgreeViewModel
    {
        /// <summary>
        /// MBKTransAgree and MainAgree later get the MBK tranche agreement back by casting AgreeVM.
        /// </summary>
        public RLegalCreditMBKTranshAgreeViewModel(IActivity activity, RLegalCreditMBKTranshAgree agree) : base(activity, agree) { }


        #region
        /// <summary>
        /// Видимость платежных реквизитов выдачи МБК
        /// </summary>
        public System.Windows.Visibility IsVisiblePaymentsTemplateTab
        {
            // Reversed against the MBK line model: the templates tab is collapsed and the deal
            // payment details tab is shown.
            get { return System.Windows.Visibility.Collapsed; }
        }


        /// <summary>
        /// Видимость платежных реквизитов сделки
        /// </summary>
        public System.Windows.Visibility IsVisiblePaymentDetailsTab
        {
            get { return System.Windows.Visibility.Visible; }
        }

        /// <summary>
        /// Caches the cast of AgreeVM after the first successful read.
        /// </summary>
        private QUARATOR.Business.Agree.RLegalCreditMBKTranshAgree u_MBKTransAgree;
        public QUARATOR.Business.Agree.RLegalCreditMBKTranshAgree MBKTransAgree
        {
            get
            {
                // If AgreeVM is some other type, the cast yields null and is retried on every
                // read.
                if (u_MBKTransAgree == null && this.AgreeVM != null)
                {
                    u_MBKTransAgree = this.AgreeVM as QUARATOR.Business.Agree.RLegalCreditMBKTranshAgree;
                }
                return u_MBKTransAgree;
            }
        }

        /// <summary>
        /// Not cached: each read resolves the tranche's base agreement again, and returns null
        /// unless that base is an MBK credit line agreement.
        /// </summary>
        public RLegalCreditLineMBKAgree MainAgree
        {
            get
            {
                RLegalCreditLineMBKAgree mainAgree = null;
                if (this.AgreeVM != null)
                {
                    var mbkAgree = this.AgreeVM as RLegalCreditMBKTranshAgree;
                    if (mbkAgree != null)
                    {
                        mainAgree = mbkAgree.BaseAgree as RLegalCreditLineMBKAgree;
                    }
                }
                return mainAgree;
            }
        }




        /// <summary>
        /// Built once on first read and then reused.
        /// </summary>
        private System.Collections.Generic.List<QUARATOR.Business.PaymentTemplate.RRetailPaymentTemplate> _paymentCollection;

        public System.Collections.Generic.List<QUARATOR.Business.PaymentTemplate.RRetailPaymentTemplate> PaymentCollection
        {
            get
            {
                // The list is built only when the tranche agreement is available. After that it is
                // never rebuilt, so later changes to either agreement's templates do not show up
                // here.
                if (_paymentCollection == null && MBKTransAgree != null)
                {
                    _paymentCollection = new System.Collections.Generic.List<QUARATOR.Business.PaymentTemplate.RRetailPaymentTemplate>();

                    // The tranche's own template, if it is a retail template, always comes first
                    // in the list.
                    QUARATOR.Business.PaymentTemplate.RRetailPaymentTemplate payment = MBKTransAgree.PaymentTemplate as QUARATOR.Business.PaymentTemplate.RRetailPaymentTemplate;
                    if (payment != null)
                    {
                        _paymentCollection.Add(payment);
                    }

                    //добавляем платежки из основного договора
                    if (this.MainAgree != null && this.MainAgree.PaymentTemplateCollection != null && this.MainAgree.PaymentTemplateCollection.Count > 0)
                    {
                        // Each of the main agreement's templates is cloned, so the main
                        // agreement's objects are never modified. If the tranche has one template
                        // and the main agreement has two, the list holds three.
                        foreach (QUARATOR.Business.PaymentTemplate.RRetailPaymentTemplate payT in this.MainAgree.PaymentTemplateCollection)
                        {
                            QUARATOR.Business.PaymentTemplate.RRetailPaymentTemplate payTemplateClone = payT.Clone() as QUARATOR.Business.PaymentTemplate.RRetailPaymentTemplate;
                            if (payTemplateClone != null)
                            {
                                // Each clone is marked New, gets ID 0 and is owned by the tranche,
                                // so it is treated as a new template of the tranche.
                                payTemplateClone.New = true;
                                payTemplateClone.ID = 0;
                                payTemplateClone.Owner = MBKTransAgree;
                                _paymentCollection.Add(payTemplateClone);
                            }
                        }
                    }



                }
                return _paymentCollection;
            }
        }

        private QUARATOR.Business.PaymentTemplate.RRetailPaymentTemplate _DealPaymentTemplate;
        public QUARATOR.Business.PaymentTemplate.RRetailPaymentTemplate DealPaymentTemplate
        {
            get
            {
                // Reads straight through to the agreement, so it reflects the current tranche
                // template and keeps no copy of its own.
                if (this.MBKTransAgree != null && this.MBKTransAgree.PaymentTemplate != null)
                {
                    return this.MBKTransAgree.PaymentTemplate as QUARATOR.Business.PaymentTemplate.RRetailPaymentTemplate;
                }
                else
                    return null;
            }
            set
            {
                // Writes to the agreement, not to the view model, so MBKTransAgree must already
                // resolve when this setter runs.
                MBKTransAgree.PaymentTemplate = value;
                this.NotifyPropertyChanged(() => this.DealPaymentTemplate);
            }
        }


        #endregion

        /// <summary>
        /// Same client selection flow as the other classes, passing this class's handler.
        /// </summary>
        protected override void FindClient(object param)
        {
            try
            {
                IsLongAction = true;
                LongActionText = "Выбор/Создание/Просмотр клиента по договору";
                RNamedNullableValueList namedValues = new RNamedNullableValueList();
                ITypicalOperation ocTypicalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.IncaseOfPaymentContractClientDefined);
                OperationEngineHelper.StartBankOperation(ocTypicalOperation, namedValues, opActiviti_Terminated);
            }
            catch (Exception ex)
            {
                IsLongAction = false;
                ShowErrors(ex);
            }
        }

        /// <summary>
        /// Обработчик события завершения бан.операции
        /// </summary>
        /// <param name="sender"></param>
        protected override void opActiviti_Terminated(IActivity sender)
        {
            // Detaching first keeps the handler from running twice for one activity.
            sender.Terminated -= opActiviti_Terminated;
            if (sender.Result.ResultObject is QUARATOR.Business.BankOperation.IBankOperationResult operationResult && Convert.ToDecimal(operationResult.Value) != 0)
            {
                this.AgreeVM.OwnerID = Convert.ToDecimal(operationResult.Value);
            }
            // Always clears the busy flag raised in FindClient.
            IsLongAction = false;
        }
    }

    /// <summary>
    /// Модель представления договора аренды банковской ячейки для юр.лица
    /// </summary>
    public class RRentBankCellLegalAgreeViewModel : RRentBankCellAgreeViewModel
    {
        /// <summary>
        /// Accepts any base agreement and passes it on to the bank cell rental view model.
        /// </summary>
        public RRentBankCellLegalAgreeViewModel(IActivity activity, QUARATOR.Business.Agree.RBaseAgree agree) : base(activity, agree) { }

        /// <summary>
        /// Видимость группы с организацией
        /// </summary>
        public virtual bool IsShowClientOrganisation
        {
            // Hidden for legal-entity bank cell rentals as well.
            get { return false; }
        }

        /// <summary>
        /// Обработка нажатия кнопки в реквизитах клиента
        /// </summary>
        /// <param name="param"></param>
        protected override void FindClient(object param)
        {
            try
            {
                // Raised here and cleared in the catch block or in opActiviti_Terminated.
                IsLongAction = true;
                LongActionText = "Выбор/Создание/Просмотр клиента по договору";
                RNamedNullableValueList namedValues = new RNamedNullableValueList();
                ITypicalOperation ocTypicalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.IncaseOfPaymentContractClientDefined);
                OperationEngineHelper.StartBankOperation(ocTypicalOperation, namedValues, opActiviti_Terminated);
            }
            catch (Exception ex)
            {
                IsLongAction = false;
                ShowErrors(ex);
            }
        }

        /// <summary>
        /// Обработчик события завершения бан.операции
        /// </summary>
        /// <param name="sender"></param>
        protected override void opActiviti_Terminated(IActivity sender)
        {
            // Same handler body as the credit models: detach, copy a nonzero result into OwnerID,
            // then clear the flag.
            sender.Terminated -= opActiviti_Terminated;
            if (sender.Result.ResultObject is QUARATOR.Business.BankOperation.IBankOperationResult operationResult && Convert.ToDecimal(operationResult.Value) != 0)
            {
                // OwnerID receives the decimal value of the operation result, for example 42 for a
                // result of 42.
                this.AgreeVM.OwnerID = Convert.ToDecimal(operationResult.Value);
            }
            IsLongAction = false;
        }

    }
}
