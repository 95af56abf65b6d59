// RAccountRestrictionDocumentViewModel.cs


#region using directives

using System;
using QUARATOR.Common;
using System.Linq;
using QUARATOR.Core;
using System.Windows;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using System.Linq.Expressions;
using QUARATOR.Business.Document;
using QUARATOR.Business.BankAgreement;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Interfaces;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Controls;
using QUARATOR.Business.TreasuryOperation;
using QUARATOR.Business.Client;
using QUARATOR.Documents.DALDAVEL.Applications.Activities;
using QUARATOR.Client.DALDAVEL;

#endregion using directives


namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// ViewModel для имени класса активности "QUARATOR.Documents.DALDAVEL.Applications.Activities.RAccountRestrictionDocumentActivity" 
    /// </summary>
    public class RAccountRestrictionDocumentViewModel : RBaseEditablePhaseViewModel
    {
        #region Fields

        /// <summary>
        /// Основная активность
        /// </summary>
        private RAccountRestrictionDocumentActivity wMactivity;

        /// <summary>
        /// Документ на ограничения по счету
        /// </summary>
        private RAccountRestrictionDocument document;

        /// <summary>
        /// Счет Документа на ограничения счета
        /// </summary>
        private RAccount account;

        /// <summary>
        /// Типовые ограничения
        /// </summary>
        private IEnumerable<ITypicalRestriction> restrictionTypes;

        /// <summary>
        /// Категория типового ограничения
        /// </summary>
        private TypicalRestricitonCategory restrictionCategory;

        /// <summary>
        /// Категория ограничения, переданная как параметр в виде целого числа (процедура платежного документа, 
        /// так как процедура - это только целое число)
        /// </summary>
        private TypicalRestricitonCategory presetRestrictionCategory;

        #endregion Fields


        #region .ctor

        /// <summary>
        /// Конструктор по умолчанию класса "RAccountRestrictionDocumentViewModel"
        /// </summary>
        /// <param name="activity">основная активность</param>
        public RAccountRestrictionDocumentViewModel(IActivity activity)
            : base(activity)
        {
            // The activity must be a RAccountRestrictionDocumentActivity. The "as" cast yields
            // null for any other type, and the next line then dereferences wMactivity, so the
            // constructor fails before any of the view model is set up.
            wMactivity = activity as RAccountRestrictionDocumentActivity;

            //Задает режим отображения формы			
            EditMode = (ViewModelEditMode)wMactivity.WorkingMode;

            //Пытаемся получить счет, по которому необходимо завести ограничение, если он был задан
            if (!wMactivity.AccountID.IsNull)
            {
                // The account is assigned through the Account property rather than the field, so
                // both Account and AccountName change notifications fire. The doubled Value
                // unwraps the activity parameter into the decimal ID that the RAccount constructor
                // takes.
                Account = new RAccount(wMactivity.AccountID.Value.Value);
            }

            // The constructor starts from None. OnInitialize may later replace it, but only in New
            // mode and only when the activity supplies a category ID that is a defined enum value.
            PresetRestrictionCategory = TypicalRestricitonCategory.None;
        }

        #endregion .ctor

        
        #region Properties

        #region Public

        /// <summary>
        /// Категория ограничения, заданная при запуске
        /// </summary>
        public TypicalRestricitonCategory PresetRestrictionCategory 
        { 
            get
            {
                return presetRestrictionCategory;
            } 
            set
            {
                presetRestrictionCategory = value;
                // Raising the notification lets the view react to a preset that is set during
                // initialization, after the constructor has run.
                RaisePropertyChanged(() => PresetRestrictionCategory);
            }
        }


        /// <summary>
        /// Документ на ограничения по счету
        /// </summary>
        public RAccountRestrictionDocument Document
        {
            get
            {
                return document;
            }
            set
            {
                document = value;
                // Only this property is notified. The document-backed properties below read
                // through Document, so whoever replaces the document raises their notifications
                // separately, as OnInitialize does for Currency, SourceSumAmount and SourceCount.
                RaisePropertyChanged(() => Document);
            }
        }

        /// <summary>
        /// Счет Документа на ограничения счета
        /// </summary>
        public RAccount Account
        {
            get
            {
                return account;
            }
            set
            {
                account = value;
                // The account is stored as given, without validation. A null account is allowed
                // and is reported later by CheckDocument through AccountName.
                RaisePropertyChanged(() => Account);
                // AccountName has no setter or field of its own and is computed from Account, so
                // it must be re-announced whenever Account changes.
                RaisePropertyChanged(() => AccountName);
            }
        }

        /// <summary>
        /// Номер счета
        /// </summary>
        public string AccountName 
        {
            get
            {
                // Without an account the name is the empty string. CheckDocument relies on this
                // and reports the "AccountName" error because string.IsNullOrEmpty is true.
                if (Account == null)
                    return string.Empty;
                return Account.Name;
            }
        }


        /// <summary>
        /// Признак того, что форма предназначена только для просмотра (редактирование запрещено)
        /// </summary>
        /// <remarks>
        /// В режиме NEW и EDIT данное свойство всегда возвращает false. 
        /// </remarks>
        /// <returns>true - форма предназначена только для просмотра</returns>
        public bool IsReadOnly
        {
            get
            {
                // Only View and Delete count as read-only. New, Edit and any other mode leave the
                // form editable.
                return (EditMode == ViewModelEditMode.View || EditMode == ViewModelEditMode.Delete);
            }
        }

        #region Свойства, связанные с документом

        /// <summary>
        /// Дата начала действия ограничения
        /// </summary>
        public DateTime? DocumentStartDate
        {
            get
            {
                // All document-backed properties dereference Document, and Document is only
                // assigned in OnInitialize. Reading or setting them earlier throws.
                return Document.StartDate;
            }
            set
            {
                // The start date is stored on the document first, and the restriction's BeginDate
                // is then copied from Document.StartDate. Because of this order the restriction
                // always receives exactly what the document kept.
                Document.StartDate = value;
                RaisePropertyChanged(() => DocumentStartDate);
                Document.Restriction.BeginDate = Document.StartDate;
                // Every edit to a validated field re-runs the full CheckDocument. The error set
                // shown in the form then reflects the latest state, for example a finish date that
                // now falls before the new start date.
                CheckDocument();
            }
        }

        /// <summary>
        /// Дата окончания действия ограничений
        /// </summary>
        public DateTime? DocumentFinishDate
        {
            get
            {
                return Document.FinishDate;
            }
            set
            {
                // This mirrors the start date: the document gets the value first, then the
                // restriction's EndDate is copied from it and validation runs again.
                Document.FinishDate = value;
                RaisePropertyChanged(() => DocumentFinishDate);
                Document.Restriction.EndDate = Document.FinishDate;
                CheckDocument();
            }
        }

        #endregion Свойства, связанные с документом

        #region Свойства, связанные с ограничением

        /// <summary>
        /// Категории типовых ограничений, доступных пользователю
        /// </summary>
        public IDictionary<TypicalRestricitonCategory, string> RestrictionCategories
        {
            get
            {
                // A list snapshot of the configured typical restrictions is taken, so Exists can
                // be used inside the query below. The snapshot is rebuilt on every get, and
                // nothing is cached.
                var allRsts = REnvironment.Current.SystemPreferences.TypicalRestrictionCollection.ToList();
                // The result keeps only the five listed categories, and of those only the ones
                // with at least one configured typical restriction, sorted by display text. For
                // example, if no restriction has LimitCategory Sum, then Sum is absent and
                // OnInitialize will not preselect it even when preset.
                return (from kvp in EnumUtility.GetDictionary<TypicalRestricitonCategory>(false)
                        where
                            (kvp.Key == TypicalRestricitonCategory.Time ||
                            kvp.Key == TypicalRestricitonCategory.Sum ||
                            kvp.Key == TypicalRestricitonCategory.DocTypeTime ||
                            kvp.Key == TypicalRestricitonCategory.DocTypeSum ||
                            kvp.Key == TypicalRestricitonCategory.Common)
                            && allRsts.Exists(c => c.LimitCategory == kvp.Key)
                        orderby kvp.Value
                        select kvp).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            }
        }

        /// <summary>
        /// Категория типового ограничения (применяется для фильтрации типовых ограничений)
        /// </summary>
        public TypicalRestricitonCategory RestrictionCategory
        {
            get
            {
                return restrictionCategory;
            }
            set
            {
                // Changing the category does not clear RestrictionType. A type chosen under the
                // previous category stays on the restriction until the user picks another one.
                restrictionCategory = value;
                RaisePropertyChanged(() => RestrictionCategory);
                // Nulling the cache makes the next RestrictionTypes get rebuild the query for the
                // new category. The notification that follows makes the view re-read the list.
                restrictionTypes = null;
                RaisePropertyChanged(() => RestrictionTypes);
                CheckDocument();
            }
        }

        /// <summary>
        /// Типовые ограничения, доступные пользователю и отвечающие выбранной категории
        /// </summary>
        public IEnumerable<ITypicalRestriction> RestrictionTypes
        {
            get
            {
                // The list is built lazily and only for a real category. With None it stays null,
                // so bound controls get no items rather than every restriction.
                if (restrictionTypes == null && RestrictionCategory != TypicalRestricitonCategory.None)
                {
                    // The stored value is a deferred LINQ query, not a list. Each enumeration
                    // re-reads TypicalRestrictionCollection, and only the query itself is cached
                    // until the category changes.
                    restrictionTypes = from r in REnvironment.Current.SystemPreferences.TypicalRestrictionCollection
                                       where r.LimitCategory == RestrictionCategory
                                       orderby r.Name
                                       select r;
                }
                return restrictionTypes;
            }
        }

        /// <summary>
        /// Выбранное типовое ограничение
        /// </summary>
        public ITypicalRestriction RestrictionType
        {
            get
            {
                return Document.Restriction.RestrictionType;
            }
            set
            {
                // The selection is written straight to the restriction. The getter reads it back
                // from there, so the restriction is the only place where it is held.
                Document.Restriction.RestrictionType = value;
                RaisePropertyChanged(() => RestrictionType);
                // Choosing a new type resets both limits through their properties. Each reset
                // raises its own notification and runs CheckDocument, so with one assignment the
                // validation runs three times in total.
                SourceSumAmount = null;
                SourceCount = null;
                if (RestrictionType != null)
                {
                    // The restriction takes its flag from the selected typical restriction.
                    // Clearing the selection to null leaves the previous flag on the restriction.
                    Document.Restriction.Flag = RestrictionType.Flag;
                }
                CheckDocument();
            }
        }

        #endregion Свойства, связанные с ограничением

        #region Данные карточки

        /// <summary>
        /// Номер ограничения
        /// </summary>
        public string DocumentNumber
        {
            get
            {
                return Document.Name;
            }
            set
            {
                Document.Name = value;
                RaisePropertyChanged(() => DocumentNumber);
                CheckDocument();
            }
        }

        /// <summary>
        /// Полный список доступных валют
        /// </summary>
        public RCurrencyCollection Currencies
        {
            get
            {
                // Every instance returns the same shared collection; the view model adds no
                // filtering by account or restriction.
                return RCurrencyCollection.CurrencyServicingCollection;
            }
        }

        /// <summary>
        /// Выбранная валюта лимита
        /// </summary>
        public ICurrency Currency
        {
            get
            {
                return Document.Restriction.SourceSum.Currency;
            }
            set
            {
                // Setting the currency runs no validation, because CheckDocument never inspects
                // it.
                Document.Restriction.SourceSum.Currency = value;
                RaisePropertyChanged(() => Currency);
            }
        }

        /// <summary>
        /// Сумма лимита
        /// </summary>
        public decimal? SourceSumAmount 
        {
            get
            {
                return Document.Restriction.SourceSum.Amount;
            }
            set
            {
                // The amount is nullable. CheckDocument treats both null and 0 as "not set" when
                // the selected type has SummaCountersEnabled.
                Document.Restriction.SourceSum.Amount = value;
                RaisePropertyChanged(() => SourceSumAmount);
                CheckDocument();
            }
        }

        /// <summary>
        /// Количество операций лимита
        /// </summary>
        public decimal? SourceCount
        {
            get
            {
                return Document.Restriction.SourceCount;
            }
            set
            {
                // The count is also a nullable decimal, and 0 is rejected the same way as null
                // when the type has OperationCountersEnabled.
                Document.Restriction.SourceCount = value;
                RaisePropertyChanged(() => SourceCount);
                CheckDocument();
            }
        }

        #endregion Данные карточки

        #endregion Public

        #endregion Properties

               
        #region Operations

        #region Protected overridden

        /// <summary>
        /// Инициализация формы
        /// </summary>
        protected override void OnInitialize()
        {
            // The base initialization runs before the switch. The mode-specific setup therefore
            // runs on top of whatever state the base class prepared.
            base.OnInitialize();

            try
            {
                switch (EditMode)
                {
                    case ViewModelEditMode.New:
                        // New mode cannot work without an account, because the document's account
                        // and its currency both come from it. The constructor only fills Account
                        // when the activity passed an AccountID.
                        if (Account == null)
                        {
                            throw new RGeneralException("Не указан ИД счета, для которого заводится документ на ограничение");
                        }

                        // Создание документа по управлению ограничением на счет
                        Document = new RAccountRestrictionDocument(true);

                        //Основные атрибуты из параметров автоматизированного рабочего места пользователя
                        Document.Account = Account;
                        // The document number is generated from the database system date. The same
                        // date becomes the default start date, so number and start date agree.
                        Document.GenerateNumber(REnvironment.Current.SystemPreferences.DBSysdate);
                        Document.CreationUser = ScriptState.User;
                        
                        //Редактируемые атрибуты документа
                        DocumentStartDate = REnvironment.Current.SystemPreferences.DBSysdate;
                        // The limit currency defaults to the account's currency. The user can
                        // change it afterwards through the Currency property.
                        Currency = Account.Currency;

                        //Если пользователь заранее знает, ограничения какой категории ему нужны, он может передать это в процедуру
                        if (!wMactivity.TypicalRestrictionCategoryID.IsNull)
                        {
                            // The activity parameter is a number, so it is cast to int and then to
                            // the enum. Enum.IsDefined rejects values with no enum member, for
                            // example 99, and the preset then stays None.
                            var restrictionCategory = (TypicalRestricitonCategory)(int)wMactivity.TypicalRestrictionCategoryID.Value.Value;
                            if (Enum.IsDefined(typeof(TypicalRestricitonCategory), restrictionCategory))
                            {
                                PresetRestrictionCategory = restrictionCategory;
                            }
                        }
                        // ... и задает ее
                        if (PresetRestrictionCategory != TypicalRestricitonCategory.None && RestrictionCategories.ContainsKey(PresetRestrictionCategory))
                        {
                            // The preset is applied only if RestrictionCategories currently offers
                            // it. A preset whose category has no configured restrictions is kept
                            // in PresetRestrictionCategory but not selected.
                            RestrictionCategory = PresetRestrictionCategory;
                        }

                        break;
                        
                    default:
                        // Every mode other than New works on an existing document, found through
                        // the operation's documents. Anything other than exactly one document
                        // aborts with OPERDOC004 and the operation ID.
                        if (ScriptState.OperationDocuments.Count != 1)
                        {
                            throw new RGeneralException("OPERDOC004", ScriptState.OPID.ToString());
                        }
                        if (ScriptState.OperationDocuments.Count == 1)
                        {
                            // After the check above, this branch is the only path reachable here.
                            // The first operation document's PrimaryObjectID identifies the
                            // restriction document to load.
                            decimal primaryObjectID = ScriptState.OperationDocuments[0].PrimaryObjectID;

                            Document = new RAccountRestrictionDocument(primaryObjectID);
                            Document.Load();
                            
                            // The "as" cast leaves Account null if the loaded account is not an
                            // RAccount. AccountName is then empty, and CheckDocument flags it.
                            Account = Document.Account as RAccount;
                            // The category is taken from the loaded restriction type, so
                            // RestrictionType must be non-null after Load. Setting it through the
                            // property also resets the RestrictionTypes cache so the list matches
                            // the type.
                            RestrictionCategory = RestrictionType.LimitCategory;

                            // These three properties have no backing fields, and Document has just
                            // been replaced. Without these notifications the view would keep
                            // showing values from before the load.
                            RaisePropertyChanged(() => Currency);
                            RaisePropertyChanged(() => SourceSumAmount);
                            RaisePropertyChanged(() => SourceCount);
                        }
                        break;
                }

                // Both branches end here, so the form opens with the errors that apply to the new
                // or loaded document.
                CheckDocument();
            }
            catch (RGeneralException ex)
            {
                // An initialization failure is shown to the user, then copied into the script
                // state's errors. The activity is then terminated, so the form does not continue
                // with a partly built document.
                ShowErrors(ex.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                Activity.Terminate();
            }
        }

        /// <summary>
        /// Метод проверки модели
        /// </summary>
        private void CheckDocument()
        {
            // Validation rebuilds the error set from scratch each time. Each error key is the name
            // of the property it concerns, so the message can attach to the matching field.
            ClearErrors();
            if (RestrictionType == null)
            {
                AddError("RestrictionType", "Не задано типовое ограничение");
            }
            if (string.IsNullOrEmpty(AccountName))
            {
                AddError("AccountName", "Не указан номер счета");
            }
            if (string.IsNullOrEmpty(DocumentNumber))
            {
                AddError("DocumentNumber", "Не задан номер документа");
            }
            if (RestrictionCategory == TypicalRestricitonCategory.None)
            {
                AddError("RestrictionCategory", "Не задана категория ограничения");
            }
            if (DocumentStartDate != null)
            {
                // The dates are compared only when both are present. Equal dates pass, and a
                // finish one day before the start is rejected.
                if (DocumentFinishDate != null && DocumentFinishDate < DocumentStartDate)
                {
                    AddError("DocumentFinishDate", "Дата окончания действия меньше даты начала действия");
                }
            }
            if (RestrictionType != null)
            {
                // The limit checks depend on the selected typical restriction. A type with only
                // OperationCountersEnabled requires a count but accepts an empty sum.
                if (RestrictionType.SummaCountersEnabled && (SourceSumAmount == null || SourceSumAmount == 0))
                {
                    AddError("SourceSumAmount", "Не задана сумма ограничения");
                }
                if (RestrictionType.OperationCountersEnabled && (SourceCount == null || SourceCount == 0))
                {
                    AddError("SourceCount", "Не задано разрешенное число операций");
                }
            }

        }


        /// <summary>
        /// Удаление документа по управлению ограничением на счет
        /// </summary>
        private void DeleteDocument()
		{
            // The provider comes from a pool and is disposed by the using block whether the delete
            // succeeds or fails.
            using (var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    saveProvider.BeginTransaction(ScriptState);
                    this.Document.Delete(saveProvider);
                    saveProvider.Commit();
                }
                catch (RGeneralException ex)
                {
                    // Any failure rolls back an open transaction. The failure is then rethrown as
                    // RGeneralException, so OnOkCommand's single catch handles both kinds of
                    // error.
                    if (saveProvider.IsTransactionActive)
                        saveProvider.Rollback();
                    throw new RGeneralException(ex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    if (saveProvider.IsTransactionActive)
                    {
                        saveProvider.Rollback();
                    }
                    // Errors of other kinds lose their type here; only their text survives, inside
                    // a new RGeneralException.
                    throw new RGeneralException(ex.ToString());
                }
            }
		}

        /// <summary>
        /// Сохранение документа по управлению ограничением на счет
        /// </summary>
        private bool SaveDocument()
        {
            //признак того, что были предупреждения
            bool someDataExists = false;
            // The result flag turns true only after a successful Commit, in either the first
            // attempt or the retry.
            bool allDataSaved = false;
            try
            {
                // The first attempt rethrows every failure as RGeneralException, and the outer
                // catch turns it into a message shown to the user.
                using (var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        saveProvider.BeginTransaction(ScriptState);
                        this.Document.Save(saveProvider);
                        saveProvider.Commit();
                        allDataSaved = true;
                    }
                    catch (RGeneralException ex)
                    {
                        if (saveProvider.IsTransactionActive)
                            saveProvider.Rollback();
                        throw new RGeneralException(ex.ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        if (saveProvider.IsTransactionActive)
                        {
                            saveProvider.Rollback();
                        }
                        throw new RGeneralException(ex.ToString());
                    }
                }
            }
            catch (RGeneralException ex)
            {
                // ShowErrors both displays the errors and returns the flag that decides whether a
                // second save is attempted. If it returns false, the save is abandoned and false
                // is returned.
                someDataExists = ShowErrors(ex.ErrorCollection);
            }
            if (!allDataSaved)
            {
                if (someDataExists)
                {
                    // The retry uses a fresh provider and transaction, because the first one was
                    // rolled back and disposed.
                    using (var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        try
                        {
                            saveProvider.BeginTransaction(ScriptState);
                            this.Document.Save(saveProvider);
                            saveProvider.Commit();
                            // A retry that succeeds outright also counts as saved.
                            allDataSaved = true;
                        }
                        catch (RGeneralException ex)
                        {
                            //выводим сообщение об ошибке только в случае если есть не только предупреждения
                            if (!ex.ErrorCollection.ContainsOnlyWarnings)
                            {
                                // On the retry, a failure containing any real error rolls back and
                                // throws to the caller. A failure made only of warnings is
                                // committed as if it had succeeded.
                                if (saveProvider.IsTransactionActive)
                                    saveProvider.Rollback();
                                throw new RGeneralException(ex.ErrorCollection);
                            }
                            //иначе делаем Commit изменений
                            saveProvider.Commit();
                            // A commit made despite warnings still counts as a successful save.
                            allDataSaved = true;
                        }
                    }
                }
                else
                {
                    allDataSaved = false;
                }
            }
           
            // The return value lets OnOkCommand close the form only when the document was actually
            // committed.
            return allDataSaved;
        }


        /// <summary>
		/// Событие: действие по команде OK
		/// </summary>
        protected override void OnOkCommand()
        {
            // The same flag first records the user's confirmation and then the outcome of the save
            // or delete. Only when both are positive does the base OK handling run.
            bool isSave = true;
            switch (EditMode)
            {
                case ViewModelEditMode.New:
                case ViewModelEditMode.Edit:
                    // Any answer other than Yes cancels, and the form stays open with the edits
                    // intact.
                    if (MessageBox.Show("Сохранить документ по управлению ограничением на счет?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        isSave = false;
                    }
                    break;

                case ViewModelEditMode.Delete:
                    if (MessageBox.Show("Удалить документ по управлению ограничением на счет?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        isSave = false;
                    }
                    break;

                // View and any other mode skip both the prompt and the persistence step, and go
                // straight to the base OK handling.
                default:
                    break;
            }
            if (isSave)
            {
                try
                {
                    switch (EditMode)
                    {
                        case ViewModelEditMode.New:
                        case ViewModelEditMode.Edit:
                            if (EditMode == ViewModelEditMode.New)
                            {
                                // Only a new document gets its restriction linked to it and its
                                // restriction state derived from the document state. New maps to
                                // New, InForce to EnteredInOperDay and Opened to Opened, and any
                                // other state leaves the restriction state unchanged.
                                this.Document.Restriction.Owner = Document;
                                // Если документ "Новый"
                                if (Document.ApplicationState == AccountRestrictionDocumentState.New)
                                {
                                    // Ограничение "Новое"
                                    Document.Restriction.ApplicationState = RObjectRestrictionState.New;
                                }

                                // Если документ "Документ введен в ОД"
                                if (Document.ApplicationState == AccountRestrictionDocumentState.InForce)
                                {
                                    // Ограничение "Введено в операционный день"
                                    Document.Restriction.ApplicationState = RObjectRestrictionState.EnteredInOperDay;
                                }

                                // Если документ "Документ открыт"
                                if (Document.ApplicationState == AccountRestrictionDocumentState.Opened)
                                {
                                    // Ограничение "Открыто"
                                    Document.Restriction.ApplicationState = RObjectRestrictionState.Opened;
                                }
                            }
                            // The save result overwrites the confirmation flag, so a failed save
                            // keeps the form open.
                            isSave = SaveDocument();

                            // The document ID is written back to the activity whatever
                            // SaveDocument returned, so the caller receives the ID even when the
                            // save did not commit.
                            wMactivity.DocumentID.Value = Document.ID;
                            break;
                        case ViewModelEditMode.Delete:
                            // Delete has no return value. Its errors arrive as RGeneralException
                            // and are handled by the catch below.
                            DeleteDocument();
                            break;

                        default:
                            break;
                    }

                }
                catch (RGeneralException ex)
                {
                    // A failed save or delete shows its errors and blocks the base OK handling, so
                    // the user can correct the data or cancel.
                    isSave = false;
                    ShowErrors(ex.ErrorCollection);
                }
            }
            if (isSave)
            {
                // The base OK handling runs only after a confirmed and successful operation, or in
                // modes that persist nothing.
                base.OnOkCommand();
            }
           
        }


        /// <summary>
		/// Событие: действие по команде Закрыть
		/// </summary>
        protected override void OnCloseCommand()
        {
            // Closing discards any errors gathered so far. In every mode except View it then
            // records a single USER_CANCEL error in the script state.
            ScriptState.ErrorCollection.Clear();
            if (EditMode != ViewModelEditMode.View)
                ScriptState.AddError("USER_CANCEL", "");
            base.OnCloseCommand();
        }

        #endregion Protected overridden

        #endregion Operations

    }
}
