/*
 * Holds the editing, deletion, client lookup and saving logic of the cash-operation view model,
 * which works on the client document, the incoming and outgoing treasures and the list of treasure
 * transactions. Editing a treasure composition opens a child activity. Its result comes back
 * through OnChildModalActivityTerminate and is written into the client document sums. Deletions
 * and the close path each take a save provider from the pool and wrap their work in one
 * transaction. VirtOnSave checks and normalizes each treasure transaction and persists it. It then
 * runs the accounting and validation services in a fixed order before the partial-rollback flag is
 * written.
 */
using System;
using System.ComponentModel;
using System.Windows;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Unity.Core;
using ClientActivity = QUARATOR.Activity.OperationEngine.IOperationEngineActivity;
using ClientBusiness = QUARATOR.Business.Client;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using QUARATOR.Core;
using QUARATOR.Financial.DALDAVEL.Applications.Services;


namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Поддержка модели представления для операций с наличными ценностями
    /// </summary>
    public partial class CashOperationViewModel : RBaseEditablePhaseViewModel
    {
        #region Редактирование ценности
         /// <summary>
         /// Opens the treasure-composition editor for one of three cases chosen by pMode. Mode 1
         /// edits the credit turnover of the incoming treasure, seeded with the client document
         /// sum. Mode 2 edits the debit turnover of the outgoing treasure, seeded with the exchange
         /// sum. Any other value edits the selected row of the transaction list. The mode travels
         /// into the child activity, so OnChildModalActivityTerminate can tell where to copy the
         /// result.
         /// </summary>
         private void TreasureEdit(int pMode)
        {
            // Only ApplicationException is caught, so the selection checks below end in a message
            // box instead of starting the editor; any other exception propagates to the caller.
            try
            {
                CashOperationTreasuresActivity activity;
                if (pMode == 1)
                {
                    if (SelectedInTreasure == null)
                        throw new ApplicationException("Выберите валюту!");
                    // A missing amount in minimal units is treated as zero, so the editor starts
                    // with a zero sum rather than failing on null.
                    RSum amMinus = new RSum(ClientDoc.Sum.Currency, ClientDoc.Sum.AmountInMinimalUnit ?? 0);
                    activity = new CashOperationTreasuresActivity(base.ScriptState, InTreasure.CreditTreasureTurnover, pMode, amMinus, MemberId);
                }
                else
                    if (pMode == 2)
                    {
                        if (SelectedOutTreasure == null)
                            throw new ApplicationException("Выберите валюту!");
                        RSum amPlus = new RSum(ClientDoc.ExchangeSum.Currency, ClientDoc.ExchangeSum.AmountInMinimalUnit ?? 0);
                        activity = new CashOperationTreasuresActivity(base.ScriptState, OutTreasure.DebitTreasureTurnover, pMode, amPlus, MemberId);
                    }
                    else
                    {
                        if (SelectedTreasureTransaction == null)
                            throw new ApplicationException("Выберите ценность!");
                        // The row's type string decides the side: "Приход" rows edit the credit
                        // turnover and every other value edits the debit turnover. The currency is
                        // taken from the typical treasure of that same turnover.
                        if (SelectedTreasureTransaction.TypeAction == "Приход")
                        {
                            RSum amPlus = new RSum(SelectedTreasureTransaction.Treasure.CreditTreasureTurnover.TypicalTreasure.Currency);
                            // The amount is set through Amount after construction, unlike modes 1
                            // and 2, which pass a minimal-unit value to the RSum constructor.
                            amPlus.Amount = SelectedTreasureTransaction.TransactionSum;
                            activity = new CashOperationTreasuresActivity(base.ScriptState, SelectedTreasureTransaction.Treasure.CreditTreasureTurnover, pMode, amPlus, MemberId);
                        }
                        else
                        {
                            RSum amMinus = new RSum(SelectedTreasureTransaction.Treasure.DebitTreasureTurnover.TypicalTreasure.Currency);
                            amMinus.Amount = SelectedTreasureTransaction.TransactionSum;
                            activity = new CashOperationTreasuresActivity(base.ScriptState, SelectedTreasureTransaction.Treasure.DebitTreasureTurnover, pMode, amMinus, MemberId);
                        }
                    }

                // Starts the editor as a child activity; its outcome is handled later in
                // OnChildModalActivityTerminate, not here.
                base.StartChildActivityWithWait(activity, "Заполнение состава ценности");
            }
            catch (ApplicationException ex)
            {
                MessageBox.Show(ex.Message);
            }
         }

        /// <summary>
        /// Удалить ценность
        /// </summary>
         private void DeleteTreasure()
        {
            // Removes the treasure lists of both the incoming and outgoing treasure in one
            // transaction. Either both deletions commit or, on any exception, the transaction is
            // rolled back and the errors are shown.
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                provider.BeginTransaction(base.ScriptState);
                // Each side is skipped when its treasure is null or its list is empty, so with
                // nothing entered only an empty transaction is opened and committed.
                if (InTreasure != null)
                {
                    if (InTreasure.CreditTreasureTurnover.TreasureList.Count > 0)
                    {
                        InTreasure.CreditTreasureTurnover.TreasureList.Delete(provider);
                    }
                }
                if (OutTreasure != null)
                {
                    if (OutTreasure.DebitTreasureTurnover.TreasureList.Count > 0)
                    {
                        OutTreasure.DebitTreasureTurnover.TreasureList.Delete(provider);
                    }
                }
                provider.Commit();
            }
            catch (RGeneralException ex)
            {
                // RGeneralException carries its own error collection, which is shown together with
                // the message; any other exception goes through the single-exception overload.
                provider.Rollback();
                base.ShowErrors(ex.ErrorCollection, ex.Message);
            }
            catch (Exception e)
            {
                provider.Rollback();
                base.ShowErrors(e);
            }
        }

        /// <summary>
        /// Удалить входящую ценность
        /// </summary>
        private void DeleteInTreasure()
        {
            // Deletes only the incoming list; unlike DeleteTreasure, no provider or transaction is
            // taken when there is nothing to delete.
            if (InTreasure != null)
            {
                if (InTreasure.CreditTreasureTurnover.TreasureList.Count > 0)
                {
                    IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
                    try
                    {
                        provider.BeginTransaction(base.ScriptState);
                        InTreasure.CreditTreasureTurnover.TreasureList.Delete(provider);
                        provider.Commit();
                        // Both transaction collections are re-announced only after a successful
                        // commit, because they are built from the treasure lists that were just
                        // removed; on rollback no notification is raised.
                        RaisePropertyChanged(() => TreasureTransactionCollection);
                        RaisePropertyChanged(() => CashTreasureTransactionCollection);
                    }
                    catch (RGeneralException ex)
                    {
                        provider.Rollback();
                        base.ShowErrors(ex.ErrorCollection, ex.Message);
                    }
                    catch (Exception e)
                    {
                        provider.Rollback();
                        base.ShowErrors(e);
                    }
                }
            }
        }
        /// <summary>
        /// Удалить исходящую ценность
        /// </summary>
        private void DeleteOutTreasure()
        {
            // Mirror of DeleteInTreasure for the debit turnover of the outgoing treasure, with the
            // same skip-when-empty rule and the same notifications after commit.
            if (OutTreasure != null)
            {
                if (OutTreasure.DebitTreasureTurnover.TreasureList.Count > 0)
                {
                    IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
                    try
                    {
                        provider.BeginTransaction(base.ScriptState);
                        OutTreasure.DebitTreasureTurnover.TreasureList.Delete(provider);
                        provider.Commit();
                        RaisePropertyChanged(() => TreasureTransactionCollection);
                        RaisePropertyChanged(() => CashTreasureTransactionCollection);
                    }
                    catch (RGeneralException ex)
                    {
                        provider.Rollback();
                        base.ShowErrors(ex.ErrorCollection, ex.Message);
                    }
                    catch (Exception e)
                    {
                        provider.Rollback();
                        base.ShowErrors(e);
                    }
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Процедура сохраняет значение в табл. BANKOPERPARMS признака частичного отката операции
        /// </summary>
        void SetPartialRollbackFlag(IRSaveProvider pConnection)
        {
            // Builds a new boolean parameter row named by PARTIAL_ROLLBACK_FLAG for the current
            // operation document and its bank operation. The value is the string "1" when
            // NeedPartialRollback is true and "2" otherwise.
            RBankOperationParameter bankOperationParameter = new RBankOperationParameter
            {
                BankOperation = OperationDocument.BankOperation,
                OperationDocument = OperationDocument,
                Name = PARTIAL_ROLLBACK_FLAG,
                Type = TypeOfParameter.Boolean,
                New = true,
                Value = NeedPartialRollback ? "1" : "2"
            };

            // The row is saved through the caller's connection, so it commits or rolls back
            // together with the rest of the save that calls this method.
            bankOperationParameter.Save(pConnection);
        }

        /// <summary>
        /// Обновление отчета
        /// </summary>
        /// <param name="pConnection">Соединение</param>
        private void ClearTreeCashReport(IRSaveProvider pConnection)
        {
            // Runs the report-clearing service on the caller's connection, so its changes belong
            // to the same transaction as the save.
            LANVOVO.Financial.DALDAVEL.Service.ClearTreeCashService lService = new LANVOVO.Financial.DALDAVEL.Service.ClearTreeCashService();
            lService.Execute(pConnection);
        }
       /// <summary>
        /// Удалить данные по клиенту
        /// </summary>
        private void ClearClient()
        {
            // Replaces the client with a new RHistoricalClient(true) rather than null and drops
            // the selected identity document; the save button is disabled after the client
            // changes.
            ClientDoc.Client = new RHistoricalClient(true);
            ClientDoc.SelectedClientIdentDoc = null;
            IsEnabledBtnSave = false;
        }
       /// <summary>
        /// Загрузка клиента из БД
       /// </summary>
        private void GetClient()
       {
            // Builds the parameter list for the client-lookup operation. READ_ONLY = 1 is passed
            // when client attributes may not be edited, and GL_CLID is passed whenever a client
            // object exists.
            RNamedNullableValueListBase lListParams = new RNamedNullableValueList();
            RNamedNullableValue lValue;
            if (EditAttributeClient == false)
            {
                lValue = new RNamedNullableValue("READ_ONLY", new NumberWrapper(1));
                lListParams.Add(lValue);
            }
            bool hasNameFilter;
            if (this.ClientDoc.Client != null)
            {
                lValue = new RNamedNullableValue("GL_CLID", new NumberWrapper(ClientDoc.Client.ClientId));

                lListParams.Add(lValue);
                // With a client id of 0, the fields typed so far are sent as search filters.
                // Example: NAMF filled, NAMI and NAMO empty and Resident 1 give GL_CLID = 0,
                // sNAMF, nISRS = 1 and UseExternalFIOSetting = "1".
                if (ClientDoc.Client.ClientId == 0)
                {
                    hasNameFilter = false;
                    if (!string.IsNullOrEmpty((ClientDoc.Client as RBaseClient).NAMF))
                    {
                        lValue = new RNamedNullableValue("sNAMF", new StringWrapper((ClientDoc.Client as RBaseClient).NAMF));
                        lListParams.Add(lValue);
                        hasNameFilter = true;
                    }
                    if (!string.IsNullOrEmpty((ClientDoc.Client as RBaseClient).NAMI))
                    {
                        lValue = new RNamedNullableValue("sNAMI", new StringWrapper((ClientDoc.Client as RBaseClient).NAMI));
                        lListParams.Add(lValue);
                        hasNameFilter = true;
                    }
                    if (!string.IsNullOrEmpty((ClientDoc.Client as RBaseClient).NAMO))
                    {
                        lValue = new RNamedNullableValue("sNAMO", new StringWrapper((ClientDoc.Client as RBaseClient).NAMO));
                        lListParams.Add(lValue);
                        hasNameFilter = true;
                    }
                    // Only the resident values 0 and 1 produce an nISRS filter; any other value
                    // sends none.
                    if ((ClientDoc.Client as RBaseClient).Resident == 0)
                    {
                        lValue = new RNamedNullableValue("nISRS", new NumberWrapper(0));
                        lListParams.Add(lValue);
                    }
                    else
                        if ((ClientDoc.Client as RBaseClient).Resident == 1)
                        {
                            lValue = new RNamedNullableValue("nISRS", new NumberWrapper(1));
                            lListParams.Add(lValue);
                        }
                    if (!string.IsNullOrEmpty((ClientDoc.Client as RBaseClient).INN))
                    {
                        lValue = new RNamedNullableValue("sCINN", new StringWrapper((ClientDoc.Client as RBaseClient).INN));
                        lListParams.Add(lValue);
                    }
                    // Citizenship is sent only when it is set and has a positive ID.
                    if ((ClientDoc.Client as RBaseClient).Citizenship != null && (ClientDoc.Client as RBaseClient).Citizenship.ID > 0)
                    {
                        lValue = new RNamedNullableValue("nCNTR", new NumberWrapper((ClientDoc.Client as RBaseClient).Citizenship.ID));
                        lListParams.Add(lValue);
                    }
                    // UseExternalFIOSetting is added only when at least one of the three name
                    // parts was sent.
                    if (hasNameFilter)
                    {
                        lValue = new RNamedNullableValue("UseExternalFIOSetting", new StringWrapper("1"));
                        lListParams.Add(lValue);
                    }
                }
            }
            // The lookup runs as the CRMClient typical operation, started through an engine
            // activity resolved from the service locator.
            ITypicalOperation lOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.CRMClient);

            // The handler is attached before Start, so a termination raised during Start is not
            // missed. Each GetClient call adds one subscription, which the handler removes when
            // the activity ends.
            getClientActivity = ServiceLocator.Instance.Resolve<ClientActivity>();
            getClientActivity.Terminated += new TerminateEventHandler(GetClientActivity_Terminated);
            getClientActivity.Start(lOperation, lListParams);
            
        }
        private void GetClientActivity_Terminated(IActivity sender)
        {
            // Removing a newly created delegate works because delegates compare equal by target
            // and method, so this detaches the one added in GetClient.
            getClientActivity.Terminated -= new TerminateEventHandler(GetClientActivity_Terminated);
            if (sender.Result.Status == ActivityResultStatus.Success)
            {
                // The result object is read as a bank-operation result whose Value is converted to
                // decimal; 0 is treated as no client chosen and leaves the document unchanged.
                decimal lClID = System.Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                if (lClID != 0)
                {
                    // Loads the chosen client by id and re-announces ClientDoc so the view reads
                    // the new client; the save button is disabled afterwards.
                    ClientDoc.Client = RHistoricalClient.GetHistoricalClient(lClID);
                    RaisePropertyChanged(() => ClientDoc);
                    IsEnabledBtnSave = false;
                }
            }
        }

        /// <summary>
        /// Обработка закрытия дочернего модального окна
        /// </summary>
        /// <param name="activity">Дочернее окно</param>
        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
            // For the exchange-rate picker, a successful result stores the chosen rate and runs
            // Calculate again; the activity reference is cleared in every outcome.
            if (activity is SetExchangeRateByTreeActivity)
            {
                IActivityResult lResult = (activity as SetExchangeRateByTreeActivity).Result;

                if (lResult.Status == ActivityResultStatus.Success)
                {
                    SelectedExchangeRate = (RExchangeRate)lResult.ResultObject;

                    Calculate();
                }
                ExchangeRateByTreeActivity = null;
            }
            else if (activity is CashOperationTreasuresActivity)
            {
                CashOperationTreasuresActivity ac = (CashOperationTreasuresActivity)activity;
                IActivityResult lResult = ac.Result;
                
                // On success the edited turnover amount is copied back to where TreasureEdit took
                // it from. Mode 1 goes into ClientDoc.Sum and mode 2 into ClientDoc.ExchangeSum;
                // other modes refresh the selected transaction's amount.
                if (lResult.Status == ActivityResultStatus.Success)
                {
                    if (ac.mode == 1)
                        ClientDoc.Sum = ac.treasureTurnover.Amount;
                    else if (ac.mode == 2)
                        ClientDoc.ExchangeSum = ac.treasureTurnover.Amount;
                    else 
                        SelectedTreasureTransaction.RefreshAmount();  
                }

                // These four notifications run even when the editor was cancelled, so the
                // displayed sums and treasures are re-read in both cases.
                RaisePropertyChanged(() => ClientDocSum);
                RaisePropertyChanged(() => ClientDocExchangeSum);
                RaisePropertyChanged(() => InTreasure);
                RaisePropertyChanged(() => OutTreasure);
            }

            // The base handler runs after the type-specific handling for every activity, including
            // ones not matched above.
            base.OnChildModalActivityTerminate(activity);
        }

        /// <summary>
        /// Обработка подтверждения
        /// </summary>
        protected override void OnOkCommand()
        {
            // The confirmation is asked only in edit mode when CalculateIsOk is true, and the
            // dialog defaults to No. Answering No skips the base OK handling entirely; in all
            // other cases base.OnOkCommand runs without a prompt.
            bool isOk = true;
            if (IsEditMode)
            {
                if (CalculateIsOk)
                {
                    MessageBoxResult lChoice = MessageBox.Show("Будет актуализирован операционный документ '" + ClientDoc.TypicalOperationDocument.Name + "'! Выполнить?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

                    if (lChoice == MessageBoxResult.No)
                       isOk = false;
                }
            }
            if (isOk== true) 
                base.OnOkCommand();
        }

        /// <summary>
        /// Обработка закрытия - при первом запуске удаление операционного документа
        /// и введенных данных, иначе сохранение изменений
        /// </summary>
        protected override void OnCloseCommand()
        {
            // Earlier errors are cleared, so the collection holds just the marker added below when
            // the base close runs: USER_CANCEL on first start, USER_BREAK otherwise.
            base.ScriptState.ErrorCollection.Clear();
            IRSaveProvider lProvider = REnvironment.Current.SaveProviderPool.GetProvider();
            lProvider.BeginTransaction(base.ScriptState);

            // On first start the records created for this session are removed in one transaction:
            // the operation document, additional info, client document and any non-empty treasure
            // lists.
            if (IsFirstStart)
            {
                OperationDocument.Delete(lProvider);
                AdditionalInfo.Delete(lProvider);
                ClientDoc.Delete(lProvider);
                if (InTreasure != null)
                {
                    if (InTreasure.CreditTreasureTurnover.TreasureList.Count > 0)
                    {
                        InTreasure.CreditTreasureTurnover.TreasureList.Delete(lProvider);
                    }
                }
                if (OutTreasure != null)
                {
                    if (OutTreasure.DebitTreasureTurnover.TreasureList.Count > 0)
                    {
                        OutTreasure.DebitTreasureTurnover.TreasureList.Delete(lProvider);
                    }
                }
                base.ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
            }
            else
            {
                // On later starts the edits are kept: the client document is saved when changed,
                // and the treasures are saved only when CalculateIsOk is true.
                if (ClientDoc.NeedToSave)
                {
                    ClientDoc.Save(lProvider);
                }
                if (CalculateIsOk) 
                {
                    if (InTreasure.NeedToSave)
                    {
                        InTreasure.Save(lProvider);
                    }
                    if (OutTreasure.NeedToSave)
                    {
                        OutTreasure.Save(lProvider);
                    }
                }
                base.ScriptState.ErrorCollection.Add(RError.USER_BREAK);
            }
            // The commit happens before base.OnCloseCommand, so the deletions or saves are stored
            // before the close handling continues.
            lProvider.Commit();
            base.OnCloseCommand();
        }


        /// <summary>
        /// Процедура переопределения VirtOnSave - сохранения
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            IErrorCollection errors = new RErrorCollection();

            // Each transaction is checked first; a false IsOkTreasureTurnover aborts the whole
            // save with a message showing the calculated sum next to the entered net amount. For a
            // "Приход" row the net is AmountFromClient minus AmountToClient, so 1000 received and
            // 200 returned shows 800; other rows use the reverse difference.
            foreach (TreasureTransaction item in TreasureTransactionCollection)
            {
                if (item.TypeAction == "Приход")
                {
                    if (!item.IsOkTreasureTurnover)
                        throw new RGeneralException("Не верно введен состав наличной ценности. Расчетная сумма " + item.TransactionSum + " не равна введенной " + (item.AmountFromClient - item.AmountToClient));

                    // When both the typical treasure category ID and the category state ID equal
                    // 1, the unit count is forced to 0. Otherwise a count of 0 is replaced by
                    // null, so a stored zero appears only in that one case.
                    if ((item.Treasure.CreditTreasureTurnover.TypicalTreasure.Category.ID == 1) && (item.Treasure.CreditTreasureTurnover.TypicalTreasureState.TreasureCategoryStateID == 1))
                        item.Treasure.CreditTreasureTurnover.TreasureUnitCount = 0;
                    else if (item.Treasure.CreditTreasureTurnover.TreasureUnitCount == 0)
                        item.Treasure.CreditTreasureTurnover.TreasureUnitCount = null;
                    // A turnover amount that is null or zero is filled from TransactionSum when
                    // that sum is present; a non-zero amount already entered is kept.
                    if ((item.Treasure.CreditTreasureTurnover.Amount.Amount ?? 0) == 0)
                    {
                        if (item.TransactionSum != null)
                        {
                            item.Treasure.CreditTreasureTurnover.Amount.Amount = item.TransactionSum;
                        }
                    }
                }
                else
                {
                    if (!item.IsOkTreasureTurnover)
                        throw new RGeneralException("Не верно введен состав наличной ценности. Расчетная сумма " + item.TransactionSum + " не равна введенной " + (item.AmountToClient - item.AmountFromClient));

                    // Same normalization as above, applied to the debit turnover of rows whose
                    // type is not "Приход".
                    if ((item.Treasure.DebitTreasureTurnover.TypicalTreasure.Category.ID == 1) && (item.Treasure.DebitTreasureTurnover.TypicalTreasureState.TreasureCategoryStateID == 1))
                        item.Treasure.DebitTreasureTurnover.TreasureUnitCount = 0;
                    else if (item.Treasure.DebitTreasureTurnover.TreasureUnitCount == 0)
                        item.Treasure.DebitTreasureTurnover.TreasureUnitCount = null;
                    if ((item.Treasure.DebitTreasureTurnover.Amount.Amount ?? 0) == 0)
                    {
                        if (item.TransactionSum != null)
                        {
                            item.Treasure.DebitTreasureTurnover.Amount.Amount = item.TransactionSum;
                        }
                    }
                }

                // Each treasure is saved as soon as its row passes the check, before the next row
                // is examined.
                if (item.Treasure.NeedToSave)
                {
                    item.Treasure.Save(provider);
                }
            }
            if (AdditionalInfo.NeedToSave)
            {
                AdditionalInfo.Save(provider);
            }
            // After the treasures, these steps run in a fixed order on the same provider: report
            // clearing, then user validation for this operation document, then accounting
            // actualization, then accounting transactions for the bank operation, then treasure
            // actualization. The transaction service receives the typical operation document ID
            // negated.
            ClearTreeCashReport(provider);
            LANVOVO.Financial.DALDAVEL.Service.RExchOperationUserValidationService UserValidationService = new LANVOVO.Financial.DALDAVEL.Service.RExchOperationUserValidationService(OperationDocument.ID);
            UserValidationService.Execute(provider);
            RAccountingProcess.Actual(provider, OperationDocument, OperationDocument.BankOperation.ID, 1);
            LANVOVO.Financial.DALDAVEL.Service.RMakeAccountingTransactionService lService = new LANVOVO.Financial.DALDAVEL.Service.RMakeAccountingTransactionService(OperationDocument.BankOperation.ID, -OperationDocument.TypicalOperationDocumentID, ScriptState.PHID, OperationDocument.ID);
            lService.Execute(provider);
            RAccountingProcess.TreasureActual(provider, OperationDocument.BankOperation.ID);
            
            // When the provider holds only warnings, the user decides; if ShowErrors returns
            // false, the save is cancelled by an exception. If any entry is not a warning, this
            // prompt is skipped.
            if (provider.ErrorCollection.Count > 0 && provider.ErrorCollection.ContainsOnlyWarnings)
            {
                var result = ShowErrors(provider.ErrorCollection);
                if (!result)
                    throw new RGeneralException("Операция сохранения отменена");
            }

            // The partial-rollback flag is written last, just before the base save, so it is
            // stored only when every earlier step passed.
            SetPartialRollbackFlag(provider);
            base.VirtOnSave(provider, okCommandParam);
        }
       
        /// <summary>
        /// Adds field checks on top of the base ones, with SelectedAmType choosing which side is
        /// required. Type 1 requires the deposit sum and incoming currency; type 2 requires the
        /// payout sum and outgoing currency.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection lErrorCollection = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case "ClientDocSum":
                    // A null sum counts as zero, so both null and 0 produce the error when the
                    // type is 1; the exchange sum below follows the same rule for type 2.
                    if ((ClientDocSum ?? 0) == 0 && SelectedAmType == 1)
                    {
                        IError lError = new RError("Не задана сумма внесения");
                        lErrorCollection.Add(lError);
                    }
                    break;
                case "ClientDocExchangeSum":
                    if ((ClientDocExchangeSum ?? 0) == 0 && SelectedAmType == 2)
                    {
                        IError lError = new RError("Не задана сумма выдачи");
                        lErrorCollection.Add(lError);
                    }
                    break;
                case "SelectedInTreasure":
                        if (SelectedInTreasure == null && SelectedAmType == 1)
                        {
                            IError lError = new RError("Не задана валюта внесения");
                            lErrorCollection.Add(lError);
                        }
                        // With type 2, the incoming currency is still required when
                        // IsVisOutCurrency is Visible; the outgoing currency has the mirrored rule
                        // for type 1.
                        if (SelectedInTreasure == null && IsVisOutCurrency == Visibility.Visible && SelectedAmType == 2)
                        {
                            IError lError = new RError("Не задана валюта внесения");
                            lErrorCollection.Add(lError);
                        }
                    break;
                case "SelectedOutTreasure":
                    if (SelectedOutTreasure == null && SelectedAmType == 2)
                    {
                        IError lError = new RError("Не задана валюта выдачи");
                        lErrorCollection.Add(lError);
                    }
                    if (SelectedOutTreasure == null && IsVisOutCurrency == Visibility.Visible && SelectedAmType == 1)
                    {
                        IError lError = new RError("Не задана валюта выдачи");
                        lErrorCollection.Add(lError);
                    }

                    break;

                case "SelectedAmType":
                    // Changing the type re-announces the four dependent properties, since their
                    // checks above depend on SelectedAmType.
                    RaisePropertyChanged(() => ClientDocSum);
                    RaisePropertyChanged(() => ClientDocExchangeSum);
                    RaisePropertyChanged(() => SelectedOutTreasure);
                    RaisePropertyChanged(() => SelectedInTreasure);
                    break;
            }
            return lErrorCollection;
        }
    }
}
