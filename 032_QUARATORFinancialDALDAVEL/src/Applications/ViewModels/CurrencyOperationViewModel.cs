/*
 * View model for a WPF card that shows, edits, saves or deletes one currency operation, along with
 * its registry record and optional client document. Most data is built lazily in property getters
 * and cached in private fields: the operation, the registry record, the client document, the rate
 * list and the currency list. IsNew must be set before CurrencyOperation or ClientDoc is first
 * read, because both getters use it when they create their objects. Client selection runs through
 * a separately started activity, and the result comes back in its Terminated handler. Saving
 * writes, in order, the operation document, the registry record, the operation and the client
 * document through the one provider passed to VirtOnSave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;

using QUARATOR.ViewModel.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Unity.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.Common;
using QUARATOR.Business.Financial.Internal.Service;
using QUARATOR.Business.Financial.Services;
using QUARATOR.Collection;
using QUARATOR.Business.Money;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Client;
using QUARATOR.Business.Address;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.OperationDocuments;
using QUARATOR.Business.TypeManager;
using QUARATOR.Activity.OperationEngine;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    internal class CurrencyOperationViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Holds the client-selection activity between GetClient starting it and
        /// GetClientActivity_Terminated detaching the handler from it.
        /// </summary>
        private IOperationEngineActivity getClientActivity;

        /// <summary>
        /// Режим сохранения карточки.
        /// </summary>
        private bool bIsNew;
        /// <summary>
        /// Режим корректировки карточки.
        /// </summary>
        private bool bIsEditMode;

        /// <summary>
        /// Параметры межфилиальной операции более высокого уровня.
        /// </summary>
        private RCurrencyOperationReestr objCurOpeReestr;

        /// <summary>
        /// Параметры межфилиальной операции.
        /// </summary>
        private RCurrencyOperation objCurrencyOperation;

        /// <summary>
        /// Курсы иностранной валюты.
        /// </summary>
        private RDepartmentExchangeRatesCollection objListExchangeRate;

        /// <summary>
        /// Список валюты.
        /// </summary>
        private List<ICurrency> objListCurrency;

        /// <summary>
        /// Валюта взноса.
        /// </summary>
        private ICurrency m_InputCurrency;
        /// <summary>
        /// Валюта выдачи.
        /// </summary>
        private ICurrency m_OutputCurrency;
        /// <summary>
        /// Валюта доплаты.
        /// </summary>
        private ICurrency m_ProfitCurrency;

        /// <summary>
        /// Счет.
        /// </summary>
        private string sAccount;

        /// <summary>
        /// Клиент.
        /// </summary>
        private RCoClientSourceDoc objClientDoc;
        /// <summary>
        /// Присутствие клиента.
        /// </summary>
        private bool? presenceClient;
        /// <summary>
        /// Дата операции.
        /// </summary>
        public DateTime? operationDate;

        /// <summary>
        /// Sets the confirmation flags; ConfirmQuestionOnOk is off, and when the card is being
        /// edited OnOkCommand asks its own "save changes" question.
        /// </summary>
        public CurrencyOperationViewModel(IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
        }

        #region КОНТРОЛИРУЕМЫЕ СВОЙСТВА VIEWMODEL'И

        /// <summary>
        /// Редактирование реквизитов клиента.
        /// </summary>
        public bool EditAttributeClient { get; set; }

        /// <summary>
        /// Optional filter for ListOperationCode, whose item IDs are compared to these strings as
        /// text; null leaves the full list.
        /// </summary>
        public List<string> ListOperID { get; set; }

        /// <summary>
        /// Режим сохранения карточки.
        /// </summary>
        public bool IsNew
        {
            get
            {
                // Plain backing read; CurrencyOperation and ClientDoc read this value only the
                // first time they build their objects, so changing it later does not rebuild them.
                return bIsNew;
            }
            set
            {
                bIsNew = value;
                RaisePropertyChanged("IsNew");
            }
        }
        /// <summary>
        /// Режим корректировки карточки.
        /// </summary>
        public bool IsEditMode
        {
            get
            {
                return bIsEditMode;
            }
            set
            {
                bIsEditMode = value;
                RaisePropertyChanged("IsEditMode");
            }
        }
        /// <summary>
        /// Признак доступности для записи.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // Read-only is simply the opposite of edit mode, and IsEnabled inverts this again,
                // so both follow IsEditMode.
                return !IsEditMode;
            }
        }
        /// <summary>
        /// Признак доступности операции.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return !IsReadOnly;
            }
        }
        /// <summary>
        /// Признак видимости кнопки.
        /// </summary>
        public bool IsEnabledDelete
        {
            get
            {
                // Delete is offered only for an existing record opened for editing; a new, unsaved
                // card has nothing stored to delete.
                return IsEditMode && !IsNew;
            }
        }
        /// <summary>
        /// Текст кнопки Cancel.
        /// </summary>
        public string CancelButtonText
        {
            get
            {
                if (IsReadOnly)
                    return "Закрыть";
                else
                    return "Отменить";
            }
        }
        /// <summary>
        /// Признак видимости строки "Курсы валюты между клиентом и кассой".
        /// </summary>
        public bool Row3Visibility
        {
            get
            {
                // A missing operation code shows every row; only codes 16 and 57 hide this row.
                if (CurrencyOperation.CodeOperation == null ||
                    (CurrencyOperation.CodeOperation.ID != 16 && CurrencyOperation.CodeOperation.ID != 57))
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Признак видимости строки "Корреспондирующий счет".
        /// </summary>
        public bool Row4Visibility
        {
            get
            {
                // Only code 55 hides this row; a null code shows it.
                if (CurrencyOperation.CodeOperation == null ||
                    CurrencyOperation.CodeOperation.ID != 55)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Признак видимости строки "Принято от клиента".
        /// </summary>
        public bool Row5Visibility
        {
            get
            {
                // Hidden for any of codes 16, 57 or 55; for example, code 55 hides this row and
                // row 4, while code 16 hides rows 3, 5, 6 and 7.
                if (CurrencyOperation.CodeOperation == null ||
                    (CurrencyOperation.CodeOperation.ID != 16 &&
                    CurrencyOperation.CodeOperation.ID != 57 &&
                    CurrencyOperation.CodeOperation.ID != 55))
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Признак видимости строки "Выдано клиенту".
        /// </summary>
        public bool Row6Visibility
        {
            get
            {
                // Same rule as Row5Visibility, so the two rows always show or hide together.
                if (CurrencyOperation.CodeOperation == null ||
                    (CurrencyOperation.CodeOperation.ID != 16 &&
                    CurrencyOperation.CodeOperation.ID != 57 &&
                    CurrencyOperation.CodeOperation.ID != 55))
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Признак видимости строки "Прибыль".
        /// </summary>
        public bool Row7Visibility
        {
            get
            {
                // Only code 16 hides this row.
                if (CurrencyOperation.CodeOperation == null ||
                    CurrencyOperation.CodeOperation.ID != 16)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Признак видимости строки "Карточный счет".
        /// </summary>
        public bool CardFlagVisibility
        {
            get
            {
                // Hidden for codes 55 and 57, shown for every other code and for null.
                if (CurrencyOperation.CodeOperation == null ||
                    (CurrencyOperation.CodeOperation.ID != 55  && CurrencyOperation.CodeOperation.ID != 57))
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Вид операции.
        /// </summary>
        [RValidateProperty]
        public RStandardCollectionItem CodeOperation
        {
            get
            {
                return CurrencyOperation.CodeOperation;
            }
            set
            {
                // The six visibility properties depend on this code, so each gets a change
                // notification after the value is stored on the operation.
                CurrencyOperation.CodeOperation = value;
                RaisePropertyChanged(() => Row3Visibility);
                RaisePropertyChanged(() => Row4Visibility);
                RaisePropertyChanged(() => Row5Visibility);
                RaisePropertyChanged(() => Row6Visibility);
                RaisePropertyChanged(() => Row7Visibility);
                RaisePropertyChanged(() => CardFlagVisibility);
            }
        }
        /// <summary>
        /// Параметры межфилиальной операции более высокого уровня.
        /// </summary>
        public RCurrencyOperationReestr CurOpeReestr
        {
            get
            {
                // If the operation already points to a registry record, only a stub carrying that
                // ID is created here; nothing is loaded.
                if (objCurOpeReestr == null)
                {
                    if (CurrencyOperation.ListOperationID != null)
                    {
                        objCurOpeReestr = new RCurrencyOperationReestr();
                        objCurOpeReestr.ID = CurrencyOperation.ListOperationID.Value;
                    }
                }

                // With no stored registry ID a fresh record is built, so the getter returns a
                // non-null object in both cases.
                if (objCurOpeReestr == null && !CurrencyOperation.ListOperationID.HasValue)
                {
                    // A user with no depository department gets a working regime of 0.
                    decimal defaultWorkingRegime = 0;
                    if (ScriptState.User.DepositoryDepartment != null)
                    {
                        defaultWorkingRegime = (decimal)ScriptState.User.DepositoryDepartment.CashierWorkingRegime;
                    }
                    objCurOpeReestr = new RCurrencyOperationReestr(ScriptState.OPID_EMID, ScriptState.OPID_OWID, defaultWorkingRegime);
                }

                return objCurOpeReestr;
            }
        }
        /// <summary>
        /// Параметры межфилиальной операции.
        /// </summary>
        public RCurrencyOperation CurrencyOperation
        {
            get
            {
                if (objCurrencyOperation == null)
                {
                    // Created once with the IsNew value current at first access; later changes to
                    // IsNew do not reach this object.
                    objCurrencyOperation = new RCurrencyOperation(IsNew);
                }

                return objCurrencyOperation;
            }
        }
        /// <summary>
        /// Коллекция вида операции.
        /// </summary>
        public RStandardCollection ListOperationCode
        {
            get
            {
                // A new filtered collection is built on every read; for example, ListOperID
                // {"16","57"} keeps only items whose ID prints as "16" or "57".
                if (ListOperID != null)
                    return new RStandardCollection(RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RCollection_0037).Where(item =>
                    ListOperID.Any(x => x == item.ID.ToString())));
                else
                    return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RCollection_0037);
            }
        }
        /// <summary>
        /// Курсы иностранной валюты.
        /// </summary>
        public RDepartmentExchangeRatesCollection ListExchangeRate
        {
            get
            {
                if (objListExchangeRate == null)
                {
                    // Rates are loaded for the current department once, then copied in name order
                    // into the cached list.
                    var objClearList = new RDepartmentExchangeRatesCollection(ScriptState.Department.ID);
                    objClearList.Load();
                    objListExchangeRate = new RDepartmentExchangeRatesCollection(objClearList.OrderBy(i => i.Name));
                    // A placeholder with ID -1 is put first so the rate selector can show "not
                    // set".
                    var objNull = new RExchangeRateNull();
                    objNull.ID = -1;
                    objNull.Name = "<Не задана>";
                    objListExchangeRate.Insert(0, objNull);
                }

                return objListExchangeRate;
            }
        }
        /// <summary>
        /// Список валюты.
        /// </summary>
        public List<ICurrency> ListCurrency
        {
            get
            {
                if (objListCurrency == null)
                {
                    var typicalTreasure = new RTypicalTreasureCollection();
                    // Loads treasury entries for the current EMID with register 110; the result
                    // only decides how the currency list is filtered.
                    typicalTreasure.Adapter = new RGetTypicalTreasureCashListByReg(ScriptState.EMID, 110);
                    typicalTreasure.Load();

                    if (typicalTreasure.Count > 0)
                    {
                        // When treasury entries exist, a currency is kept only if it is marked
                        // IsService and at least one entry refers to its ID; entries with a null
                        // currency never match.
                        objListCurrency = RCurrencyCollection.CurrencyServicingCollection.Where(c => c.IsService && typicalTreasure.Any(t => t.Currency != null && t.Currency.ID == c.ID)).ToList();
                    }
                    else
                    {
                        // With no treasury entries at all, every servicing currency is offered
                        // unfiltered.
                        objListCurrency = RCurrencyCollection.CurrencyServicingCollection.ToList();
                    }

                    // RCurrency.Empty goes at index 0 and is the "none" choice, so the list is
                    // never empty even when the filter keeps nothing.
                    objListCurrency.Insert(0, RCurrency.Empty);
                }

                return objListCurrency;
            }
        }
        /// <summary>
        /// Валюта взноса.
        /// </summary>
        public ICurrency InputCurrency
        {
            get
            {
                // Resolved once from the stored code; a null or 0 code maps to RCurrency.Empty,
                // and the cached value is kept until the setter replaces it.
                m_InputCurrency = m_InputCurrency ?? ((CurrencyOperation.InputCurrCode ?? 0) != 0 ? RCurrency.GetCurrency(CurrencyOperation.InputCurrCode.Value) : RCurrency.Empty);

                return m_InputCurrency;
            }
            set
            {
                m_InputCurrency = value;
                // The value must not be null, because its ID is written straight into the
                // operation; choosing RCurrency.Empty stores that object's ID.
                CurrencyOperation.InputCurrCode = value.ID;
                RaisePropertyChanged(() => InputCurrency);
            }
        }
        /// <summary>
        /// Валюта выдачи.
        /// </summary>
        public ICurrency OutputCurrency
        {
            get
            {
                // Same lazy rule as InputCurrency: a null or 0 code gives RCurrency.Empty.
                m_OutputCurrency = m_OutputCurrency ?? ((CurrencyOperation.OutputCurrCode ?? 0) != 0 ? RCurrency.GetCurrency(CurrencyOperation.OutputCurrCode.Value) : RCurrency.Empty);

                return m_OutputCurrency;
            }
            set
            {
                m_OutputCurrency = value;
                // Keeps the cached object and the stored code in step; the value must not be null.
                CurrencyOperation.OutputCurrCode = value.ID;
                RaisePropertyChanged(() => OutputCurrency);
            }
        }
        /// <summary>
        /// Валюта доплаты.
        /// </summary>
        public ICurrency ProfitCurrency
        {
            get
            {
                // Same lazy rule as InputCurrency, applied to ProfitCurrency.
                m_ProfitCurrency = m_ProfitCurrency ?? ((CurrencyOperation.ProfitCurrCode ?? 0) != 0 ? RCurrency.GetCurrency(CurrencyOperation.ProfitCurrCode.Value) : RCurrency.Empty);

                return m_ProfitCurrency;
            }
            set
            {
                m_ProfitCurrency = value;
                // Keeps the cached object and the stored code in step; the value must not be null.
                CurrencyOperation.ProfitCurrCode = value.ID;
                RaisePropertyChanged(() => ProfitCurrency);
            }
        }
        /// <summary>
        /// Счет.
        /// </summary>
        [RValidateProperty]
        public string Account
        {
            get
            {
                // The account name is looked up only when no text is cached and the operation
                // holds an account ID.
                if (sAccount == null)
                {
                    if (CurrencyOperation.AccountID != null)
                    {
                        try
                        {
                            // If the ID is not found, the message is shown and sAccount stays
                            // null, so the next read tries the lookup again.
                            sAccount = RAccount.GetAccount(CurrencyOperation.AccountID.Value).Name;
                        }
                        catch (RDBNotFoundException)
                        {
                            ShowMessageWindow("Номер корреспондирующего счета не определен! ИД = " + CurrencyOperation.AccountID.ToString(), "Определение счета", MessageBoxServiceButton.OK, MessageBoxServiceImage.Information);
                        }
                    }
                }

                return sAccount;
            }
            set
            {
                // Null or empty input skips the lookups and clears AccountID in the else branch.
                if (!string.IsNullOrEmpty(value))
                {
                    decimal? nAccountID = null;

                    // States are tried in order: Opened, NonResident, Subordinary, then Closed;
                    // the first match wins, so a number that exists both as an open and as a
                    // closed account resolves to the open one.
                    nAccountID = nAccountID ?? RAccount.GetAccountIDByName(value, AccountState.Opened);
                    nAccountID = nAccountID ?? RAccount.GetAccountIDByName(value, AccountState.NonResident);
                    nAccountID = nAccountID ?? RAccount.GetAccountIDByName(value, AccountState.Subordinary);
                    nAccountID = nAccountID ?? RAccount.GetAccountIDByName(value, AccountState.Closed);

                    if (nAccountID != null)
                    {
                        sAccount = value;
                        CurrencyOperation.AccountID = nAccountID;
                    }
                    else
                    {
                        // An unknown number is still kept as text while AccountID is cleared; the
                        // Account validation reports this only while AccountID is empty.
                        MessageBox.Show("Введенный номер счета не найден!", "Поиск счета", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.No);
                        sAccount = value;
                        CurrencyOperation.AccountID = null;
                    }
                }
                else
                {
                    // Clearing the text also clears the stored account link.
                    sAccount = value;
                    CurrencyOperation.AccountID = null;
                }
            }
        }
        /// <summary>
        /// Клиент.
        /// </summary>
        public RCoClientSourceDoc ClientDoc
        {
            get
            {
                // A null document is not cached, so this block runs again on the next read; a new
                // card gets a document once PresenceClient is true.
                if (objClientDoc == null)
                {
                    if (IsNew)
                    {
                        if (PresenceClient)
                            objClientDoc = new RCoClientSourceDoc(true);
                    }
                    else
                    {
                        // For a stored operation, the client document is keyed by the operation
                        // document ID and is allowed to come back as a new object if loading
                        // fails.
                        objClientDoc = new RCoClientSourceDoc(CurrencyOperation.OperdocID);
                        objClientDoc.IsCreateNewIfLoadFail = true;
                        objClientDoc.Load();

                        // A first address with no type is given the type whose Type is 1 from
                        // address-type collection 8, which may be null if none matches.
                        if (objClientDoc.Client.Addresses.Count > 0 && objClientDoc.Client.Addresses[0].AddressType == null)
                        {
                            var t = RAddressCollectionPull.GetAddressTypeCollection(8).FirstOrDefault(i => i.Type == 1);
                            objClientDoc.Client.Addresses[0].AddressType = t;
                        }
                    }
                    // objClientDoc is already assigned here, so when PresenceClient calls back
                    // into ClientDoc it gets this object instead of building another one.
                    if (objClientDoc != null)
                        objClientDoc.PresenceClient = PresenceClient;
                }

                return objClientDoc;
            }
            set
            {
                objClientDoc = value;
                RaisePropertyChanged(() => ClientDoc);
            }
        }
        /// <summary>
        /// Присутствие клиента.
        /// </summary>
        public bool PresenceClient
        {
            get
            {
                if (!presenceClient.HasValue)
                {
                    // For a new card this short-circuits before touching ClientDoc, which avoids
                    // the mutual call with ClientDoc's getter.
                    if (IsNew || ClientDoc == null)
                        presenceClient = false;
                    else if (!IsNew && ClientDoc.New)
                        presenceClient = false;
                    else
                        presenceClient = true;
                }

                // Computed once and then cached; only the setter changes it afterwards.
                return presenceClient.Value;
            }
            set
            {
                presenceClient = value;
                RaisePropertyChanged("PresenceClient");
            }
        }
        /// <summary>
        /// Сопроводительный документ.
        /// </summary>
        public bool EscortDoc
        {
            get
            {
                // -1 in DocumentID marks the accompanying document; a missing client document
                // reads as false.
                if (ClientDoc != null && ClientDoc.DocumentID == -1)
                    return true;
                else
                    return false;
            }
            set
            {
                // Setting this requires ClientDoc to be non-null; true stores -1 and false clears
                // the ID.
                ClientDoc.DocumentID = value ? (decimal?)(-1) : null;
            }
        }
        /// <summary>
        /// Дата операции.
        /// </summary>
        [RValidateProperty]
        public DateTime? OperDate
        {
            get
            {
                // Stays separate from CurrencyOperation.OperationDate until VirtOnSave copies it
                // across.
                return operationDate;
            }
            set
            {
                operationDate = value;
            }
        }

        #endregion

        #region КОМАНДЫ

        public ICommand ClearPayerClientCommand
        {
            get
            {
                // Each read returns a new command object wrapping ClearClient.
                return new RDelegateCommand(() =>
                {
                    this.ClearClient();
                });
            }
        }
        public ICommand GetPayerClientCommand
        {
            get
            {
                // Each read returns a new command object wrapping GetClient.
                return new RDelegateCommand(() =>
                {
                    this.GetClient();
                });
            }
        }
        public ICommand DeleteCommand
        {
            get
            {
                // Each read returns a new command object wrapping DeleteOperation.
                return new RDelegateCommand(() =>
                {
                    DeleteOperation();
                }
                );
            }
        }

        private void DeleteOperation()
        {
            bool bNeedToLoadProp = true;

            // Confirmation is asked only in edit mode; outside it the deletion goes ahead without
            // a question.
            if (IsEditMode)
            {
                MessageBoxResult msgResult = MessageBox.Show("Удалить запись?",
                                          "Подтверждение операции",
                                          MessageBoxButton.YesNo,
                                          MessageBoxImage.Question,
                                          MessageBoxResult.No);
                if (msgResult == MessageBoxResult.No)
                {
                    bNeedToLoadProp = false;
                }
            }

            if (bNeedToLoadProp)
            {
                try
                {
                    // Both deletions share one transaction, so nothing is committed unless both
                    // calls finish.
                    using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        provider.BeginTransaction(this.ScriptState);

                        // Reading ClientDoc may load the document from storage first; on a new
                        // card without a client it is null and skipped.
                        if (ClientDoc != null)
                        {
                            ClientDoc.Delete(provider);
                            ClientDoc.Save(provider);
                        }

                        if (CurrencyOperation != null)
                        {
                            // Delete followed by Save on the same provider writes the removal
                            // within the open transaction.
                            CurrencyOperation.Delete(provider);
                            CurrencyOperation.Save(provider);
                        }

                        provider.Commit();

                        // The base close is called directly, so the overridden OnCloseCommand does
                        // not add USER_CANCEL after a successful delete.
                        base.OnCloseCommand();
                    }
                }
                catch (RGeneralException ex)
                {
                    // Business errors show their error list; any other exception shows its full
                    // text, and in both cases the card stays open.
                    MessageBox.Show(ex.ErrorCollection.ToString(), "Ошибка удаления");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString(), "Ошибка удаления");
                }
            }
        }

        private void ClearClient()
        {
            // Replaces the selected client with a blank one; ClientDoc must exist, which for a new
            // card means PresenceClient is true.
            ClientDoc.Client = new RHistoricalClient(true);
        }
        private void GetClient()
        {
            var paramList = new RNamedNullableValueList();
            RNamedNullableValue paramValue;

            // Устанавливаем признак рeжима доступности полей "только для чтения"
            if (!EditAttributeClient)
            {
                paramValue = new RNamedNullableValue("READ_ONLY", new NumberWrapper(1));
                paramList.Add(paramValue);
            }
            bool ParamFIO;

            if (ClientDoc.Client != null)
            {
                // The current client ID is always passed; an ID of 0 means no stored client, and
                // the entered details are then sent as search hints.
                paramValue = new RNamedNullableValue("GL_CLID", new NumberWrapper(ClientDoc.Client.ClientId));
                paramList.Add(paramValue);
                if (ClientDoc.Client.ClientId == 0)
                {
                    ParamFIO = false;
                    if (!(string.IsNullOrEmpty(ClientDoc.Client.NAMF)))
                    {
                        paramValue = new RNamedNullableValue("sNAMF", new StringWrapper(ClientDoc.Client.NAMF));
                        paramList.Add(paramValue);
                        ParamFIO = true;
                    }
                    if (!(string.IsNullOrEmpty(ClientDoc.Client.NAMI)))
                    {
                        paramValue = new RNamedNullableValue("sNAMI", new StringWrapper(ClientDoc.Client.NAMI));
                        paramList.Add(paramValue);
                        ParamFIO = true;
                    }
                    if (!(string.IsNullOrEmpty(ClientDoc.Client.NAMO)))
                    {
                        paramValue = new RNamedNullableValue("sNAMO", new StringWrapper(ClientDoc.Client.NAMO));
                        paramList.Add(paramValue);
                        ParamFIO = true;
                    }
                    // Residency is passed only for the values 0 and 1; any other value leaves
                    // nISRS out.
                    if (ClientDoc.Client.Resident == 0)
                    {
                        paramValue = new RNamedNullableValue("nISRS", new NumberWrapper(0));
                        paramList.Add(paramValue);
                    }
                    else if (ClientDoc.Client.Resident == 1)
                    {
                        paramValue = new RNamedNullableValue("nISRS", new NumberWrapper(1));
                        paramList.Add(paramValue);
                    }
                    if (!(string.IsNullOrEmpty(ClientDoc.Client.INN)))
                    {
                        paramValue = new RNamedNullableValue("sCINN", new StringWrapper(ClientDoc.Client.INN));
                        paramList.Add(paramValue);
                    }
                    // Citizenship is passed only when set with a positive ID.
                    if (ClientDoc.Client.Citizenship != null && ClientDoc.Client.Citizenship.ID > 0)
                    {
                        paramValue = new RNamedNullableValue("nCNTR", new NumberWrapper(ClientDoc.Client.Citizenship.ID));
                        paramList.Add(paramValue);
                    }
                    // Added when at least one name part was passed; for example, a client with ID
                    // 0, only NAMF filled and Resident 1 sends GL_CLID 0, sNAMF, nISRS 1 and
                    // UseExternalFIOSetting "1", plus READ_ONLY if editing is not allowed.
                    if (ParamFIO)
                    {
                        paramValue = new RNamedNullableValue("UseExternalFIOSetting", new StringWrapper("1"));
                        paramList.Add(paramValue);
                    }
                }
            }

            ITypicalOperation typicalOperationClient = RTypicalOperation.GetOperation(TypicalOperationSystemName.SL_GetClient);
            getClientActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
            // The handler is attached before Start, and the result is applied in
            // GetClientActivity_Terminated.
            getClientActivity.Terminated += GetClientActivity_Terminated;
            getClientActivity.Start(typicalOperationClient, paramList);
        }
        private void GetClientActivity_Terminated(IActivity sender)
        {
            // Detaching first means this handler runs only once for each GetClient call.
            getClientActivity.Terminated -= GetClientActivity_Terminated;
            if (sender.Result.Status == ActivityResultStatus.Ok)
            {
                // The result object is cast to IBankOperationResult and its Value converted to
                // decimal; 0 means no client was chosen and the current client is kept.
                decimal nClientID = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                if (nClientID != 0)
                {
                    ClientDoc.Client = RHistoricalClient.GetHistoricalClient(nClientID);
                    // Raised explicitly because assigning Client on the document does not go
                    // through the ClientDoc setter.
                    RaisePropertyChanged(() => ClientDoc);
                }
            }
        }

        #endregion

        protected override void OnCloseCommand()
        {
            // Any earlier errors are replaced with USER_CANCEL so the caller sees the card as
            // cancelled.
            ErrorCollection.Clear();
            ErrorCollection.Add(RError.USER_CANCEL);
            base.OnCloseCommand();
        }

        protected override void OnOkCommand()
        {
            bool bNeedToSave = true;
            // The question is asked only when editing an operation with unsaved changes; otherwise
            // the base OK runs at once.
            if (IsEditMode && CurrencyOperation.NeedToSave)
            {
                MessageBoxResult isHandleResult = MessageBox.Show("Сохранить изменения?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                if (isHandleResult == MessageBoxResult.No)
                {
                    // Answering No skips the base OK, so nothing is saved and the card stays open.
                    bNeedToSave = false;
                }
            }

            if (bNeedToSave)
                base.OnOkCommand();
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // A null OperDate leaves the operation's existing date unchanged.
            if (OperDate.HasValue)
            {
                CurrencyOperation.OperationDate = OperDate.Value;
            }

            // A new card with no operation document yet gets one here, built from the operation's
            // ID and type.
            if (IsNew && ScriptState.OperationDocuments.Count == 0)
            {
                RDraftOperationDocument DraftOperationDocument = new RDraftOperationDocument();
                DraftOperationDocument.PrimaryObjectID = this.CurrencyOperation.ID;
                DraftOperationDocument.PrimaryObjectBaseTypeID = this.CurrencyOperation.TypeID;

                ROperationDocument opDocument = (ROperationDocument)ScriptState.CreateOperationDocument(DraftOperationDocument);

                //Сохраняем документ операции
                opDocument.Save(provider);
                opDocument.CompleteElement(provider);

                // The operation and the client document are linked to the new document ID before
                // either is saved further down.
                CurrencyOperation.OperdocID = opDocument.ID;

                if (ClientDoc != null)
                {
                    ClientDoc.ID = opDocument.ID;
                }
            }

            // The registry record is saved only in edit mode and only when it reports changes.
            if (IsEditMode && CurOpeReestr.NeedToSave)
            {
                // With no rate group, the rate start is the operation date, and the operating-day
                // date keeps any earlier value or falls back to the date part of the operation
                // date.
                if (CurrencyOperation.GroupCourseRatesID == null)
                {
                    CurrencyOperation.StartDateCurse = CurrencyOperation.OperationDate;
                    CurrencyOperation.DateOperDayCurse = CurrencyOperation.DateOperDayCurse ?? CurrencyOperation.OperationDate.Date;
                }
                else
                {
                    try
                    {
                        // With a rate group, both dates come from the two adapters; if either call
                        // throws, the no-group rule is used instead.
                        RGetRECDTEF CurrentTransactionForIsGroup = new RGetRECDTEF();
                        CurrentTransactionForIsGroup.Execute();

                        RGetRECRTDT ReestrDate = new RGetRECRTDT();
                        ReestrDate.Execute();

                        CurrencyOperation.StartDateCurse = CurrentTransactionForIsGroup.RECDTEF;
                        CurrencyOperation.DateOperDayCurse = ReestrDate.RECRTDT;
                    }
                    catch (Exception)
                    {
                        CurrencyOperation.StartDateCurse = CurrencyOperation.OperationDate;
                        CurrencyOperation.DateOperDayCurse = CurrencyOperation.DateOperDayCurse ?? CurrencyOperation.OperationDate.Date;
                    }
                }
                RGetReestrLastNumber LastNumberAdapter = new RGetReestrLastNumber(CurrencyOperation.OperationDate, ScriptState.OPID_EMID, ScriptState.OPID_OWID);
                LastNumberAdapter.Execute();
                // The number goes on from the last one for the same operation date and EMID/OWID
                // pair; for example, a last number of 41 gives 42.
                CurOpeReestr.NextNumber = LastNumberAdapter.LastNumber + 1;
                CurOpeReestr.BeginDate = CurrencyOperation.OperationDate.Date;
                CurOpeReestr.SourceID = 0;
                CurOpeReestr.Status = 0;
                CurOpeReestr.ElementCount = 0;
                CurOpeReestr.GroupCourseRatesID = CurrencyOperation.GroupCourseRatesID;
                CurOpeReestr.DateOperDayCurse = CurrencyOperation.DateOperDayCurse;
                CurOpeReestr.StartDateCurse = CurrencyOperation.StartDateCurse;
                // The record's ID is assigned before saving so that the operation below can point
                // to it.
                CurOpeReestr.ID = CurOpeReestr.GetID();
                CurOpeReestr.Save(provider);
            }

            if (IsEditMode && CurrencyOperation.NeedToSave)
            {
                // Runs after the registry save so that the operation stores the registry ID just
                // set.
                CurrencyOperation.ListOperationID = CurOpeReestr.ID;
                CurrencyOperation.Save(provider);
            }

            if (IsEditMode && ClientDoc != null)
            {
                // Client no longer present but a stored document exists: the document is deleted.
                if (!PresenceClient && !ClientDoc.New)
                {
                    ClientDoc.Delete(provider);
                    ClientDoc.Save(provider);
                }
                else if (PresenceClient)
                {
                    // A present client is saved only when the document or its selected identity
                    // document reports changes.
                    if (ClientDoc.NeedToSave || ClientDoc.SelectedClientIdentDoc.NeedToSave)
                    {
                        ClientDoc.PresenceClient = PresenceClient;
                        ClientDoc.Save(provider);
                    }
                }
            }

            // The base save runs last, after all of this card's objects have been written through
            // the same provider.
            base.VirtOnSave(provider, okCommandParam);
        }


        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // The attribute checks run first, and the property-specific errors below are added to
            // the same collection.
            var collection = base.VirtCheckValue(propName, propValue); // проверка атрибутом [RValidateProperty]

            switch (propName)
            {
                // Дата операции
                case "OperDate":
                    // A missing date adds one error; a set date adds nothing here.
                    if (OperDate == null)
                    {
                        IError error = new RError("Не задана дата и время начала операции! Формат даты ДД.ММ.ГГГГ ЧЧ:ММ:СС");
                        collection.Add(error);
                    };
                    break;

                // вид операции
                case "CodeOperation":
                    if (CurrencyOperation.CodeOperation == null)
                    {
                        IError error = new RError("Не задан код вида операции!");
                        collection.Add(error);
                    };
                    break;

                // номер корреспондирующего счета
                case "Account":
                    // An empty account is accepted; only text that did not resolve to an account
                    // ID produces an error.
                    if (!string.IsNullOrEmpty(Account))
                    {
                        if (!CurrencyOperation.AccountID.HasValue)
                        {
                            IError error = new RError("Номер корреспондирующего счета не определен!");
                            collection.Add(error);
                        }
                    }
                    break;

                default:
                    break;
            }

            return collection;
        }
    }
}
