/*
 * Edits a single letter of credit in one of five work modes taken from the activity. The LC
 * property builds a new document from the activity's bank, client, agreement and account IDs in
 * Create mode and loads an existing one in other modes, then subscribes to its property changes.
 * Those changes go to handlers that refresh dependent view properties, keep Period and TermDate in
 * step through the _isChangeTermDate guard, and exchange the legal and individual data with copies
 * kept in the _old fields when the payer or recipient type flips. Commands for tariff, account
 * search, trust rows and partial payment groups all act on the same document. Ok and Confirm set
 * the activity result to 1, Refuse sets it to 0, and Close sets -1 only when nothing was set
 * before.
 */
#region using

using System;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Agree;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.ClearingHouse;
using QUARATOR.Business.Client;
using QUARATOR.Business.Document;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypicalOperation;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Payment.LetterOfCredit;
using QUARATOR.Payment.LetterOfCredit.Service;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.Protocol.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Bank;
using System.ComponentModel;
using QUARATOR.Legal;
using QUARATOR.Client;
using QUARATOR.Business.Legal;
using QUARATOR.Collection;

#endregion

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Keeps one letter of credit document in _lc and exposes it to the view as LC. Alongside it
    /// the class holds mode flags derived from WorkMode, lookup lists cached per view model,
    /// typical operations for picking clients, agreements and banks, and commands that set the
    /// activity's Result before closing. Payer and recipient data are handled by paired members
    /// that differ only in which side of the document they touch.
    /// </summary>
    public class LetterOfCreditViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Режимы работы с Аккредитивом
        /// </summary>
        public enum WorkModeLC
        {
            #region Формы работы
            /// <summary>
            /// Просмотр.
            /// </summary>
            Read = 0,
            /// <summary>
            /// Создание.
            /// </summary>
            Create = 1,
            /// <summary>
            /// Полное редактирование.
            /// </summary>
            EditFull = 2,
            /// <summary>
            /// Редактирование доступных полей.
            /// </summary>
            Edit = 3,
            /// <summary>
            /// Подтверждение.
            /// </summary>
            Control = 4

            #endregion
        }

        /// <summary>
        /// Сторона Аккредитива
        /// </summary>
        private enum EClietVid
        {
            /// <summary>
            /// Chooses the side for the shared helpers _setClientType, _setClient, _setAgree,
            /// _setAccount, _getClient and _getAgree, which read and write either the Payer* or the
            /// Recip* properties of the document.
            /// </summary>
            Payer = 0,
            Recip = 1
        }

        #region Поля

        /// <summary>
        /// The constructor's activity cast to its concrete type. It supplies the work mode, the
        /// bank, client, agreement and account IDs, and the defaults used when a new document is
        /// built. It also receives Result when the window is confirmed, refused or closed.
        /// </summary>
        private LetterOfCreditActivity _lcActivity;

        /// <summary>
        ///  Fields work mode LC.
        /// </summary>
        private WorkModeLC _workMode;

        /// <summary>
        /// Set by _lcCreateNew from the computed letter type: true for types 1191 and 1192, the
        /// same cases in which the payer is marked as a bank client.
        /// </summary>
        private bool _IsPayerOnlyClient;

        /// <summary>
        /// _lcCreateNew sets this to false for every letter type, unlike the payer flag.
        /// </summary>
        private bool _IsRecipOnlyClient;

        /// <summary>
        /// Filled lazily by the LC getter or replaced through the LC setter. Both paths attach
        /// _lc_PropertyChanged, so the view model reacts to every later change of the document.
        /// </summary>
        private RLetterCredit _lc;

        /// <summary>
        /// Клиент юр лицо
        /// </summary>
        private RHistoricalLegal _oldPayerLegal;

        /// <summary>
        /// Представитель Клиента юр лица
        /// </summary>
        private RHistoricalClient _oldPayerLegalAgent;

        /// <summary>
        /// Клиент физ лицо
        /// </summary>
        private RHistoricalClient _oldPayerIndivid;

        /// <summary>
        /// Agreement, account and typed account number of the payer type that is not currently
        /// selected. On each PayerType change they are exchanged with the document's current
        /// values, so they always hold the other type's set rather than the data of one fixed type.
        /// </summary>
        private RBaseAgree _oldPayerAgree;

        private RAccount _oldPayerAccount;

        /// <summary>
        /// Starts empty, so the first PayerType switch writes an empty account number to the
        /// document rather than null.
        /// </summary>
        private string _oldPayerAccountNum = string.Empty;

        /// <summary>
        /// Identity document chosen for the individual payer before a switch to the legal type.
        /// Only its ID is used, to find the matching document again after switching back.
        /// </summary>
        private RHistoricalClientIdentDoc _oldPayerIdentDoc;

        /// <summary>
        /// Клиент юр. лицо
        /// </summary>
        private RHistoricalLegal _oldRecipLegal;

        /// <summary>
        /// Представитель Клиента юр лица
        /// </summary>
        private RHistoricalClient _oldRecipLegalAgent;

        /// <summary>
        /// Individual recipient saved when RecipType changes to the legal type, and put back on the
        /// document when the type returns to individual.
        /// </summary>
        private RHistoricalClient _oldRecipIndivid;

        /// <summary>
        /// Recipient counterpart of _oldPayerAgree. It is exchanged with RecipAgree on every
        /// RecipType change, together with the account and its number.
        /// </summary>
        private RBaseAgree _oldRecipAgree;

        private RAccount _oldRecipAccount;

        /// <summary>
        /// Starts empty for the same reason as _oldPayerAccountNum: the first RecipType switch
        /// writes an empty number onto the document.
        /// </summary>
        private string _oldRecipAccountNum = string.Empty;

        private RHistoricalClientIdentDoc _oldRecipIdentDoc;

        /// <summary>
        /// Both type selectors start visible. _setClientType and _setAccount turn them off when the
        /// activity or a loaded agreement or account fixes the client type, and nothing in this
        /// class turns them back on.
        /// </summary>
        private bool _isVisiblePayerType = true;

        private bool _isVisibleRecipType = true;

        /// <summary>
        /// Set when a new document is created with type 1192. It is set again whenever the
        /// document's IsIrrevocable changes, and then IsIrrevocable must also be true.
        /// </summary>
        private bool _IsVisibleRequreConfirmExec;

        /// <summary>
        /// Выбранный период
        /// </summary>
        private INamedValue _period;

        /// <summary>
        /// Guard between Period and TermDate. Normally it is true, so choosing a period rewrites
        /// TermDate. It is false only while a TermDate change on the document is being handled, so
        /// the Period recalculated from the dates does not write TermDate back.
        /// </summary>
        private bool _isChangeTermDate = true;

        /// <summary>
        /// Список возможных сроков
        /// </summary>
        private INamedValueCollection _periodsList;

        /// <summary>
        /// Список подразделений обслуживания
        /// </summary>
        private INamedValueCollection _departmentsList;

        /// <summary>
        /// Список целей
        /// </summary>
        private INamedValueCollection _purposesList;

        /// <summary>
        /// Выбранный доверенное лицо плательщика
        /// </summary>
        private RLetterCreditTrust _selectedPayerTrust;

        /// <summary>
        /// Выбранный доверенное лицо получателя
        /// </summary>
        private RLetterCreditTrust _selectedRecipTrust;

        /// <summary>
        /// Trust row commands are created on first access and then reused. The other commands are
        /// built anew on every get.
        /// </summary>
        private ICommand _AddPayerTrustRow;

        private ICommand _DeletePayerTrustRow;
        private ICommand _AddRecipTrustRow;
        private ICommand _DeleteRecipTrustRow;

        /// <summary>
        /// Each typical operation is looked up once and cached in its field. The parameter field
        /// next to it is overwritten with a new list on every read of the matching property.
        /// </summary>
        private ITypicalOperation _getClientTypicalOperation = null;

        private RNamedNullableValueListBase _getClientTypicalOperationParameters;

        private ITypicalOperation _getLegalTypicalOperation = null;

        private RNamedNullableValueListBase _getLegalTypicalOperationParameters;

        private ITypicalOperation _getPayerIndividualAgreeTypicalOperation = null;

        private RNamedNullableValueListBase _getPayerIndividualAgreeTypicalOperationParameters;

        private ITypicalOperation _getPayerLegalAgreeTypicalOperation = null;

        private RNamedNullableValueListBase _getPayerLegalAgreeTypicalOperationParameters;

        private ITypicalOperation _getRecipIndividualAgreeTypicalOperation = null;

        private RNamedNullableValueListBase _getRecipIndividualAgreeTypicalOperationParameters;

        private ITypicalOperation _getRecipLegalAgreeTypicalOperation = null;

        private RNamedNullableValueListBase _getRecipLegalAgreeTypicalOperationParameters;

        /// <summary>
        /// Поле для типового объекта для работы с банком.
        /// </summary>
        private ITypicalOperation _bankSelector;

        /// <summary>
        /// Backing field for PartialPaymentGroupActivity. ShowGroupPartialPayment sets it to null
        /// before each use, so every call starts a newly created activity.
        /// </summary>
        private LetterOfCreditGroupPartialPaymentActivity _partialPaymentGroupActivity;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Reads the work mode from the activity and derives the window title from it. The document
        /// itself is created or loaded lazily by the LC getter, which the title code reaches in
        /// every mode except Create.
        /// </summary>
        public LetterOfCreditViewModel(IActivity activity)
            : base(activity)
        {
            _lcActivity = activity as LetterOfCreditActivity;

            // Any other activity type is terminated, because the rest of the class works with the
            // LetterOfCreditActivity members.
            if (_lcActivity == null)
            {
                activity.Terminate();
            }

            // The numeric work mode from the activity is cast straight to WorkModeLC; for example,
            // 3 gives Edit. It must be set before anything reads LC, because the LC getter decides
            // between creating and loading by looking at WorkMode.
            WorkMode = (WorkModeLC)_lcActivity.WorkMode.Value.Value;

            UseStandardUserConfirmFramework = true;

            // Every mode except Create reads LC to put the number and registration date into the
            // title, and that read triggers loading the document. A missing registration date is
            // shown as a dash, and a null document gives a title without a number.
            switch (WorkMode)
            {
                #region Создание

                // Create does not touch LC, so the new document is built later, on the first read
                // of LC by a binding or command.
                case WorkModeLC.Create:
                    {
                        base.Title = "Создать Аккредитив.";
                        break;
                    }

                #endregion

                #region Просмотр

                case WorkModeLC.Read:
                    {
                        if (LC != null)
                        {
                            base.Title = string.Format("Просмотр. Аккредитив № {0} от {1}",
                                                       LC.Name,
                                                       LC.DateReg.HasValue
                                                           ? LC.DateReg.Value.ToShortDateString()
                                                           : "-");
                        }
                        else
                        {
                            base.Title = "Просмотр.";
                        }

                        break;
                    }

                #endregion

                #region Полное редактирование

                case WorkModeLC.EditFull:
                    {
                        if (LC != null)
                        {
                            base.Title = string.Format("Редактирование. Аккредитив № {0} от {1}",
                                                       LC.Name,
                                                       LC.DateReg.HasValue
                                                           ? LC.DateReg.Value.ToShortDateString()
                                                           : "-");
                        }
                        else
                        {
                            base.Title = "Редактирование.";
                        }

                        break;
                    }

                #endregion

                #region Редактирование условий

                case WorkModeLC.Edit:
                    {
                        if (LC != null)
                        {
                            base.Title = string.Format("Редактирование условий. Аккредитив № {0} от {1}",
                                                       LC.Name,
                                                       LC.DateReg.HasValue
                                                           ? LC.DateReg.Value.ToShortDateString()
                                                           : "-");
                        }
                        else
                        {
                            base.Title = "Редактирование условий.";
                        }

                        break;
                    }

                #endregion

                #region Подтверждение

                // Control shares the read-only flags with Read but has its own title. It is also
                // the only mode in which ConfirmCommand and RefuseCommand can run.
                case WorkModeLC.Control:
                    {
                        if (LC != null)
                        {
                            base.Title = string.Format("Подтверждение. Аккредитив № {0} от {1}",
                                                       LC.Name,
                                                       LC.DateReg.HasValue
                                                           ? LC.DateReg.Value.ToShortDateString()
                                                           : "-");
                        }
                        else
                        {
                            base.Title = "Подтверждение аккредитива.";
                        }

                        break;
                    }

                    #endregion
            }
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Режим работы с документом.
        ///  </summary>
        public WorkModeLC WorkMode
        {
            get
            {
                return _workMode;
            }

            // Besides WorkMode itself, the setter raises notifications for IsReadOnly, IsEditCond,
            // IsControl and DocControlMode. All of them are computed from the mode and store
            // nothing of their own.
            set
            {
                _workMode = value;

                NotifyPropertyChanged(() => WorkMode);

                NotifyPropertyChanged(() => IsReadOnly);

                NotifyPropertyChanged(() => IsEditCond);

                NotifyPropertyChanged(() => IsControl);

                NotifyPropertyChanged(() => DocControlMode);
            }
        }

        /// <summary>
        /// True - Режим 'Просмотр'. 
        /// </summary>
        public bool IsReadOnly
        {
            // Both viewing and confirming lock the fields; Create, EditFull and Edit leave them
            // editable.
            get
            {
                return (WorkMode == WorkModeLC.Read)
                       || WorkMode == WorkModeLC.Control;
            }
        }

        /// <summary>
        /// True - Режим 'Редактирование условий'. 
        /// </summary>
        public bool IsEditCond
        {
            get
            {
                return WorkMode == WorkModeLC.Edit;
            }
        }

        /// <summary>
        /// Maps the read-only state onto the documents control. Read and Control give
        /// ReadOnlyRequire; every other mode gives EditModeRequire.
        /// </summary>
        public LetterOfCreditDocsControl.DocControlMode DocControlMode
        {
            get
            {
                if (IsReadOnly)
                {
                    return LetterOfCreditDocsControl.DocControlMode.ReadOnlyRequire;
                }

                return LetterOfCreditDocsControl.DocControlMode.EditModeRequire;
            }
        }

        /// <summary>
        /// True - Режим 'Подтверждение'.
        /// </summary>
        public bool IsControl
        {
            get
            {
                return WorkMode == WorkModeLC.Control;
            }
        }

        /// <summary>
        /// True если ращработка
        /// </summary>
        public bool IsDebug
        {
            get
            {
                return REnvironment.Current.IsDebug;
            }
        }

        /// <summary>
        /// True - поле для Номера Аккредитива 'Редактирование'.
        /// </summary>
        public bool IsReadOnlyNumber
        {
            // Defaults to read-only. The number becomes editable only when the activity supplies
            // IsEditNumber with a value of true; a missing activity, a null wrapper or an empty
            // value keep the field locked.
            get
            {
                var r = true;
                var a = Activity as LetterOfCreditActivity;

                if (a != null && a.IsEditNumber.Value != null && a.IsEditNumber.Value.HasValue)
                {
                    r = !a.IsEditNumber.Value.Value;
                }

                return r;
            }
        }

        /// <summary>
        /// True - показать поле выбора Банка. Прислать в активность IsVisibleBanks.
        /// </summary>
        public System.Windows.Visibility VisibilityBanks
        {
            get
            {
                System.Windows.Visibility res = System.Windows.Visibility.Visible;
                
                // The activity can hide the bank field only for an internal letter of credit. For every
                // other type, or when the activity gives no value, the field stays visible.
                if (LC != null && LC.TypeLC == ETypeLeterCredit.Internal)
                {
                    var a = Activity as LetterOfCreditActivity;
                    if (a !=null &&  a.IsVisibleBanks.IsBoolean)
                    {
                        // A boolean wrapper without a value leaves the default Visible in place;
                        // only an explicit false collapses the field.
                        if(a.IsVisibleBanks.Value.HasValue)
                        { 
                            res = a.IsVisibleBanks.Value.Value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                        }
                    }
                }

                return res;
            }
        }

        /// <summary>
        /// Set only by _lcCreateNew in this class. The setter raises a notification every time,
        /// even when the value is unchanged.
        /// </summary>
        public bool IsPayerOnlyClient
        {
            get { return _IsPayerOnlyClient; }
            set 
            {
                _IsPayerOnlyClient = value;

                NotifyPropertyChanged(() => IsPayerOnlyClient);
            }
        }

        public bool IsRecipOnlyClient
        {
            get { return _IsRecipOnlyClient; }
            set 
            {
                _IsRecipOnlyClient = value;

                NotifyPropertyChanged(() => IsRecipOnlyClient);
            }
        }

        /// <summary>
        /// The payer trust grid is read-only in the Read and Control modes. It is also read-only
        /// whenever no trust row can be selected, that is, with no document, no trust collection or
        /// an empty one. Reading SelectedPayerTrust here may itself select the first row.
        /// </summary>
        public bool IsReadOnlyPayerTrust
        {
            get
            {
                return IsReadOnly || (LC == null || LC.PayerTrustCollection == null || SelectedPayerTrust == null);
            }
        }

        /// <summary>
        /// Same rule for the recipient trust grid, using RecipTrustCollection and
        /// SelectedRecipTrust.
        /// </summary>
        public bool IsReadOnlyRecipTrust
        {
            get
            {
                return IsReadOnly || (LC == null || LC.RecipTrustCollection == null || SelectedRecipTrust == null);
            }
        }

        /// <summary>
        /// Рабочий документ
        /// </summary>
        public RLetterCredit LC
        {
            // On first access, creates the document in Create mode and loads it in every other
            // mode, then keeps it. A null result is not cached, so the next read tries again.
            get
            {
                if (_lc == null)
                {
                    if (WorkMode == WorkModeLC.Create)
                    {
                        _lc = _lcCreateNew(this._lcActivity);
                    }
                    else
                    {
                        _lc = _lcLoad(this._lcActivity);
                    }

                    if (_lc != null)
                    {
                        // Subscribing here routes every property change of the document through
                        // _lc_PropertyChanged. Changes made inside _lcCreateNew happen before this
                        // line, so they do not trigger the type-switching logic of the payer and
                        // recipient handlers.
                        _lc.PropertyChanged += new PropertyChangedEventHandler(_lc_PropertyChanged);

                        // Period is derived only after _lc is assigned, so the LC reads made by
                        // PeriodsList and the Period setter return this document instead of
                        // building another. Missing registration or term dates fall back to the
                        // current time. If the day count matches a positive list entry, the Period
                        // setter writes TermDate again from the registration date.
                        Period =
                            _calcPeriod(_lc.DateReg.HasValue ? _lc.DateReg.Value : DateTime.Now,
                                        _lc.TermDate.HasValue ? _lc.TermDate.Value : DateTime.Now);
                    }
                }

                return _lc;
            }

            // Setting a different document moves the subscription from the old one to the new one.
            // Unlike the getter, the setter does not recalculate Period, and assigning the same
            // instance does nothing.
            set
            {
                if (_lc != value)
                {
                    if (_lc != null)
                        _lc.PropertyChanged -= new PropertyChangedEventHandler(_lc_PropertyChanged);

                    _lc = value;

                    if (_lc != null)
                        _lc.PropertyChanged += new PropertyChangedEventHandler(_lc_PropertyChanged);

                    NotifyPropertyChanged(() => LC);
                }
            }
        }

        /// <summary>
        /// Raises notifications for view model properties computed from the document and keeps
        /// Period in step with TermDate. Afterwards, every property name, whether handled here or
        /// not, is passed on to the payer and recipient handlers.
        /// </summary>
        private void _lc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            #region Данные об Аккредитиве

            switch (e.PropertyName)
            {
                // ReservSum multiplies Summ by ReservationRate, so a change to either one must
                // refresh it.
                case "Summ":
                    NotifyPropertyChanged(() => this.ReservSum);

                    break;
                case "ReservationRate":
                    NotifyPropertyChanged(() => this.ReservSum);

                    break;
                case "IsUnCovered":
                    NotifyPropertyChanged(() => IsVisibleConfirExec);

                    break;
                // TermDate changed on the document. Period is recalculated with the guard off, so
                // the Period setter does not write TermDate back. For example, with DateReg on 1
                // March and TermDate on 31 March the difference is 30 days, so the entry whose
                // value converts to 30 is selected, or the first entry if none does.
                case "TermDate":
                    _isChangeTermDate = false;
                    Period = _calcPeriod(_lc.DateReg.HasValue ? _lc.DateReg.Value : DateTime.Now, _lc.TermDate.HasValue ? _lc.TermDate.Value : DateTime.Now);
                    _isChangeTermDate = true;

                    break;
                // QualityCategoryName looks the category up by ID, so it has to follow
                // QualityCategory.
                case "QualityCategory":
                    NotifyPropertyChanged(() => this.QualityCategoryName);

                    break;

            }

            #endregion

            _lc_PayerPropertyChange(e.PropertyName);
            _lc_RecipPropertyChange(e.PropertyName);
        }

        /// <summary>
        /// Reacts to payer changes on the document. A change of payer type swaps the legal and
        /// individual client data with the copies held in the _oldPayer fields, so switching back
        /// and forth restores what was entered before. The other cases refresh dependent view model
        /// properties, or clear data when the client flag changes.
        /// </summary>
        private void _lc_PayerPropertyChange(string propname)
        {
            #region Плательщик

            switch (propname)
            {
                case "PayerType":
                    {
                        // Switching to an individual payer. Example: a legal payer with agreement
                        // A and account X is switched to individual. A and X move into
                        // _oldPayerAgree and _oldPayerAccount, and the document receives whatever
                        // those fields held, which is null on the first switch. Switching back to
                        // legal puts A and X on the document again.
                        if (_lc.PayerType == EClientType.IndividualPerson)
                        {
                            #region Тип плательщика - Физ. лицо

                            // The legal client and its agent are stored for a later switch back,
                            // then removed from the document.
                            this._oldPayerLegal = _lc.PayerLegal;
                            this._oldPayerLegalAgent = _lc.PayerLegalAgent;
                            // The current agreement, account and number are kept in locals because
                            // the fields they go into must first be read for the restore.
                            var agr = _lc.PayerAgree;
                            var acc = _lc.PayerAccount;
                            var num = _lc.PayerAccNum;

                            _lc.PayerLegal = null;
                            _lc.PayerLegalAgent = null;
                            _lc.PayerIndividual = this._oldPayerIndivid;

                            // The stored identity document is matched by ID within the restored
                            // individual's documents. If no document has that ID, FirstOrDefault
                            // clears the selection.
                            if (_lc.PayerIndividual != null &&
                                _lc.PayerIndividual.IdentDocs != null &&
                                _lc.PayerIndividual.IdentDocs.Count > 0 &&
                                _oldPayerIdentDoc != null)
                            {
                                _lc.PayerIndividualSelectedIdentDoc = _lc.PayerIndividual.IdentDocs.FirstOrDefault(doc => doc.ID == _oldPayerIdentDoc.ID);
                            }

                            // Restores the agreement data saved at the previous switch; the locals
                            // then replace the fields, which completes the exchange.
                            _lc.PayerAgree = this._oldPayerAgree;
                            _lc.PayerAccount = this._oldPayerAccount;
                            _lc.PayerAccNum = this._oldPayerAccountNum;

                            this._oldPayerAgree = agr;
                            this._oldPayerAccountNum = num;
                            this._oldPayerAccount = acc;

                            #endregion
                        }
                        else
                        {
                            #region Тип плательщика - Юр. лицо

                            // Switching to a legal payer. The individual and the chosen identity
                            // document are stored, the saved legal client and agent come back, and
                            // the agreement data is exchanged exactly as in the individual branch.
                            this._oldPayerIndivid = _lc.PayerIndividual;
                            this._oldPayerIdentDoc = _lc.PayerIndividualSelectedIdentDoc;
                            var agr = _lc.PayerAgree;
                            var acc = _lc.PayerAccount;
                            var num = _lc.PayerAccNum;

                            _lc.PayerIndividual = null;
                            _lc.PayerLegal = this._oldPayerLegal;
                            _lc.PayerLegalAgent = this._oldPayerLegalAgent;

                            _lc.PayerAgree = this._oldPayerAgree;
                            _lc.PayerAccount = this._oldPayerAccount;
                            _lc.PayerAccNum = this._oldPayerAccountNum;

                            this._oldPayerAgree = agr;
                            this._oldPayerAccountNum = num;
                            this._oldPayerAccount = acc;

                            #endregion
                        }

                        break;
                    }

                // The individual agreement search filters by the person's client ID, so its
                // parameter list has to be rebuilt when the individual changes.
                case "PayerIndividual":
                    {
                        NotifyPropertyChanged(() => GetPayerIndividualAgreeTypicalOperationParameters);

                        break;
                    }

                // The account list, the typed number input and its visibility all depend on
                // whether an agreement is set.
                case "PayerAgree":
                    {
                        NotifyPropertyChanged(() => PayerAccountsList);
                        NotifyPropertyChanged(() => IsPayerInputNumberAccount);
                        NotifyPropertyChanged(() => IsPayerAccountNumberVisible);

                        break;
                    }

                // Toggling whether the payer is a bank client drops the agreement and the client
                // of the current type, so an agreement chosen in one state is not kept in the
                // other. The account input flags depend on the client flag and are refreshed.
                case "PayerIsClient":
                    {
                        if (_lc.PayerType == EClientType.IndividualPerson)
                        {
                            _lc.PayerAgree = null;
                            _lc.PayerIndividual = null;
                        }
                        else
                        {
                            _lc.PayerAgree = null;
                            _lc.PayerLegal = null;
                        }

                        NotifyPropertyChanged(() => IsPayerInputNumberAccount);
                        NotifyPropertyChanged(() => IsPayerAccountNumberVisible);

                        break;
                    }

                // The legal agreement search filters by the legal payer's ID as owner, so its
                // parameters are rebuilt.
                case "PayerLegal":
                    {
                        NotifyPropertyChanged(() => GetPayerLegalAgreeTypicalOperationParameters);

                        break;
                    }
            }

            #endregion
        }

        /// <summary>
        /// Recipient counterpart of _lc_PayerPropertyChange, working on the Recip* properties and
        /// the _oldRecip fields. It also handles IsIrrevocable, which the payer handler ignores.
        /// </summary>
        private void _lc_RecipPropertyChange(string propname)
        {
            #region Получатель

            switch (propname)
            {
                case "RecipType":
                    {
                        // Switching to an individual recipient stores the legal client and agent.
                        // It then restores the individual saved at the last switch, reselects its
                        // identity document by ID, and exchanges agreement, account and number
                        // with the _oldRecip fields.
                        if (_lc.RecipType == EClientType.IndividualPerson)
                        {
                            #region Тип получателя - Физ. лицо

                            this._oldRecipLegal = _lc.RecipLegal;
                            this._oldRecipLegalAgent = _lc.RecipLegalAgent;
                            var agr = _lc.RecipAgree;
                            var acc = _lc.RecipAccount;
                            var num = _lc.RecipAccNum;

                            _lc.RecipLegal = null;
                            _lc.RecipLegalAgent = null;
                            _lc.RecipIndividual = this._oldRecipIndivid;

                            if (_lc.RecipIndividual != null &&
                                _lc.RecipIndividual.IdentDocs != null &&
                                _lc.RecipIndividual.IdentDocs.Count > 0 &&
                                _oldRecipIdentDoc != null)
                            {
                                _lc.RecipIndividualSelectedIdentDoc = _lc.RecipIndividual.IdentDocs.FirstOrDefault(doc => doc.ID == _oldRecipIdentDoc.ID);
                            }

                            _lc.RecipAgree = this._oldRecipAgree;
                            _lc.RecipAccount = this._oldRecipAccount;
                            _lc.RecipAccNum = this._oldRecipAccountNum;

                            this._oldRecipAgree = agr;
                            this._oldRecipAccountNum = num;
                            this._oldRecipAccount = acc;

                            #endregion
                        }
                        else
                        {
                            #region Тип получателя - Юр. лицо

                            // Switching to a legal recipient stores the individual and its
                            // identity document, restores the saved legal client and agent, and
                            // exchanges the agreement data the same way.
                            this._oldRecipIndivid = _lc.RecipIndividual;
                            this._oldRecipIdentDoc = _lc.RecipIndividualSelectedIdentDoc;
                            var agr = _lc.RecipAgree;
                            var acc = _lc.RecipAccount;
                            var num = _lc.RecipAccNum;

                            _lc.RecipIndividual = null;
                            _lc.RecipLegal = this._oldRecipLegal;
                            _lc.RecipLegalAgent = this._oldRecipLegalAgent;

                            _lc.RecipAgree = this._oldRecipAgree;
                            _lc.RecipAccount = this._oldRecipAccount;
                            _lc.RecipAccNum = this._oldRecipAccountNum;

                            this._oldRecipAgree = agr;
                            this._oldRecipAccountNum = num;
                            this._oldRecipAccount = acc;

                            #endregion
                        }

                        break;
                    }

                case "RecipIndividual":
                    {
                        NotifyPropertyChanged(() => GetRecipIndividualAgreeTypicalOperationParameters);

                        break;
                    }

                case "RecipAgree":
                    {
                        NotifyPropertyChanged(() => RecipAccountsList);
                        NotifyPropertyChanged(() => IsRecipInputNumberAccount);
                        NotifyPropertyChanged(() => IsRecipAccountNumberVisible);

                        break;
                    }

                // Changing the recipient's client flag clears the agreement and the client of the
                // current type, then refreshes the account input flags.
                case "RecipIsClient":
                    {
                        if (_lc.RecipType == EClientType.IndividualPerson)
                        {
                            _lc.RecipAgree = null;
                            _lc.RecipIndividual = null;
                        }
                        else
                        {
                            _lc.RecipAgree = null;
                            _lc.RecipLegal = null;
                        }

                        NotifyPropertyChanged(() => IsRecipInputNumberAccount);
                        NotifyPropertyChanged(() => IsRecipAccountNumberVisible);

                        break;
                    }

                case "RecipLegal":
                    {
                        NotifyPropertyChanged(() => GetRecipLegalAgreeTypicalOperationParameters);

                        break;
                    }

                // The confirm-execution field is shown only for letters of type 1192 that are
                // irrevocable; for any other type, or for a revocable letter, it is hidden.
                case "IsIrrevocable":
                    {
                        IsVisibleRequreConfirmExec = LC.TypeID == 1192 && LC.IsIrrevocable;

                        break;
                    }
            }

            #endregion
        }

        /// <summary>
        /// Builds a new document from the activity. The letter type follows from comparing the
        /// emitting and executing bank IDs with each other and with the settlement bank; then
        /// banks, client flags, department and default rates are set. Clients, agreements and
        /// accounts passed by ID are loaded in that order, so each later step can check itself
        /// against what the earlier step put on the document.
        /// </summary>
        private RLetterCredit _lcCreateNew(LetterOfCreditActivity act)
        {
            var empBankId = act.EmitBankID.Value.Value;
            var execBankId = act.ExecBankID.Value.Value;
            var opLetterType = 1190;

            // Equal banks win before the settlement bank checks. Example: emitting and executing
            // bank both equal to the settlement bank give 1191. An emitting bank equal to the
            // settlement bank with a different executing bank gives 1192. Only the executing bank
            // equal to it gives 1193.
            if (empBankId == execBankId)
            {
                opLetterType = 1191;
            }
            else if (empBankId == REnvironment.Current.SettlementBank.ID)
            {
                opLetterType = 1192;
            }
            else if (execBankId == REnvironment.Current.SettlementBank.ID)
            {
                opLetterType = 1193;
            }
            else
            {
                // When neither bank matches the other or the settlement bank, the error is added
                // to the script state and the activity is terminated.
                ScriptState.AddError("TEXT", "Не удалось определить тип аккредитива. ");

                act.Terminate();
            }

            var lc = new RLetterCredit(opLetterType);

            // The beneficiary bank is the same object as the executing bank.
            lc.EmitBank = REnvironment.Current.BusinessObjectFactory.GetObject<IBank>(empBankId);
            lc.ExecBank = REnvironment.Current.BusinessObjectFactory.GetObject<IBank>(execBankId);
            lc.BeneBank = lc.ExecBank;

            IsVisibleRequreConfirmExec = opLetterType == 1192;

            // The payer counts as a bank client for types 1191 and 1192, and the recipient for
            // 1191 and 1193. For 1190, the value left only when the type could not be determined,
            // neither does.
            lc.PayerIsClient = opLetterType == 1191 ||
                               opLetterType == 1192;
            this.IsPayerOnlyClient = opLetterType == 1191 ||
                               opLetterType == 1192;
            lc.RecipIsClient = opLetterType == 1191 ||
                               opLetterType == 1193;
            this.IsRecipOnlyClient = false;
            
            // The registering department comes from the script state's OWID.
            lc.DepartRegID = ScriptState.OWID;

            // Quality category and reservation rate are taken from the activity only when it
            // supplies a non-null numeric value; otherwise the document keeps its own values.
            if (!act.QualityCategoryDefault.IsNull && act.QualityCategoryDefault.IsNumber &&
                act.QualityCategoryDefault.Value.HasValue)
            {
                lc.QualityCategory = act.QualityCategoryDefault.Value.Value;
            }

            if (!act.ReservationRateDefault.IsNull && act.ReservationRateDefault.IsNumber &&
                act.ReservationRateDefault.Value.HasValue)
            {
                lc.ReservationRate = act.ReservationRateDefault.Value.Value;
            }

            // The payer type is applied only if it is a defined EClientType value. The payer ID is
            // loaded only after that, because _setClient reads the type to choose between
            // individual and legal loading.
            if (act.PayerType != null && act.PayerType.IsNumber && act.PayerType.Value.HasValue)
                if (Enum.IsDefined(typeof (EClientType), (int) act.PayerType.Value.Value))
                {
                    _setClientType(lc, act.PayerType.Value.Value, EClietVid.Payer);

                    if (!act.PayerID.IsNull && act.PayerID.IsNumber && act.PayerID.Value.HasValue)
                        _setClient(lc, act.PayerID.Value.Value, EClietVid.Payer);
                }

            // The agreement and account are applied even when no valid type was given, because
            // _setAgree and _setAccount set the type themselves from the agreement.
            if (!act.PayerAgreeID.IsNull && act.PayerAgreeID.IsNumber && act.PayerAgreeID.Value.HasValue)
                _setAgree(lc, act.PayerAgreeID.Value.Value, EClietVid.Payer);

            if (!act.PayerAccountID.IsNull && act.PayerAccountID.IsNumber && act.PayerAccountID.Value.HasValue)
                _setAccount(lc, act.PayerAccountID.Value.Value, EClietVid.Payer);

            // Recipient data is applied in the same order: type, client, agreement, account.
            if (act.RecipType != null && act.RecipType.IsNumber && act.RecipType.Value.HasValue)
                if (Enum.IsDefined(typeof (EClientType), (int) act.RecipType.Value.Value))
                {
                    _setClientType(lc, act.RecipType.Value.Value, EClietVid.Recip);

                    if (!act.RecipID.IsNull && act.RecipID.IsNumber && act.RecipID.Value.HasValue)
                        _setClient(lc, act.RecipID.Value.Value, EClietVid.Recip);
                }

            if (!act.RecipAgreeID.IsNull && act.RecipAgreeID.IsNumber && act.RecipAgreeID.Value.HasValue)
                _setAgree(lc, act.RecipAgreeID.Value.Value, EClietVid.Recip);

            if (!act.RecipAccountID.IsNull && act.RecipAccountID.IsNumber && act.RecipAccountID.Value.HasValue)
                _setAccount(lc, act.RecipAccountID.Value.Value, EClietVid.Recip);

            return lc;
        }

        /// <summary>
        /// Writes the type for the chosen side and hides that side's type selector, so a type set
        /// from the activity or from an agreement can no longer be changed by the user. A null
        /// document does nothing.
        /// </summary>
        private void _setClientType(RLetterCredit lc, decimal clientType, EClietVid clientVid)
        {
            if (lc == null)
                return;

            // The decimal is cast straight to EClientType without a range check here. _lcCreateNew
            // checks with Enum.IsDefined before calling, and _setAgree passes fixed values.
            var ct = (EClientType)clientType;

            if (clientVid == EClietVid.Payer)
            {
                lc.PayerType = ct;

                this.IsVisiblePayerType = false;
            }
            else
            {
                lc.RecipType = ct;

                this.IsVisibleRecipType = false;
            }
        }

        /// <summary>
        /// Loads the client for the side's current type in read-only mode, an RClient for an
        /// individual and an RLegal otherwise, and stores it on the document. Any exception is
        /// written to the protocol as an error naming the side and ID, and the slot for that side
        /// and type is set to null.
        /// </summary>
        private void _setClient(RLetterCredit lc, decimal clientId, EClietVid clientVid)
        {
            if (lc == null)
                return;

            var ct = clientVid == EClietVid.Payer ? lc.PayerType : lc.RecipType;

            try
            {
                IClient cl = null;

                if (ct == EClientType.IndividualPerson)
                {
                    cl = RBusinessObjectFactory.Current.GetObject<RClient>(clientId, ObjectUsingMode.ReadOnly);
                }
                else
                {
                    cl = RBusinessObjectFactory.Current.GetObject<RLegal>(clientId, ObjectUsingMode.ReadOnly);
                }

                if (clientVid == EClietVid.Payer)
                {
                    if (ct == EClientType.IndividualPerson)
                        lc.PayerIndividualClient = cl as RClient;
                    else
                        lc.PayerLegalClient = cl as RLegal;
                }
                else
                {
                    if (ct == EClientType.IndividualPerson)
                        lc.RecipIndividualClient = cl as RClient;
                    else
                        lc.RecipLegalClient = cl as RLegal;
                }
            }
            catch (Exception exc)
            {
                REnvironment.Current.Protocol.PutMessage(
                        RProtocolMessageTypes.Error,
                        string.Format(
                            "Ошибка загрузки {0}. При создании нового Аккредитива произошла ошибка загрузки {0} {1}. ИД={2}. \n\r{3}",
                            ct == EClientType.IndividualPerson ? "ФЛ" : "ЮЛ",
                            clientVid == EClietVid.Payer ? "Плательщика" : "Получателя",
                            clientId,
                            exc.Message));

                if (clientVid == EClietVid.Payer)
                {
                    if (ct == EClientType.IndividualPerson)
                        lc.PayerIndividualClient = null;
                    else
                        lc.PayerLegalClient = null;
                }
                else
                {
                    if (ct == EClientType.IndividualPerson)
                        lc.RecipIndividualClient = null;
                    else
                        lc.RecipLegalClient = null;
                }
            }
        }

        /// <summary>
        /// Loads the agreement by ID and requires it to have an owner. If the document already has
        /// a client for that side, the client must have the same ID and TypeID as the owner. A
        /// mismatch or a missing owner raises an exception, which is logged and clears the side's
        /// agreement. On success, the side's type is set from the agreement type and the agreement
        /// is stored.
        /// </summary>
        private void _setAgree(RLetterCredit lc, decimal agreeId, EClietVid clientVid)
        {
            try
            {
                var ag = RBaseAgree.GetAgree(agreeId);
                ag.Load();

                var agOwner = ag.Owner;
                IClient cl = null;

                if (agOwner != null)
                {
                    cl = _getClient(lc, clientVid);

                    if (cl != null && (cl.ID != agOwner.ID || cl.TypeID != agOwner.TypeID))
                    {
                        throw new Exception(string.Format("{0} установленный в Аккредитиве не совпадает с владельцем договора. ИД клиента = {1}, Тип клиента = {2}",
                            clientVid == EClietVid.Payer ? "Плательщик" : "Получатель",
                            cl.ID,
                            cl.TypeID));
                    }
                }
                else
                {
                    throw new Exception("Невозможно определить владельца Договора");
                }

                // A PhysicalAgree gives client type value 8 and any other agreement type gives 99.
                // The value goes through _setClientType, which also hides the type selector.
                _setClientType(lc, ag.TypeID == (long)RObjectStandardTypes.PhysicalAgree ? 8 : 99, clientVid);

                if (clientVid == EClietVid.Payer)
                {
                    lc.PayerAgree = ag;
                }
                else
                {
                    lc.RecipAgree = ag;
                }
            }
            catch (Exception exc)
            {
                REnvironment.Current.Protocol.PutMessage(
                        RProtocolMessageTypes.Error,
                        string.Format(
                            "Ошибка загрузки Договора. При создании нового Аккредитива произошла ошибка загрузки Договора {0}. ИД={1}. \n\r{2}",
                            clientVid == EClietVid.Payer ? "Плательщика" : "Получателя",
                            agreeId,
                            exc.Message));

                if (clientVid == EClietVid.Payer)
                {
                    lc.PayerAgree = null;
                }
                else
                {
                    lc.RecipAgree = null;
                }
            }
        }

        /// <summary>
        /// Loads the account read-only and accepts it only if its owner is an agreement. That
        /// agreement must match the one already on the document, if any, and its owner must match
        /// the client already on the document, if any. On success, the type is derived from the
        /// agreement, the type selector is hidden, and both agreement and account are stored.
        /// </summary>
        private void _setAccount(RLetterCredit lc, decimal accountId, EClietVid clientVid)
        {
            try
            {
                var acc = RBusinessObjectFactory.Current.GetObject<RAccount>(accountId, ObjectUsingMode.ReadOnly);
                var mess = string.Empty;

                if (acc == null)
                {
                    mess = string.Format("Счёт {0} не найден! ИД = {1}", clientVid == EClietVid.Payer ? "Плательщика" : "Получателя", accountId);

                    throw new Exception(mess);
                }
                else if (
                    acc.Owner == null ||
                    !(acc.Owner is RBaseAgree))
                {
                    mess = string.Format("Счёт {0} не является счётом договора! ИД = {1}", clientVid == EClietVid.Payer ? "Плательщика" : "Получателя", accountId);

                    throw new Exception(mess);
                }

                var ag = acc.Owner as RBaseAgree;
                var a = _getAgree(lc, clientVid);

                // Both ID and TypeID must agree; the same ID under a different type counts as a
                // different agreement.
                if (a != null && (a.ID != ag.ID || a.TypeID != ag.TypeID))
                {
                    throw new Exception(
                           string.Format("Договор {0} установленный в Аккредитиве не совпадает с владельцем счёта. ИД договора = {1}, Тип договора = {2}",
                           clientVid == EClietVid.Payer ? "Плательщика" : "Получателя",
                           a.ID,
                           a.TypeID));
                }

                var cl = _getClient(lc, clientVid);
                var agOwner = ag.Owner;

                // The agreement's owner is compared with the side's client, so an account from
                // another client's agreement is rejected even when no agreement was preset.
                if (cl != null && (cl.ID != agOwner.ID || cl.TypeID != agOwner.TypeID))
                {
                    throw new Exception(
                           string.Format("{0} установленный в Аккредитиве не совпадает с владельцем счёта. ИД клиента = {1}, Тип клиента = {2}",
                           clientVid == EClietVid.Payer ? "Плательщик" : "Получатель",
                           cl.ID,
                           cl.TypeID));
                }

                if (clientVid == EClietVid.Payer)
                {
                    lc.PayerType = ag.TypeID == (long)RObjectStandardTypes.PhysicalAgree
                        ? EClientType.IndividualPerson
                        : EClientType.LegalPerson;

                    this.IsVisiblePayerType = false;

                    lc.PayerAgree = ag;
                    lc.PayerAccount = acc;
                }
                else
                {
                    lc.RecipType = ag.TypeID == (long)RObjectStandardTypes.PhysicalAgree
                        ? EClientType.IndividualPerson
                        : EClientType.LegalPerson;

                    this.IsVisibleRecipType = false;

                    lc.RecipAgree = ag;
                    lc.RecipAccount = acc;
                }
            }
            catch (Exception exc)
            {
                REnvironment.Current.Protocol.PutMessage(
                        RProtocolMessageTypes.Error,
                        string.Format(
                            "Ошибка загрузки Счёта. При создании нового Аккредитива произошла ошибка загрузки Счёта {0}. ИД={1}. \n\r{2}",
                            clientVid == EClietVid.Payer ? "Плательщика" : "Получателя",
                            accountId,
                            exc.Message));

                // On failure, the account is cleared only when the side has no agreement. If an
                // agreement is already set, the account field is left as it was.
                var agr = _getAgree(lc, clientVid);

                if (agr == null)
                {
                    switch (clientVid)
                    {
                        case EClietVid.Payer:
                            lc.PayerAccount = null;
                            break;
                        case EClietVid.Recip:
                            lc.RecipAccount = null;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the client slot that matches the side's current type, individual or legal, so a
        /// client stored under the other type is not seen.
        /// </summary>
        private IClient _getClient(RLetterCredit lc, EClietVid clientVid)
        {
            IClient cl = null;

            switch (clientVid)
            {
                case EClietVid.Payer:
                    cl = lc.PayerType == EClientType.IndividualPerson ? (IClient)lc.PayerIndividualClient : lc.PayerLegalClient;
                    break;
                case EClietVid.Recip:
                    cl = lc.RecipType == EClientType.IndividualPerson ? (IClient)lc.RecipIndividualClient : lc.RecipLegalClient;
                    break;
            }

            return cl;
        }

        /// <summary>
        /// Returns the side's agreement, or null for a value outside the two sides.
        /// </summary>
        private RBaseAgree _getAgree(RLetterCredit lc, EClietVid clientVid)
        {
            RBaseAgree ag = null;

            switch (clientVid)
            {
                case EClietVid.Payer:
                    ag = lc.PayerAgree;
                    break;
                case EClietVid.Recip:
                    ag = lc.RecipAgree;
                    break;
            }

            return ag;
        }

        /// <summary>
        /// Загружает объект аккредитива.
        /// </summary>
        /// <param name="act">Активность.</param>
        /// <returns>Аккредитив.</returns>
        private RLetterCredit _lcLoad(LetterOfCreditActivity act)
        {
            // The document ID is taken from the primary object of the first operation document in
            // the script state, not from the activity; CreateObject then builds the document for
            // that ID.
            var id = ScriptState.OperationDocuments[0].PrimaryObjectID;
            var letterCredit = RBusinessObjectFactory.Current.CreateObject<RLetterCredit>(id);

            return letterCredit;
        }
        #endregion

        #region Аккредитив

        /// <summary>
        /// True - показать поле "Отказное исполнение"
        /// </summary>
        public bool IsVisibleConfirExec
        {
            get
            {
                // Shown only for letters of type 1193 that are uncovered. _lc_PropertyChanged
                // refreshes it when IsUnCovered changes.
                return LC != null && LC.TypeID == 1193 && LC.IsUnCovered;
            }
        }

        /// <summary>
        /// True - Тип клиента "Плательщик" можно выбирать
        /// </summary>
        public bool IsVisiblePayerType
        {
            get { return _isVisiblePayerType; }

            // Notifies only on an actual change, unlike the client flag properties above.
            set
            {
                if (_isVisiblePayerType != value)
                {
                    _isVisiblePayerType = value;

                    NotifyPropertyChanged(() => IsVisiblePayerType);
                }
            }
        }

        /// <summary>
        /// True - Тип клиента "Получатель" можно выбирать
        /// </summary>
        public bool IsVisibleRecipType
        {
            get { return _isVisibleRecipType; }
            set
            {
                if (_isVisibleRecipType != value)
                {
                    _isVisibleRecipType = value;

                    NotifyPropertyChanged(() => IsVisibleRecipType);
                }
            }
        }

        /// <summary>
        /// True - показать поле подтверждения исполнения
        /// </summary>
        public bool IsVisibleRequreConfirmExec
        {
            get { return _IsVisibleRequreConfirmExec; }
            // The setter notifies on every assignment, including IsIrrevocable changes that leave
            // the result the same.
            set
            {
                _IsVisibleRequreConfirmExec = value;

                NotifyPropertyChanged(() => IsVisibleRequreConfirmExec);
            }
        }

        #endregion

        #region Плательщик

        /// <summary>
        /// Список счетов по договору Плательщика
        /// </summary>
        public IAccountCollection PayerAccountsList
        {
            // With no document or no payer agreement, a new empty collection is returned on each
            // read. The list is refreshed through the notification raised when PayerAgree changes.
            get
            {
                if (LC != null && LC.PayerAgree != null)
                {
                    return LC.PayerAgree.Accounts;
                }

                return new RAccountCollection();
            }
        }

        public bool IsPayerInputNumberAccount
        {
            get
            {
                // A number can be typed and searched only for a payer who is a bank client, has no
                // agreement yet and is in an editable mode.
                return LC != null &&
                    LC.PayerIsClient &&
                    LC.PayerAgree == null &&
                    !IsReadOnly;
            }
        }

        /// <summary>
        /// True - поле для вввода присутствует.
        /// </summary>
        public bool IsPayerAccountNumberVisible
        {
            // The number field is shown for a payer who is not a bank client, or for a client
            // payer without an agreement. Example: a client with an agreement gives false, a
            // client without one gives true, and a non-client gives true whatever the agreement.
            get
            {
                var res = false;

                if (LC != null)
                {
                    res = !LC.PayerIsClient;

                    if (!res)
                    {
                        res = LC.PayerAgree == null;
                    }
                }

                return res;
            }
        }
        
        /// <summary>
        /// A new command is built on every read and has no CanExecute check; the execute method
        /// itself does nothing when no number has been typed.
        /// </summary>
        public ICommand FindPayerAccontCommand
        {
            get
            {
                return new RDelegateCommand(obj =>
                    FindPayerAccontExecute(obj)
                );
            }
        }

        /// <summary>
        /// Looks up the typed number. If the check returns no message, it puts the account's
        /// agreement on the document first and then the account; the agreement change refreshes the
        /// account list and input flags. A non-empty message is shown as a warning and the document
        /// is left unchanged.
        /// </summary>
        private void FindPayerAccontExecute(object obj)
        {
            if (LC != null && !string.IsNullOrEmpty(LC.PayerAccNum))
            {
                var accNumber = LC.PayerAccNum;

                RAccount acc;
                var mess = _payerAccountCheck(accNumber, out acc);

                if (string.IsNullOrEmpty(mess))
                {
                    if (acc != null)
                    {
                        var ag = acc.Owner as RBaseAgree;

                        if (ag != null)
                        {
                            LC.PayerAgree = ag;
                        }

                        LC.PayerAccount = acc;
                    }
                }
                else
                {
                    this.ShowMessageWindow(mess, "Проверка счёта плательщика.", QUARATOR.View.Core.MessageBoxServiceButton.OK, QUARATOR.View.Core.MessageBoxServiceImage.Warning);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the account exists, belongs to an agreement whose type
        /// matches the payer, and that owner loads as an agreement; otherwise it returns the
        /// reason. Exceptions from the lookup are swallowed, so they end up as not found. Example:
        /// a legal payer and an account owned by a PhysicalAgree give the message that it is not a
        /// legal agreement account.
        /// </summary>
        private string _payerAccountCheck(string number, out RAccount acc)
        {
            var mess = string.Empty;
            acc = null;

            try
            {
                acc = RAccount.GetAccount(number);
            }
            catch { }

            if (acc != null)
            {
                // Only accounts owned by a LegalAgree or a PhysicalAgree are considered; anything
                // else is rejected before the payer type is looked at.
                if (acc.OwnerTypeID == (long)RObjectStandardTypes.LegalAgree ||
                    acc.OwnerTypeID == (long)RObjectStandardTypes.PhysicalAgree)
                {
                    if (LC.PayerType == EClientType.IndividualPerson)
                    {
                        if (acc.OwnerTypeID == (long)RObjectStandardTypes.PhysicalAgree)
                        {
                            RBaseAgree agFL = null;

                            try
                            {
                                agFL = acc.Owner as RBaseAgree;
                            }
                            catch { }

                            if (agFL == null)
                            {
                                mess = string.Format("Для счёта {0} невозможно загрузить договора ФЛ!", number);
                            }
                        }
                        else
                        {
                            mess = string.Format("Счёт {0} не является счётом договора ФЛ!", number);
                        }
                    }
                    else
                    {
                        if (acc.OwnerTypeID == (long)RObjectStandardTypes.LegalAgree)
                        {
                            RBaseAgree agFL = null;

                            try
                            {
                                agFL = acc.Owner as RBaseAgree;
                            }
                            catch { }

                            if (agFL == null)
                            {
                                mess = string.Format("Для счёта {0} невозможно загрузить договора ЮЛ!", number);
                            }
                        }
                        else
                        {
                            mess = string.Format("Счёт {0} не является счётом договора ЮЛ!", number);
                        }
                    }
                }
                else
                {
                    mess = string.Format("Счёт {0} не является счётом договора!", number);
                }
            }
            else
            {
                mess = string.Format("Счёт {0} не найден!", number);
            }

            return mess;
        }

        #endregion

        #region Получатель

        /// <summary>
        /// Recipient counterpart of PayerAccountsList: the accounts of RecipAgree, or a new empty
        /// collection.
        /// </summary>
        public IAccountCollection RecipAccountsList
        {
            get
            {
                if (LC != null && LC.RecipAgree != null)
                {
                    return LC.RecipAgree.Accounts;
                }

                return new RAccountCollection();
            }
        }

        /// <summary>
        /// Typed account input for the recipient requires a client recipient without an agreement,
        /// in an editable mode.
        /// </summary>
        public bool IsRecipInputNumberAccount
        {
            get
            {
                return LC != null &&
                    LC.RecipIsClient &&
                    LC.RecipAgree == null &&
                    !IsReadOnly;
            }
        }
        
        /// <summary>
        /// Same rule as for the payer: shown for a non-client recipient, or for a client recipient
        /// without an agreement.
        /// </summary>
        public bool IsRecipAccountNumberVisible
        {
            get
            {
                var res = false;

                if (LC != null)
                {
                    res = !LC.RecipIsClient;

                    if (!res)
                    {
                        res = LC.RecipAgree == null;
                    }
                }

                return res;
            }
        }

        public ICommand FindRecipAccontCommand
        {
            get
            {
                return new RDelegateCommand(obj =>
                    FindRecipAccontExecute(obj)
                );
            }
        }

        /// <summary>
        /// Same flow as the payer search, using RecipAccNum and _recipAccountCheck, and setting
        /// RecipAgree before RecipAccount.
        /// </summary>
        private void FindRecipAccontExecute(object obj)
        {
            if (LC != null && !string.IsNullOrEmpty(LC.RecipAccNum))
            {
                var accNumber = LC.RecipAccNum;

                RAccount acc;
                var mess = _recipAccountCheck(accNumber, out acc);

                if (string.IsNullOrEmpty(mess))
                {
                    if (acc != null)
                    {
                        var ag = acc.Owner as RBaseAgree;

                        if (ag != null)
                        {
                            LC.RecipAgree = ag;
                        }

                        LC.RecipAccount = acc;
                    }
                }
                else
                {
                    this.ShowMessageWindow(mess, "Проверка счёта получателя.", QUARATOR.View.Core.MessageBoxServiceButton.OK, QUARATOR.View.Core.MessageBoxServiceImage.Warning);
                }
            }
        }

        /// <summary>
        /// Applies the recipient rules to an already loaded account. The owner must be a LegalAgree
        /// or PhysicalAgree that matches the recipient type and must load as an agreement. Messages
        /// name the account by its Name, and a null account gives a not-found message without a
        /// number.
        /// </summary>
        private string _checkAccount(RAccount acc)
        {
            var mess = string.Empty;

            if (acc != null)
            {
                if (acc.OwnerTypeID == (long)RObjectStandardTypes.LegalAgree ||
                    acc.OwnerTypeID == (long)RObjectStandardTypes.PhysicalAgree)
                {
                    if (LC.RecipType == EClientType.IndividualPerson)
                    {
                        if (acc.OwnerTypeID == (long)RObjectStandardTypes.PhysicalAgree)
                        {
                            RBaseAgree agFL = null;

                            try
                            {
                                agFL = acc.Owner as RBaseAgree;
                            }
                            catch { }

                            if (agFL == null)
                            {
                                mess = string.Format("Для счёта {0} невозможно загрузить договора ФЛ!", acc.Name);
                            }
                        }
                        else
                        {
                            mess = string.Format("Счёт {0} не является счётом договора ФЛ!", acc.Name);
                        }
                    }
                    else
                    {
                        if (acc.OwnerTypeID == (long)RObjectStandardTypes.LegalAgree)
                        {
                            RBaseAgree agFL = null;

                            try
                            {
                                agFL = acc.Owner as RBaseAgree;
                            }
                            catch { }

                            if (agFL == null)
                            {
                                mess = string.Format("Для счёта {0} невозможно загрузить договора ЮЛ!", acc.Name);
                            }
                        }
                        else
                        {
                            mess = string.Format("Счёт {0} не является счётом договора ЮЛ!", acc.Name);
                        }
                    }
                }
                else
                {
                    mess = string.Format("Счёт {0} не является счётом договора!", acc.Name);
                }
            }
            else
            {
                mess = "Счёт не найден!";
            }

            return mess;
        }

        /// <summary>
        /// Looks the account up by number, swallowing lookup exceptions, and delegates to
        /// _checkAccount. If nothing is found the message carries the typed number, so
        /// _checkAccount's own null branch is not reached from here.
        /// </summary>
        private string _recipAccountCheck(string number, out RAccount acc)
        {
            var mess = string.Empty;
            acc = null;

            try
            {
                acc = RAccount.GetAccount(number);
            }
            catch { }

            if (acc != null)
            {
                mess = _checkAccount(acc);
            }
            else
            {
                mess = string.Format("Счёт {0} не найден!", number);
            }

            return mess;
        }

        #endregion

        #region Условия резервирования

        /// <summary>
        /// Reserve amount in the resident currency: Summ in minimal units times ReservationRate
        /// divided by 100, with a missing rate counting as 0. Example: 500000 minimal units at rate
        /// 20 give 100000. Without a document, a sum or an amount, the result is zero.
        /// </summary>
        public RSum ReservSum
        {
            get
            {
                if (LC != null && LC.Summ != null)
                {
                    if (LC.Summ.AmountInMinimalUnit.HasValue)
                    {
                        var sum = new RSum(
                            RCurrency.ResidentCurrency,
                            LC.Summ.AmountInMinimalUnit.Value * (LC.ReservationRate.GetValueOrDefault() / 100)
                        );

                        return sum;
                    }
                }

                return new RSum(RCurrency.ResidentCurrency, 0);
            }
        }

        /// <summary>
        /// Looks QualityCategory up by ID in RLetterCredit.QcList and returns its name. An unknown
        /// ID and a missing document both give the placeholder text.
        /// </summary>
        public string QualityCategoryName
        {
            get
            {
                if (LC != null)
                {
                    var qc = RLetterCredit.QcList.FirstOrDefault(itm => itm.ID == LC.QualityCategory);

                    if (qc != null)
                    {
                        return qc.Name;
                    }
                    else
                    {
                        return "- не определена -";
                    }
                }
                else
                {
                    return "- не определена -";
                }
            }
        }

        #endregion

        #region Список документов

        /// <summary>
        /// Returns a new filtered view of the document list on each read, or null when there is no
        /// document or no list. The filter keeps only RRequiredDoc items that are not marked
        /// deleted.
        /// </summary>
        public ICollectionView DocList
        {
            get
            {
                if (LC == null || LC.DocList == null)
                {
                    return null;
                }

                var view = LC.DocList.CreateView();
                view.Filter = new Predicate<object>(DocsFilter);

                return view;
            }
        }

        private bool DocsFilter(object o)
        {
            var res = false;
            var rd = o as RRequiredDoc;

            res = rd != null && !rd.IsDeleted;

            return res;
        }

        #endregion

        #region Срок действия

        /// <summary>
        /// Выбранный срок
        /// </summary>
        public INamedValue Period
        {
            get { return _period; }
            // Stores the period and, while the guard is on, sets TermDate to the registration date
            // (or now, if missing) plus the period's days. Example: DateReg 10 January and a
            // period value of 30 give 9 February. A value that cannot be converted, or 0, leaves
            // TermDate alone. Writing TermDate comes back through _lc_PropertyChanged, which
            // recalculates Period with the guard off before this setter notifies.
            set
            {
                _period = value;

                if (_isChangeTermDate && LC != null && _period != null && _period.Value != null)
                {
                    var day = 0;

                    try
                    {
                        day = Convert.ToInt16(_period.Value);
                    }
                    catch (Exception)
                    {
                    }

                    if (day > 0)
                    {
                        LC.TermDate =
                                (LC.DateReg.HasValue ? LC.DateReg.Value : DateTime.Now).AddDays(day);
                    }
                }

                NotifyPropertyChanged(() => Period);
            }
        }

        /// <summary>
        /// Built on the first read that has a document: an entry for an arbitrary number of days
        /// goes first, followed by the possible values of the ValidPeriodsList metadata attribute,
        /// if present. Because that first entry is always added, the count never drops below one
        /// afterwards and the list is built only once. Until then it returns null.
        /// </summary>
        public INamedValueCollection PeriodsList
        {
            get
            {
                if (LC != null)
                {
                    if (_periodsList == null || _periodsList.Count < 1)
                    {
                        _periodsList = new NamedValueCollection();

                        var attr = LC.MetadataObject.AllAttributes.FindByAnyName("ValidPeriodsList");

                        var nv = new NamedValue(0, "Произвольное количество дней");
                        _periodsList.Add(nv);

                        if (attr != null)
                        {
                            foreach (INamedValue itm in ((IHavePossibleValues)attr).GetPossibleValues(null))
                            {
                                _periodsList.Add(itm);
                            }
                        }
                    }
                }

                return _periodsList;
            }
        }

        #endregion

        #region Подразделение обслуживания

        /// <summary>
        /// Список групп доступа, от которых можно отправлять аккредитивы
        /// </summary>
        public IUserCollection AccessGroupCollection
        {
            // Access tag collection for the letter of credit tag type, including hidden entries.
            get
            {
                var type = RAccessTagType.LETTER_CREDIT;
                var showHidden = true;

                return RUserCollectionPull.GetAccessTagCollection(type, showHidden);
            }
        }

        /// <summary>
        /// Takes the possible values of the ServiceDepartmentsList attribute as they are, or an
        /// empty collection when the attribute is missing. Only a non-empty list is kept, so an
        /// empty result is looked up again on each read.
        /// </summary>
        public INamedValueCollection DepartmentsList
        {
            get
            {
                if (LC != null)
                {
                    if (_departmentsList == null || _departmentsList.Count < 1)
                    {
                        var attr = LC.MetadataObject.AllAttributes.FindByAnyName("ServiceDepartmentsList");

                        if (attr != null)
                        {
                            _departmentsList = ((IHavePossibleValues)attr).GetPossibleValues(null);
                        }
                        else
                        {
                            _departmentsList = new NamedValueCollection();
                        }
                    }
                }

                return _departmentsList;
            }
        }

        #endregion

        #region Цели

        /// <summary>
        /// Copies the possible values of the PurposesList attribute into a new collection. As with
        /// the departments, an empty result is rebuilt on every read.
        /// </summary>
        public INamedValueCollection PurposesList
        {
            get
            {
                if (LC != null)
                {
                    if (_purposesList == null || _purposesList.Count < 1)
                    {
                        _purposesList = new NamedValueCollection();

                        var attr = LC.MetadataObject.AllAttributes.FindByAnyName("PurposesList");

                        if (attr != null)
                        {
                            foreach (INamedValue itm in ((IHavePossibleValues)attr).GetPossibleValues(null))
                            {
                                _purposesList.Add(itm);
                            }
                        }
                    }
                }

                return _purposesList;
            }
        }
        #endregion
       
        #region Доверенные лица

        public RLetterCreditTrust SelectedPayerTrust
        {
            get
            {
                // The getter returns the selected trust, falling back to the first trust in the
                // collection, or null when the collection is missing or empty.
                if (LC == null || LC.PayerTrustCollection == null ||  !LC.PayerTrustCollection.Any())
                {
                    _selectedPayerTrust = null;

                }
                else if (_selectedPayerTrust == null || !LC.PayerTrustCollection.Contains(_selectedPayerTrust))
                {
                    _selectedPayerTrust = LC.PayerTrustCollection[0];
                }

                return _selectedPayerTrust;
            }
            // The setter accepts any value and refreshes IsReadOnlyPayerTrust. On the next read,
            // the getter replaces a selection that is not in the collection.
            set
            {
                _selectedPayerTrust = value;
                NotifyPropertyChanged(() => SelectedPayerTrust);
                NotifyPropertyChanged(() => IsReadOnlyPayerTrust);

            }
        }

        public RLetterCreditTrust SelectedRecipTrust
        {
            // Same rule for recipient trusts: null with no rows; otherwise the stored selection if
            // it is still in the collection, else the first row.
            get
            {
                if (LC == null || LC.RecipTrustCollection == null ||  !LC.RecipTrustCollection.Any())
                {
                    _selectedRecipTrust = null;

                }
                else if (_selectedRecipTrust == null || !LC.RecipTrustCollection.Contains(_selectedRecipTrust))
                {
                    _selectedRecipTrust = LC.RecipTrustCollection[0];
                }

                return _selectedRecipTrust;
            }
            set
            {
                _selectedRecipTrust = value;
                NotifyPropertyChanged(() => SelectedRecipTrust);
                NotifyPropertyChanged(() => IsReadOnlyRecipTrust);

            }
        }

        #endregion

        #region Методы Аккредитива

        /// <summary>
        /// Counts whole days between the date parts, ignoring times of day: 1 March 23:00 to 31
        /// March 01:00 gives 30. The first list entry whose value converts to that count wins, and
        /// unconvertible values count as 0. With no match the first entry is returned; with no list
        /// or an empty one the result is null.
        /// </summary>
        private INamedValue _calcPeriod(DateTime regDate, DateTime termDate)
        {
            var day = (termDate.Date - regDate.Date).Days;

            INamedValue res = null;

            if (PeriodsList != null && PeriodsList.Count > 0)
            {
                foreach (INamedValue itm in PeriodsList)
                {
                    var d = 0;

                    try
                    {
                        d = Convert.ToInt32(itm.Value);
                    }
                    catch (Exception)
                    {
                        d = 0;
                    }

                    if (d == day)
                    {
                        res = itm;

                        break;
                    }
                }

                if (res == null)
                {
                    res = PeriodsList.FirstOrDefault();
                }
            }

            return res;
        }

        #endregion

        #region Методы View Model

        /// <summary>
        /// Методы проверки закрытия окна и сохранение
        /// </summary>
        /// <returns></returns>
        protected override bool OnCanOkCommand()
        {
            // Ok is allowed only when the base conditions hold, the document exists and it reports
            // changes to save, so an unchanged document cannot be confirmed.
            var f = base.OnCanOkCommand() && LC != null && LC.NeedToSave;


            return f;
        }

        /// <summary>
        /// Определиться, что сохранить
        /// </summary>
        protected override void OnOkCommand()
        {
            // Result 1 is set before the base handling. OnCloseCommand writes -1 only when no
            // result exists, so this value survives a later close.
            _lcActivity.Result = new NumberWrapper(1);

            base.OnOkCommand();
        }

        /// <summary>
        /// Сохранить изменения
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="okCommandParam"></param>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // The base save runs first, then the document is saved with the same provider.
            base.VirtOnSave(provider, okCommandParam);

            if (LC != null)
            {
                LC.Save(provider);
            }
        }

        /// <summary>
        /// Отменить изменения
        /// </summary>
        protected override void OnCloseCommand()
        {
            // Clears collected errors, then sets the result to -1 only if nothing set it before.
            // Ok, Confirm and Refuse set 1, 1 and 0 beforehand, so within this class a plain close
            // is the only path to -1.
            ErrorCollection.Clear();

            if (_lcActivity.Result == null || _lcActivity.Result.IsNull)
            {
                _lcActivity.Result = new NumberWrapper(-1);
            }

            base.OnCloseCommand();
        }

        /// <summary>
        /// Built anew on every read. Availability is checked through CalcTarifCanExecute, which
        /// runs a full document validation each time it is queried.
        /// </summary>
        public ICommand CalcTarifCommand
        {
            get
            {
                return new RDelegateCommand(obj =>
                    CalcTarifExecute(obj),
                    obj=> 
                        CalcTarifCanExecute(obj)
                );
            }
        }

        /// <summary>
        /// Tariff calculation is allowed only when validation finds nothing worse than warnings;
        /// with no document it is disabled.
        /// </summary>
        private bool CalcTarifCanExecute(object obj)
        {
            if (LC != null)
            {
                var errors = LC.Validate();

                return errors.ContainsOnlyWarnings;
            }

            return false;
        }

        /// <summary>
        /// Writes the calculated tariff into the bank remuneration, in minimal units.
        /// </summary>
        private void CalcTarifExecute(object obj)
        {
            var sum = LC.CalcTarifSum(this.ScriptState);

            LC.BankRemuneration.AmountInMinimalUnit = sum;
        }

        public ICommand ConfirmCommand
        {
            get
            {
                return new RDelegateCommand(obj =>
                    ConfirmExecute(obj),
                    obj =>
                        ConfirmCanExecute(obj)
                );
            }
        }

        /// <summary>
        /// Confirm is available only in Control mode with a loaded document list.
        /// </summary>
        private bool ConfirmCanExecute(object obj)
        {
            return LC != null && LC.DocList != null && IsControl;
        }

        /// <summary>
        /// Result 1 marks confirmation. Closing through CloseCommand keeps it, because
        /// OnCloseCommand overwrites only an empty result.
        /// </summary>
        private void ConfirmExecute(object obj)
        {
            _lcActivity.Result = new NumberWrapper(1);

            this.CloseCommand.Execute(obj);
        }

        public ICommand RefuseCommand
        {
            get
            {
                return new RDelegateCommand(obj =>
                    RefuseExecute(obj),
                    obj =>
                        RefuseCanExecute(obj)
                );
            }
        }

        private bool RefuseCanExecute(object obj)
        {
            return LC != null && LC.DocList != null && IsControl;
        }

        /// <summary>
        /// Result 0 marks refusal and survives the close in the same way.
        /// </summary>
        private void RefuseExecute(object obj)
        {
            _lcActivity.Result = new NumberWrapper(0);

            this.CloseCommand.Execute(obj);
        }

        /// <summary>
        /// Cached command; its execute delegate returns the new selection.
        /// </summary>
        public ICommand AddPayerTrustRow
        {
            get
            {
                return _AddPayerTrustRow ??
                         (_AddPayerTrustRow = new RDelegateCommand(() => AddPayerTrustRowExecute(),
                                                                   () => AddPayerTrustRowCanExecute()));
            }
        }

        private bool AddPayerTrustRowCanExecute()
        {
            return LC != null && LC.PayerTrustCollection != null;
        }

        /// <summary>
        /// Adds a payer trust valid from now until the letter's term date, tagged as a payer trust,
        /// with OIDS taken from the script state's EMID. The principal is the current payer,
        /// individual or legal according to PayerType. The new row becomes the selection.
        /// </summary>
        private object AddPayerTrustRowExecute()
        {
            if (LC != null && LC.PayerTrustCollection != null)
            {
                var itm = new RLetterCreditTrust(true);

                itm.StartDate = DateTime.Now;
                itm.FinishDate = LC.TermDate;
                itm.TrustPersonType = RLetterCreditTrust.LCTrustPersonType.PayerTrust;
                itm.OIDS = ScriptState.EMID;

                if (LC.PayerType == EClientType.IndividualPerson)
                    itm.PrincipalClient = LC.PayerIndividual;
                else
                    itm.PrincipalClient = LC.PayerLegal;

                LC.PayerTrustCollection.Add(itm);

                this.SelectedPayerTrust = itm;
            }

            return this.SelectedPayerTrust;
        }

        public ICommand DeletePayerTrustRow
        {
            get
            {
                return _DeletePayerTrustRow ??
                         (_DeletePayerTrustRow = new RDelegateCommand(() => DeletePayerTrustRowExecute(),
                                                                     () => DeletePayerTrustRowCanExecute()));
            }
        }

        /// <summary>
        /// Because SelectedPayerTrust falls back to the first row, deletion is enabled whenever the
        /// collection has any rows.
        /// </summary>
        private bool DeletePayerTrustRowCanExecute()
        {
            return LC != null && LC.PayerTrustCollection !=null && SelectedPayerTrust!=null;
        }

        /// <summary>
        /// Removes the selected trust, then selects the first remaining row, or nothing when the
        /// collection is empty.
        /// </summary>
        private object DeletePayerTrustRowExecute()
        {
            if (LC != null && LC.PayerTrustCollection != null && SelectedPayerTrust != null)
            {
                LC.PayerTrustCollection.Remove(this.SelectedPayerTrust);

                if (LC.PayerTrustCollection.Count > 0)
                {
                    this.SelectedPayerTrust = LC.PayerTrustCollection[0];
                }
                else
                {
                    this.SelectedPayerTrust = null;
                }
            }

            return this.SelectedPayerTrust;
        }

        public ICommand AddRecipTrustRow
        {
            get
            {
                return _AddRecipTrustRow ??
                         (_AddRecipTrustRow = new RDelegateCommand(() => AddRecipTrustRowExecute(),
                                                                   () => AddRecipTrustRowCanExecute()));
            }
        }

        private bool AddRecipTrustRowCanExecute()
        {
            return LC != null && LC.RecipTrustCollection != null;
        }

        /// <summary>
        /// Same as for the payer, but the trust type is RecipTrust and the principal is the current
        /// recipient.
        /// </summary>
        private object AddRecipTrustRowExecute()
        {
            if (LC != null && LC.RecipTrustCollection != null)
            {
                var itm = new RLetterCreditTrust(true);

                itm.StartDate = DateTime.Now;
                itm.FinishDate = LC.TermDate;
                itm.TrustPersonType = RLetterCreditTrust.LCTrustPersonType.RecipTrust;
                itm.OIDS = ScriptState.EMID;

                if (LC.RecipType == EClientType.IndividualPerson)
                    itm.PrincipalClient = LC.RecipIndividual;
                else
                    itm.PrincipalClient = LC.RecipLegal;

                LC.RecipTrustCollection.Add(itm);

                this.SelectedRecipTrust = itm;
            }

            return this.SelectedRecipTrust;
        }

        public ICommand DeleteRecipTrustRow
        {
            get
            {
                return _DeleteRecipTrustRow ??
                         (_DeleteRecipTrustRow = new RDelegateCommand(() => DeleteRecipTrustRowExecute(),
                                                                     () => DeleteRecipTrustRowCanExecute()));
            }
        }

        private bool DeleteRecipTrustRowCanExecute()
        {
            return LC != null && LC.RecipTrustCollection != null && SelectedRecipTrust != null;
        }

        /// <summary>
        /// Removes the selected recipient trust and moves the selection to the first remaining row,
        /// or to null.
        /// </summary>
        private object DeleteRecipTrustRowExecute()
        {
            if (LC != null && LC.RecipTrustCollection != null && SelectedRecipTrust != null)
            {
                LC.RecipTrustCollection.Remove(this.SelectedRecipTrust);

                if (LC.RecipTrustCollection.Count > 0)
                {
                    this.SelectedRecipTrust = LC.RecipTrustCollection[0];
                }
                else
                {
                    this.SelectedRecipTrust = null;
                }
            }

            return this.SelectedRecipTrust;
        }

        #endregion

        #region Типовая операция Поиск клиента

        /// <summary>
        /// TO Поиск клиента
        /// </summary>
        public ITypicalOperation GetClientTypicalOperation
        {
            // Looked up once by system name and cached.
            get
            {
                if (_getClientTypicalOperation == null)
                {
                    _getClientTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.GetClient);
                }

                return _getClientTypicalOperation;
            }
        }

        /// <summary>
        /// Параметры TO Поиск клиента
        /// </summary>
        public RNamedNullableValueListBase GetClientTypicalOperationParameters
        {
            // Returns a new empty parameter list on every read.
            get
            {
                _getClientTypicalOperationParameters = new RNamedNullableValueList();

                return _getClientTypicalOperationParameters;
            }
        }

        #endregion

        #region Типовая операция Поиск клиента юр.л.

        /// <summary>
        /// TO Поиск клиента юр.л.
        /// </summary>
        public ITypicalOperation GetLegalTypicalOperation
        {
            get
            {
                if (_getLegalTypicalOperation == null)
                {
                    _getLegalTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.Client_ChooseLegal);
                }

                return _getLegalTypicalOperation;
            }
        }

        /// <summary>
        /// Параметры TO Поиск клиента юр.л.
        /// </summary>
        public RNamedNullableValueListBase GetLegalTypicalOperationParameters
        {
            // Rebuilt on every read, with the single parameter ВыбиратьОбъект set to 1.
            get
            {
                _getLegalTypicalOperationParameters = new RNamedNullableValueList();

                var selectObjectParameter = new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper(1));
                _getLegalTypicalOperationParameters.Add(selectObjectParameter);

                return _getLegalTypicalOperationParameters;
            }
        }

        #endregion

        #region Типовая операция Поиск договора ФЛ

        /// <summary>
        /// TO Поиск договора ФЛ
        /// </summary>
        public ITypicalOperation GetPayerIndividualAgreeTypicalOperation
        {
            get
            {
                if (_getPayerIndividualAgreeTypicalOperation == null)
                {
                    _getPayerIndividualAgreeTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.FindBaseIndividualAgree);
                }

                return _getPayerIndividualAgreeTypicalOperation;
            }
        }

        /// <summary>
        /// Параметры TO Поиск договора ФЛ
        /// </summary>
        public RNamedNullableValueListBase GetPayerIndividualAgreeTypicalOperationParameters
        {
            // Rebuilt on every read. It always holds status 1 and the resident currency ID as
            // text; when an individual payer with a client is set, it adds the client's ID and a
            // second flag. _lc_PayerPropertyChange raises a notification when PayerIndividual
            // changes, so the binding picks up the new person.
            get
            {
                _getPayerIndividualAgreeTypicalOperationParameters = new RNamedNullableValueList();

                var agreeStatusParameter = new RNamedNullableValue("AgreeStatus",new NumberWrapper(1));
                _getPayerIndividualAgreeTypicalOperationParameters.Add(agreeStatusParameter);

                var agreeCurrencyParameter = new RNamedNullableValue("ВалютаДоговора", new StringWrapper( RCurrency.ResidentCurrency.ID.ToString()));
                _getPayerIndividualAgreeTypicalOperationParameters.Add(agreeCurrencyParameter);

                if (LC.PayerIndividual != null && LC.PayerIndividual.Client != null)
                {
                    var personParameter = new RNamedNullableValue("PersonID", new NumberWrapper(LC.PayerIndividual.Client.ID));
                    _getPayerIndividualAgreeTypicalOperationParameters.Add(personParameter);

                    var keepPresetParameter = new RNamedNullableValue("НеМенятьУстановленныеПараметры", new NumberWrapper(1));
                    _getPayerIndividualAgreeTypicalOperationParameters.Add(keepPresetParameter);
                }

                return _getPayerIndividualAgreeTypicalOperationParameters;
            }
        }

        #endregion

        #region Типовая операция Поиск договора ЮЛ

        /// <summary>
        /// TO Поиск договора ЮЛ
        /// </summary>
        public ITypicalOperation GetPayerLegalAgreeTypicalOperation
        {
            get
            {
                if (_getPayerLegalAgreeTypicalOperation == null)
                {
                    _getPayerLegalAgreeTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.FindBaseLegalAgree);
                }

                return _getPayerLegalAgreeTypicalOperation;
            }
        }

        /// <summary>
        /// Параметры TO Поиск договора ЮЛ
        /// </summary>
        public RNamedNullableValueListBase GetPayerLegalAgreeTypicalOperationParameters
        {
            // Always asks for object selection and adds the legal payer's ID as owner when one is
            // set; refreshed on PayerLegal changes.
            get
            {
                _getPayerLegalAgreeTypicalOperationParameters = new RNamedNullableValueList();

                var selectObjectParameter = new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper(1));
                _getPayerLegalAgreeTypicalOperationParameters.Add(selectObjectParameter);

                if (LC.PayerLegal != null && LC.PayerLegal.Legal != null)
                {
                    var ownerParameter = new RNamedNullableValue("ИдВладельца", new NumberWrapper(LC.PayerLegal.Legal.ID));
                    _getPayerLegalAgreeTypicalOperationParameters.Add(ownerParameter);
                }

                return _getPayerLegalAgreeTypicalOperationParameters;
            }
        }

        #endregion

        #region Типовая операция Поиск договора ФЛ

        /// <summary>
        /// TO Поиск договора ФЛ
        /// </summary>
        public ITypicalOperation GetRecipIndividualAgreeTypicalOperation
        {
            // Uses the same system name as the payer individual search but keeps its own cached
            // instance.
            get
            {
                if (_getRecipIndividualAgreeTypicalOperation == null)
                {
                    _getRecipIndividualAgreeTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.FindBaseIndividualAgree);
                }

                return _getRecipIndividualAgreeTypicalOperation;
            }
        }

        /// <summary>
        /// Параметры TO Поиск договора ФЛ
        /// </summary>
        public RNamedNullableValueListBase GetRecipIndividualAgreeTypicalOperationParameters
        {
            // Recipient version of the individual agreement filter, refreshed on RecipIndividual
            // changes.
            get
            {
                _getRecipIndividualAgreeTypicalOperationParameters = new RNamedNullableValueList();

                var agreeStatusParameter = new RNamedNullableValue("AgreeStatus", new NumberWrapper(1));
                _getRecipIndividualAgreeTypicalOperationParameters.Add(agreeStatusParameter);

                var agreeCurrencyParameter = new RNamedNullableValue("ВалютаДоговора", new StringWrapper(RCurrency.ResidentCurrency.ID.ToString()));
                _getRecipIndividualAgreeTypicalOperationParameters.Add(agreeCurrencyParameter);

                if (LC.RecipIndividual != null && LC.RecipIndividual.Client != null)
                {
                    var personParameter = new RNamedNullableValue("PersonID", new NumberWrapper(LC.RecipIndividual.Client.ID));
                    _getRecipIndividualAgreeTypicalOperationParameters.Add(personParameter);

                    var keepPresetParameter = new RNamedNullableValue("НеМенятьУстановленныеПараметры", new NumberWrapper(1));
                    _getRecipIndividualAgreeTypicalOperationParameters.Add(keepPresetParameter);
                }

                return _getRecipIndividualAgreeTypicalOperationParameters;
            }
        }

        #endregion

        #region Типовая операция Поиск договора ЮЛ

        /// <summary>
        /// TO Поиск договора ЮЛ
        /// </summary>
        public ITypicalOperation GetRecipLegalAgreeTypicalOperation
        {
            get
            {
                if (_getRecipLegalAgreeTypicalOperation == null)
                {
                    _getRecipLegalAgreeTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.FindBaseLegalAgree);
                }

                return _getRecipLegalAgreeTypicalOperation;
            }
        }

        /// <summary>
        /// Параметры TO Поиск договора ЮЛ
        /// </summary>
        public RNamedNullableValueListBase GetRecipLegalAgreeTypicalOperationParameters
        {
            // Recipient version of the legal agreement filter, with the legal recipient's ID as
            // owner when one is set.
            get
            {
                _getRecipLegalAgreeTypicalOperationParameters = new RNamedNullableValueList();

                var selectObjectParameter = new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper(1));
                _getRecipLegalAgreeTypicalOperationParameters.Add(selectObjectParameter);

                if (LC.RecipLegal != null && LC.RecipLegal.Legal != null)
                {
                    var ownerParameter = new RNamedNullableValue("ИдВладельца", new NumberWrapper(LC.RecipLegal.Legal.ID));
                    _getRecipLegalAgreeTypicalOperationParameters.Add(ownerParameter);
                }

                return _getRecipLegalAgreeTypicalOperationParameters;
            }
        }

        #endregion

        #region Выбор банка для работы с банком.

        /// <summary>
        /// Типовая операция для работы с банком.
        /// </summary>
        public ITypicalOperation BankSelector
        {
            // Resolved once through the base class lookup and cached.
            get
            {
                return _bankSelector ??
                       (_bankSelector = base.GetTypicalOperationByTypicalOperationSystemName(TypicalOperationSystemName.SelectBank));
            }
        }

        /// <summary>
        /// Параметры для вызова типовой операции для работы с банком.
        /// </summary>
        public QUARATOR.Core.INamedNullableValueList BankSelectorParam
        {
            // A new list holding one string parameter with value 1 is built on each read.
            get
            {
                var param = new QUARATOR.Core.RNamedNullableValueList();
                var b = new QUARATOR.Core.RNamedNullableValue("T70SCDA", new StringWrapper("1"));

                param.Add(b);

                return param;
            }
        }

        #endregion

        #region Групповое условие частичной оплаты

        /// <summary>
        /// Групповое условие частичной оплаты.
        /// </summary>
        private LetterOfCreditGroupPartialPaymentActivity PartialPaymentGroupActivity
        {
            // Created on first access after ShowGroupPartialPayment has reset the field.
            get
            {
                return _partialPaymentGroupActivity ?? (_partialPaymentGroupActivity = new LetterOfCreditGroupPartialPaymentActivity());
            }
        }

        /// <summary>
        /// Discards any earlier activity and starts a new one that carries the current document and
        /// read-only state. It runs as a child of this view model's activity, titled for setting
        /// groups of partial payment conditions.
        /// </summary>
        private void ShowGroupPartialPayment()
        {
            var parameter = new ActivityParameters();
            this._partialPaymentGroupActivity = null;

            this.PartialPaymentGroupActivity.LC = LC;
            this.PartialPaymentGroupActivity.IsReadOnly = this.IsReadOnly;
            this.PartialPaymentGroupActivity.Start(parameter, this.Activity as IVisualActivity, "Задание групп условий частичной оплаты");
        }

        /// <summary>
        /// Available only for documents flagged for partial payment.
        /// </summary>
        private bool CanShowGroupPartialPayment()
        {
            return LC.IsPartPay;
        }

        /// <summary>
        /// Команда зоздаёт групповое усл
        /// </summary>
        public System.Windows.Input.ICommand ShowGroupPartialPaymentCommand
        {
            // Built anew on every read from the two private methods.
            get
            {
                return new RDelegateCommand(ShowGroupPartialPayment, CanShowGroupPartialPayment);
            }
        }

        #endregion
    }
}
