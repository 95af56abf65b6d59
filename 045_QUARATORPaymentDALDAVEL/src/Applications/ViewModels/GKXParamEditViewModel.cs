/*
 * Runs the dialog that creates, updates, shows or deletes the parameters of a GKX payment that is
 * tied to a source payment document. OnInitialize fills GKXPayment before anything else reads it.
 * In Create mode it loads the existing record for the source document, or builds a new one that
 * wraps the loaded source document; in every other mode it loads the one operation document of the
 * script state. Recipient and Consumer derive the displayed parties from the wrapped Payment
 * according to RefferenceType, and cache them. OnOkCommand asks the user to confirm, then saves or
 * deletes in a transaction, and the dialog closes only if that succeeds.
 */
using System.Windows;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    using QUARATOR.Activity.Core;
    using QUARATOR.BankOperation;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.Client;
    using QUARATOR.Business.Legal;
    using QUARATOR.Business.Payment;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Payment.DALDAVEL.Applications.Activities;
    using QUARATOR.ViewModel.Core;
    using System;


    /// <summary>
    /// Модель декорирования окна ввода параметров платежа в ЖКХ
    /// </summary>
    class GKXParamEditViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Set only in OnInitialize. Every other member reads it and assumes initialization got
        /// this far.
        /// </summary>
        RGKXPayment gKXPayment;
        /// <summary>
        /// The activity cast to its concrete type. The constructor reads the working mode from it,
        /// and OnInitialize reads the source document ID and type from it in Create mode.
        /// </summary>
        GKXParamEditActivity wMactivity;

        bool isReadOnly;
        /// <summary>
        /// Cache for Recipient. It is set only inside that getter and is never cleared, so
        /// replacing GKXPayment later does not refresh it.
        /// </summary>
        ILegal recipient;
        /// <summary>
        /// Cache for Consumer. It is set only inside that getter and is never cleared.
        /// </summary>
        RHistoricalClient consumer;

        /// <summary>
        /// Конструктор
        /// </summary>
        public GKXParamEditViewModel(IActivity activity) : base(activity)
        {
            this.wMactivity = activity as GKXParamEditActivity;
            this.EditMode = wMactivity.WorkingMode;


            // Read and Delete show the data without editing; Create and Update leave the form
            // editable.
            this.IsReadOnly = this.EditMode == ViewModelEditMode.Read || this.EditMode == ViewModelEditMode.Delete;
        }

        /// <summary>
        /// Платеж в ЖКХ
        /// </summary>
        public RGKXPayment GKXPayment
        {
            get { return this.gKXPayment; }
            set
            {
                this.gKXPayment = value;
                // Raised so that bindings on the payment and on its derived properties read the
                // new object.
                RaisePropertyChanged(() => this.GKXPayment);
            }
        }

        #region Реквизиты для заполнения

        /// <summary>
        /// Режим только для чтения
        /// </summary>
        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
            set
            {
                this.isReadOnly = value;
                RaisePropertyChanged(() => this.IsReadOnly);
            }
        }

        /// <summary>
        /// Получатель
        /// </summary>
        public ILegal Recipient
        {
            get
            {
                // Built on first access from the wrapped Payment. For a reference type other than
                // the two handled here, the field stays null and the getter returns null on every
                // call.
                if (this.recipient == null)
                {
                    if (this.GKXPayment.RefferenceType == RSpecialSourceDocPaymentTypes.Communal)
                    {
                        // Communal source: the recipient is the owner of the payment's
                        // RecipientAgree.
                        this.recipient = ((RBaseCommunalPayment)this.GKXPayment.Payment).RecipientAgree.Owner;
                    }
                    else if (this.GKXPayment.RefferenceType == RSpecialSourceDocPaymentTypes.BaseRemittance)
                    {
                        var remittance = (RBaseRemittance)this.GKXPayment.Payment;
                        // Remittance source: builds an RLegal in memory from the remittance's
                        // recipient FIO, INN and KPP fields. Nothing here saves it.
                        RLegal rltmp = new RLegal(true)
                        {
                            Name = remittance.RecipientFIO,
                            INN = remittance.RecipientINN,
                            CodeOfRegistration = remittance.RecipientKPP
                        };
                        this.recipient = rltmp;
                    }
                }

                return this.recipient;
            }
        }

        /// <summary>
        /// Парсинг ФИО
        /// </summary>
        /// <param name="fio">ФИО</param>
        /// <param name="namf">Фамилия</param>
        /// <param name="nami">Имя</param>
        /// <param name="namo">Отчество</param>
        private void ParseFIO(string fio, out string namf, out string nami, out string namo)
        {
            // Defaults keep the whole input as namf. A null or empty fio therefore gives namf
            // equal to fio, with nami and namo empty.
            namf = fio;
            nami = string.Empty;
            namo = string.Empty;

            if (!string.IsNullOrEmpty(fio))
            {
                // Splits on single spaces, and words past the third are dropped. For example, "A B
                // C D" gives namf "A", nami "B" and namo "C". A double space yields an empty part:
                // "A  B" gives namf "A", nami "" and namo "B".
                var fioarray = fio.Split(' ');

                if (fioarray.Length >= 1)
                {
                    namf = fioarray[0];
                }

                if (fioarray.Length >= 2)
                {
                    nami = fioarray[1];
                }

                if (fioarray.Length >= 3)
                {
                    namo = fioarray[2];
                }
            }
        }

        /// <summary>
        /// Тип исходного документа
        /// </summary>
        public RSpecialSourceDocPaymentTypes SourceDocumentType
        {
            // Reads the field directly, so it depends on OnInitialize having set the payment.
            get { return this.gKXPayment.RefferenceType; }
        }

        /// <summary>
        /// Плательщик
        /// </summary>
        public RHistoricalClient Consumer
        {
            get
            {
                // Computed once. A failed lookup still caches a blank client, so the load is not
                // retried.
                if (this.consumer == null)
                {
                    if (this.GKXPayment.RefferenceType == RSpecialSourceDocPaymentTypes.Communal)
                    {
                        try
                        {
                            // Loads the client source document found through the communal
                            // payment's SEID and takes its Client. Any exception, including the
                            // null from the as-cast reaching Load, falls back to an empty client
                            // so the form can still open.
                            var clientsrcdoc = RBusinessObjectFactory.Current.CreateObject(((RBaseCommunalPayment)this.GKXPayment.Payment).SEID.Value,
                                                                                           typeof(RBaseClientSourceDoc)) as RBaseClientSourceDoc;
                            clientsrcdoc.Load();
                            this.consumer = clientsrcdoc.Client;
                        }
                        catch
                        {
                            this.consumer = new RHistoricalClient(true);
                        }
                    }
                    else if (this.GKXPayment.RefferenceType == RSpecialSourceDocPaymentTypes.BaseRemittance)
                    {
                        var remittance = (RBaseRemittance)this.GKXPayment.Payment;
                        // Remittance source: there is no stored client, so a transient one is
                        // built from the payer name, split by ParseFIO, and the payer INN.
                        this.consumer = new RHistoricalClient(true);
                        string namf = null;
                        string nami = null;
                        string namo = null;
                        ParseFIO(remittance.PayerFIO, out namf, out nami, out namo);
                        this.consumer.NAMF = namf;
                        this.consumer.NAMI = nami;
                        this.consumer.NAMO = namo;
                        this.consumer.INN = remittance.PayerINN;
                    }
                }

                return this.consumer;
            }
        }
        #endregion
        #region Обработчики команд
        /// <summary>
        /// Инициализация окна
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            try
            {
                // Create mode needs both the source document ID and its type from the activity.
                // Each missing value raises an RGeneralException that the catch below turns into a
                // terminated activity.
                if (this.EditMode == ViewModelEditMode.Create)
                {
                    if (this.wMactivity.SourceDocumentID.IsNull)
                    {
                        throw new RGeneralException("TEXT", "В режиме создания не задан параметр 'ИДИсходногоДокумента'");
                    }

                    if (this.wMactivity.SourceDocumentType.IsNull)
                    {
                        throw new RGeneralException("TEXT", "В режиме создания не задан параметр 'ТипИсходногоДокумента'");
                    }


                    decimal sourceDocId = this.wMactivity.SourceDocumentID.Value.Value;
                    RSpecialSourceDocPaymentTypes sourceDocType = (RSpecialSourceDocPaymentTypes)this.wMactivity.SourceDocumentType.Value.Value;

                    // Looks for a special payment already attached to this source document. The
                    // as-cast means a match of another payment kind is treated the same as no
                    // match.
                    this.GKXPayment = RSpecialPayment.GetBySEID(sourceDocId, sourceDocType) as RGKXPayment;

                    if (this.GKXPayment == null)
                    {
                        // No existing record: starts a new one in application state 1, with
                        // Registration as the last action, referring to the given source type.
                        this.GKXPayment = new RGKXPayment();
                        this.GKXPayment.New = true;
                        this.GKXPayment.RefferenceType = sourceDocType;

                        this.GKXPayment.State = this.GKXPayment.MetadataObject.ApplicationStates.FindByApplicationStateID(1);
                        this.GKXPayment.LastActionType = RSpecialPaymentLastAction.Registration;

                        RObject refobj = null;

                        // Loads the source document as RBaseRemittance or RRetailCommunalPayment
                        // to match the type. It becomes Payment, which Recipient and Consumer
                        // later cast back to these types.
                        if (this.GKXPayment.RefferenceType == RSpecialSourceDocPaymentTypes.BaseRemittance)
                        {
                            refobj = RBusinessObjectFactory.Current.CreateObject(sourceDocId, typeof(RBaseRemittance)) as RBaseRemittance;
                        }
                        else if (this.GKXPayment.RefferenceType == RSpecialSourceDocPaymentTypes.Communal)
                        {
                            refobj = RBusinessObjectFactory.Current.CreateObject(sourceDocId, typeof(RRetailCommunalPayment)) as RRetailCommunalPayment;
                        }

                        refobj.Load();

                        this.GKXPayment.Payment = refobj;
                    }
                    else
                    {
                        // An existing record is reloaded before editing.
                        this.GKXPayment.Load();
                    }
                }
                else
                {
                    // Update, Read and Delete work from the script's operation documents and
                    // require exactly one. Any other count raises OPERDOC004 with the operation
                    // ID.
                    if (this.ScriptState.OperationDocuments.Count != 1)
                    {
                        throw new RGeneralException("OPERDOC004", this.ScriptState.OPID.ToString());
                    }

                    if (this.ScriptState.OperationDocuments.Count == 1)
                    {
                        decimal primObjID = this.ScriptState.OperationDocuments[0].PrimaryObjectID;
                        decimal primObjTypeID = this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID;

                        // Only a primary object of type ID 1102 is accepted as the payment to
                        // open; any other type raises an error.
                        if (primObjTypeID == (decimal)1102)
                        {
                            this.GKXPayment = new RGKXPayment(primObjID);
                            this.GKXPayment.Load();
                        }
                        else
                        {
                            throw new RGeneralException("TEXT", "Не задан ИД платежа в ЖКХ");
                        }
                    }
                }
            }
            catch (RGeneralException gex)
            {
                // Errors are shown and also copied into the script state so the caller can see
                // them, then the activity ends. Only RGeneralException is handled here.
                this.ShowErrors(gex.ErrorCollection);
                this.ScriptState.ErrorCollection.AddRange(gex.ErrorCollection);

                this.Activity.Terminate();
            }
        }

        protected override void OnCloseCommand()
        {
            // Clears earlier errors so the caller sees only the result of this close.
            this.ScriptState.ErrorCollection.Clear();

            if (this.EditMode != ViewModelEditMode.Read)
            {
                // In Create, Update and Delete modes, closing records USER_CANCEL. In Read mode,
                // closing is a normal exit with no error.
                this.ScriptState.AddError("USER_CANCEL", "");
            }

            base.OnCloseCommand();
        }


        /// <summary>
        /// Кнопка ОК
        /// </summary>
        protected override void OnOkCommand()
        {
            // Gate for closing. It turns false when the user answers No, when SaveGKXPayment
            // returns false, or when an RGeneralException is caught. In Read mode there is no
            // prompt and no action, so the dialog simply closes.
            bool npps = true;

            if (this.EditMode == ViewModelEditMode.Create || this.EditMode == ViewModelEditMode.Update)
            {
                if (MessageBox.Show("Сохранить параметры платежа в ЖКХ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    npps = false;
                }
            }
            else if (this.EditMode == ViewModelEditMode.Delete)
            {
                if (MessageBox.Show("Удалить параметры платежа в ЖКХ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    npps = false;
                }
            }

            if (npps)
            {

                try
                {
                    if (this.EditMode == ViewModelEditMode.Create || this.EditMode == ViewModelEditMode.Update)
                    {
                        // The dialog closes only if the save reports completion, including after a
                        // retry that the user accepted.
                        npps = SaveGKXPayment();
                    }
                    else if (this.EditMode == ViewModelEditMode.Delete)
                    {
                        DeleteGKXPayment();
                    }
                }
                catch (RGeneralException gex)
                {
                    // The errors are shown and the dialog stays open.
                    npps = false;
                    this.ShowErrors(gex.ErrorCollection);
                }
            }

            if (npps)
            {
                base.OnOkCommand();
            }
        }

        /// <summary>
        /// For a new payment only, writes a numeric bank operation parameter named GKX_CreationID
        /// that holds the payment ID. It uses the caller's provider, so it commits or rolls back
        /// together with the payment. Returns whether it wrote the parameter.
        /// </summary>
        private bool SaveParameterForRollback(IRSaveProvider pConnection)
        {
            bool operationparametercreated = false;

            if (this.GKXPayment.New)
            {
                RBankOperationParameter operationParameter = new RBankOperationParameter
                {
                    BankOperation = this.ScriptState.BankOperation,
                    OperationDocument = null,
                    Name = "GKX_CreationID",
                    Type = TypeOfParameter.Number,
                    New = true,
                    Value = this.GKXPayment.ID.ToString()
                };
                operationParameter.Save(pConnection);
                operationparametercreated = true;
            }

            return operationparametercreated;
        }

        /// <summary>
        /// Saves the payment and the rollback parameter in one transaction. If that fails, the
        /// transaction is rolled back and the errors go to ShowErrors. Its return value decides
        /// whether to try once more.
        /// </summary>
        private bool SaveGKXPayment()
        {
            bool completed = false;
            // Set from ShowErrors after a failed first attempt. When it is false, the method
            // returns false and the dialog stays open.
            bool restart = false;
            bool operationparametercreated = false;

            // сохранение объекта
            try
            {
                using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        provider.BeginTransaction(this.ScriptState);

                        // The payment is saved before SaveParameterForRollback, which then records
                        // the ID the payment has at that point.
                        this.GKXPayment.Save(provider);

                        operationparametercreated = SaveParameterForRollback(provider);

                        provider.Commit();

                        completed = true;
                    }
                    catch (RGeneralException gex)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }

                        // Both catch branches roll back, then rethrow as RGeneralException. A
                        // plain exception is wrapped with its ToString text, so the single outer
                        // catch handles both.
                        throw new RGeneralException(gex.ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }

                        throw new RGeneralException(ex.ToString());
                    }
                }
            }
            catch (RGeneralException gex)
            {
                restart = this.ShowErrors(gex.ErrorCollection);
            }

            if (restart)
            {
                // Second attempt, on a fresh provider and transaction.
                using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        provider.BeginTransaction(this.ScriptState);

                        this.GKXPayment.Save(provider);

                        operationparametercreated = SaveParameterForRollback(provider);

                        provider.Commit();
                        completed = true;
                    }
                    catch (RGeneralException gex)
                    {
                        // On the retry, errors that are only warnings do not stop the save. The
                        // transaction is committed anyway. Real errors are rolled back and thrown
                        // on to OnOkCommand's catch.
                        if (!gex.ErrorCollection.ContainsOnlyWarnings)
                        {
                            if (provider.IsTransactionActive)
                            {
                                provider.Rollback();
                            }

                            throw new RGeneralException(gex.ErrorCollection);
                        }

                        // Writes the parameter only if the flag is still false, so it is not added
                        // a second time within this transaction.
                        if (!operationparametercreated)
                        {
                            operationparametercreated = SaveParameterForRollback(provider);
                        }
                        provider.Commit();
                        completed = true;
                    }
                }
            }

            return completed;
        }

        /// <summary>
        /// Deletes the payment in its own transaction. Any exception rolls it back and is rethrown
        /// as RGeneralException, which OnOkCommand shows while keeping the dialog open.
        /// </summary>
        private void DeleteGKXPayment()
        {
            using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    provider.BeginTransaction(this.ScriptState);


                    this.GKXPayment.Delete(provider);

                    provider.Commit();
                }
                catch (RGeneralException gex)
                {
                    if (provider.IsTransactionActive)
                    {
                        provider.Rollback();
                    }

                    throw new RGeneralException(gex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    if (provider.IsTransactionActive)
                    {
                        provider.Rollback();
                    }

                    throw new RGeneralException(ex.ToString());
                }
            }

        }
        #endregion

    }
}
