/*
 * WPF view model that wraps one card (ICard) belonging to an agreement and exposes its group,
 * disings, distribution department, embossed names, dates, number and online parameters for
 * binding. The card-creating constructor loads the card groups, disings and departments, and
 * subscribes to the agreement's PropertyChanged events. Choosing a non-null SelectedGroup replaces
 * the wrapped card with a new one built from the agreement and that group. It then raises change
 * notifications so that bindings re-read the new card. The canFormCard flag is cleared and
 * restored by the save context's start and finish events, and while it is cleared both
 * agreement-driven updates and card rebuilding are blocked. ViewModel (crete, edit, present) and
 * the attached view's ModeOfWork decide which fields and commands are enabled, and VirtCheckValue
 * adds per-property validation for the properties marked with RValidateProperty.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.IO;
using QUARATOR.Business.BankOperation;
using QUARATOR.CardNET.DALDAVEL.Activities;
using QUARATOR.CardNET.DALDAVEL.Application.Presentation;
using QUARATOR.Common;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Card;
using QUARATOR.Core;

using QUARATOR.Reports;
using QUARATOR.Core.Metadata;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.BankProduct.Product;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common.AccountNumberGenerator;
using QUARATOR.Core.Enums;
using QUARATOR.CardFile.Import;
using QUARATOR.Business.BankTopology;
using QUARATOR.Card.DALDAVEL.Presentation;
namespace QUARATOR.CardNET.DALDAVEL.Application.ViewModel
{
    /// <summary>
    /// Inherits RBaseObject, whose RaisePropertyChanged and Validate this class calls and whose
    /// VirtCheckValue and VirtValidateBeforeSaving it overrides.
    /// </summary>
    public class RCardBaseViewModel : RBaseObject
    {
        //  Контекст представления
        internal CardBaseView _baseView; 
        /// <summary>
        /// Held so that AgreeStartSave can write this model's validation result back into the
        /// context's ErrorCollection.
        /// </summary>
        private QUARATOR.CardNET.DALDAVEL.Application.Presentation.CardBaseView.AgreeSaveContext _AgreeSaveContext; 
        //  Признак подписки на события Агры
        private bool listenEventsFromAgree;  
        
        //  Часть объекта агры
        protected IBaseAgree agree;
        //  Часть объекта карткы
        protected ICard cardBase;
        //  Операция получения группы карт
        private RActivity activityLimits;
        //  Операция получения он-лайн параметры для группы
        private RActivity activityParametersOnline;
        //  Операция получения дополнительной информации для карты
        private RActivity activityAdditionalInfo;
        
        //  Группы карт
        private ICardGroupCollection groups;
        //  Выбранная группа карт
        protected ICardGroup selectedGroup;
        /// <summary>
        /// Card disings offered for selection; loaded by getCardDisingList in the card-creating
        /// constructor and exposed through CardDisings.
        /// </summary>
        protected ICardDisingCollection disings;
        //  Контекст оформления номера карты
        private RCardNumberViewContext u_cardNumberContext;
   
        //  Видимость операции
        private Visibility isVisible;

        //  Тип операции по выбору параметров счет транзита
        private ITypicalOperation u_OrgOperation;
        //  ИД операции по выбору параметров счет транзита
        private const decimal u_OrgOperationID = 550;
        //  ИД операции для признака видимости
        private const decimal u_VisibleOperationID = 539;
        
        /// <summary>
        /// Mode of the model: crete, edit or present. The card-creating constructor sets crete, and
        /// isEditable, commandEnabled and ParametersOnlineEnabled switch on it.
        /// </summary>
        public viewModelType ViewModel { get; set; }
        /// <summary>
        /// Filled during validate before saving; validate clears it first so that errors from an
        /// earlier attempt do not carry over.
        /// </summary>
        private RErrorCollection validationErrors = new RErrorCollection();
        //  Признак разрешения отслежвания изменений договора для создания карты
        //  Необходимо при установке абированных параметров(не для создания) 
        //  в представлении
        private bool canFormCard = true;
        #region Конструкторы 
        /// <summary>
        /// Конструктор для создания карты
        /// </summary>
        /// <param name="card">Карта</param>
        /// <param name="DDReportName">Имя для формирования отчета для заполнения комбо-бокса 
        /// выбора подразделения распространения</param>
        /// <param name="DDReportParameters">Параметры для стандартного отчета</param>
        public RCardBaseViewModel(ICard card, string DDReportName, string DDReportParameters)
        {
            // Report name and parameters are stored before getCardDepartments runs, because it
            // builds the department list from them. The agreement comes from the card and is
            // required: a card without one throws before any subscription is made.
            DistributionDepartmentReportName = DDReportName;
            DistributionDepartmentReportParameters = DDReportParameters;
            cardBase = card;
            agree = card.Agree;
            if (agree == null)
                throw new Exception("Не задан договор для карты");
            ViewModel = viewModelType.crete;
            // Subscribing and setting listenEventsFromAgree together lets the finalizer know there
            // is a handler to remove.
            agree.PropertyChanged += new PropertyChangedEventHandler(agree_PropertyChanged);
            listenEventsFromAgree = true;
            
            //  получение групп карт
            getCardGroups();
            //  получение распознаваний для карт  
            getCardDisingList();
            //  получение подразделений для распространения
            getCardDepartments();
            // IsEditOrCreateMode reads _baseView, which this constructor does not set, so it
            // reports false until a view with ModeOfWork 1 is attached and the property is
            // re-read.
            RaisePropertyChanged(() => IsEditOrCreateMode);
        }

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RCardBaseViewModel()
        {
            if (agree != null)
            {
                agree.PropertyChanged += new PropertyChangedEventHandler(agree_PropertyChanged);
                listenEventsFromAgree = true;
            }
            
        }

        /// <summary>
        /// The finalizer removes the agreement handler only when listenEventsFromAgree records a
        /// subscription.
        /// </summary>
        ~RCardBaseViewModel()
        {
            if (listenEventsFromAgree)
            {
                agree.PropertyChanged -= new PropertyChangedEventHandler(agree_PropertyChanged);
            }
        }


        /// <summary>
        /// Reacts to agreement changes only while canFormCard is true, so changes made during an
        /// agreement save neither rebuild nor modify the card. Property names other than the four
        /// handled below are ignored.
        /// </summary>
        protected virtual void agree_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (canFormCard)
            {
                switch (e.PropertyName)
                {
                    // A new creating department changes which groups are available. The list is
                    // cleared and reloaded, and the wrapped card is replaced by a fresh card
                    // created from the agreement alone, without a group. Setting the department to
                    // null does nothing.
                    case "CreateDepartment": if (cardBase.Agree.CreateDepartment != null)
                    {
                        if (groups != null)
                            groups.Clear();
                        getCardGroups();
                        // A blank card from the factory acts as the creator of the card built from
                        // the agreement, so group-dependent values stay unset until a group is
                        // chosen.
                        ICard agreeCard = REnvironment.Current.BusinessObjectFactory.CreateObject<ICard>(0);
                        cardBase = agreeCard.Create(agree);
                    } break;
                    // A new owner regenerates the embossed cardholder name from the card and tells
                    // bindings to re-read EmbosName.
                    case "Owner": cardBase.CardholdEmbossName = cardBase.GetEmbosName();
                        RaisePropertyChanged(() => this.EmbosName);
                        break;
                    // EndDate2 is re-raised only when the agreement now ends before the card's
                    // expiry date, so that bindings re-read the card end date against the shorter
                    // agreement term.
                    case "AgreeDeActivateDate":
                        if (cardBase.Agree.AgreeDeActivateDate < cardBase.ExpiryDate)
                        {
                            RaisePropertyChanged(() => this.EndDate2);
                        }break;
                    // Copies the agreement's document type to the card only when the two differ.
                    case "DocumentType":
                        if (cardBase.Agree.DocumentType != cardBase.DocType)
                        {
                            cardBase.DocType = cardBase.Agree.DocumentType;
                        }break;
                    
                }
            }
             
        }
        /// <summary>
        /// Контекст сохранения договора при оформлении даного представления
        /// </summary>
        public CardBaseView.AgreeSaveContext AgreeSaveContext
        {
            get { return _AgreeSaveContext; }
            set
            {
                _AgreeSaveContext = value;
                // Handlers are attached each time a non-null context is assigned; assigning null
                // only clears the field.
                if (_AgreeSaveContext != null)
                {
                    _AgreeSaveContext.AgreeStartSave += new EventHandler(_AgreeCardContext_AgreeStartSave);
                    _AgreeSaveContext.AgreeFinishSave += new EventHandler(_AgreeCardContext_AgreeFinishSave);
                }

            }
        }

        #region Обработка событий контекста договора
        //  На время сохранения договора создание карты по изменениям
        //  договора запрещается.
        void _AgreeCardContext_AgreeFinishSave(object sender, EventArgs e)
        {
            // Re-enables agreement-driven updates and card building once the agreement save has
            // finished.
            canFormCard = true;
        }

        /// <summary>
        /// canFormCard stays false between AgreeStartSave and AgreeFinishSave, which keeps
        /// agree_PropertyChanged and newCardGroupSelected from rebuilding the card during the save.
        /// The result of the inherited Validate is handed to the save context at the start, so the
        /// context can see this card's errors.
        /// </summary>
        void _AgreeCardContext_AgreeStartSave(object sender, EventArgs e)
        {
            canFormCard = false;
            _AgreeSaveContext.ErrorCollection = Validate();
        }

        #endregion
        /// <summary>
        /// Adds no checks of its own and returns the base class result.
        /// </summary>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            return base.VirtValidateBeforeSaving(provider);
        }
        #endregion
        #region Визуилизация операций и способа предствления данных
        /// <summary>
        /// ОБЩИЕ ПОЛЯ
        /// </summary>
        // ВИДИМОСТЬ IsVisby
        public ITypicalOperation SecreteIsVisible
        {
            get
            {
                // Looked up on every read by casting the fixed ID u_VisibleOperationID to
                // TypicalOperationSystemName.
                return RTypicalOperation.GetOperation((TypicalOperationSystemName)u_VisibleOperationID);
            }
        }

        /// <summary>
        /// Признак того что "Визуаль" задействована для создания ИЛИ редактирования карты
        /// </summary>
        public bool IsEditOrCreateMode
        {
            get
            {
                // Depends on the attached view, not on ViewModel. It is true only when _baseView
                // is set and its ModeOfWork equals 1, and false while no view is attached.
                if (_baseView!=null && _baseView.ModeOfWork == 1)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Признак того что "Визуаль" задействована для Просмотра карты
        /// </summary>
        public bool IsViewMode
        {
            get
            {
                // True only in present mode; crete and edit both give false.
                if (ViewModel == viewModelType.present)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Признак ДОСТУПНОСТИ РЕДАКТИРОВАНИЯ (ИЗМЕНЕНИЯ, СОХРАНЕНИЯ) КАРТЫ
        /// ! Доступность группы!
        /// </summary>
        public bool IsEditable
        {
            get { return isEditable(); }
        }
        /// <summary>
        /// Признак ДОСТУПНОСТИ ПРОСМОТРА ДАННЫХ КАРТЫ
        /// </summary>
        public bool CardDataIsEnabled
        {
            get
            {
                // Card data fields are enabled only when all three conditions hold: the model is
                // in crete or edit mode, the card is not Unembossed, and a group is selected. For
                // example, an Unembossed card in crete mode with a group still gives false.
                if ( isEditable() && cardBase.CardType != CardTypes.Unembossed && SelectedGroup != null)
                { return true; }
                return false;
            }
        }

        /// <summary>
        /// Maps the mode to editability: crete and edit give true, while present and any other
        /// value give false.
        /// </summary>
        private bool isEditable()
        {
            bool isenabled = false;
            switch (this.ViewModel)
            {
                case (viewModelType.crete):
                    isenabled = true;
                    break;
                case (viewModelType.edit):
                    isenabled = true;
                    break;
                case (viewModelType.present):
                    isenabled = false;
                    break;
            }
            return isenabled;
        }
        /// <summary>
        /// Признак ДОСТУПНОСТИ ПРОСМОТРА ПАРАМЕТРОВ ОН-ЛАЙН ДЛЯ КАРТЫ
        /// </summary>
        /// 
        public bool ParametersOnlineEnabled
        {
            get
            {
                // Same as commandEnabled except in present mode, where online parameters stay
                // viewable. In crete mode they stay unavailable until a group is selected.
                bool flag = false;
                switch (this.ViewModel)
                {
                    case (viewModelType.crete):
                        if (selectedGroup != null)
                        {
                            flag = true;
                        }
                        break;
                    case (viewModelType.edit):
                        flag = true;
                        break;
                    case (viewModelType.present):
                        flag = true;
                        break;
                }
                return flag;
            }
        }
        #endregion
        #region СВОЙСТВА РАБОТЫ
        /// <summary>
        /// Видимость операции
        /// </summary>
        public Visibility IsVisible
        {
            get { return isVisible; }
            set
            {
                // Raises a change notification on every set, even when the value is unchanged.
                isVisible = value;
                RaisePropertyChanged(() => IsVisible);
            }
        }

        /// <summary>
        /// Доступность операции
        /// </summary>
        /// 
        public bool IsEnabled
        {
            // Enabled exactly when a card group is selected; newCardGroupSelected re-raises it
            // after building the card.
            get { return selectedGroup != null; }
        }

        /// <summary>
        /// Группы карт 
        /// </summary>
        public ObservableCollection<ICardGroup> Groups
        {
            get
            {
                // Returns a new ObservableCollection copied from groups on each read, so changes
                // to the returned collection do not reach the view model. It returns null while
                // groups has never been loaded.
                if (groups != null)
                    return new ObservableCollection<ICardGroup>(groups);
                return null;

            }
        }
        /// <summary>
        /// Выбранная группа карт 
        /// </summary>
        /// 
        [RValidateProperty]
        public ICardGroup SelectedGroup
        {
            get { return selectedGroup; }
            set
            {
                selectedGroup = value;
                // A card is built only when a non-null group is chosen, and clearing the selection
                // leaves the current card in place.
                RaisePropertyChanged(() => this.SelectedGroup);
                if (value != null)
                {
                    // newCardGroupSelected does nothing while canFormCard is false, so a group
                    // chosen during an agreement save is stored but no card is built for it.
                    newCardGroupSelected(value);
                }
            }
        }
        #endregion
        #region ОПИСАНИЕ КАРТЫ
        /// <summary>
        /// Начало срока действия карты
        /// </summary>
        /// 
        public DateTime? StartDate
        {
            // StartDate and BeginDate both map to StardCardDate. This one raises no change
            // notification; only BeginDate's setter notifies bindings.
            get { return cardBase.StardCardDate; }
            set { cardBase.StardCardDate = value; }
        }

        /// <summary>
        /// Окончание срока действия карты
        /// </summary>
        /// 
        public DateTime? EndDate
        {
            // Maps to AnnulmentDate, which is a different card field from the ExpiryDate behind
            // EndDate2.
            get { return cardBase.AnnulmentDate; }
            set { cardBase.AnnulmentDate = value; }
        }

        /// <summary>
        /// Эмбоссируемое имя
        /// </summary>
        /// 
        [RValidateProperty]
        public string EmbosName
        {
            // Reads and writes the current card directly, so after the card is replaced the new
            // card's name appears once EmbosName is raised.
            get { return cardBase.CardholdEmbossName; }
            set
            {
                cardBase.CardholdEmbossName = value;
                RaisePropertyChanged(() => EmbosName);
            }
        }

        /// <summary>
        /// Имя компании
        /// </summary>
        /// 
        public string CompanyEmbossName
        {
            get { return cardBase.CompanyEmbossName; }
            set
            {
                cardBase.CompanyEmbossName = value;
                RaisePropertyChanged(() => CompanyEmbossName);
            }
        }

        /// <summary>
        /// Номер карты
        /// </summary>
        /// 
        public RCardNumberViewContext CardNumberContext
        {
            get
            {
                // Built lazily, once the card, its card range, the agreement and the view's
                // ScriptSt are all available, and then cached until createCardFromGroup clears it.
                // Until then the getter returns null.
                if (u_cardNumberContext == null && cardBase != null && cardBase.CardDateRange != null && agree != null && _baseView.ScriptSt != null)
                {
                    // The view's OPID is converted to decimal and passed to the context as the
                    // operation ID, together with the card's current PAN.
                    decimal opId = Convert.ToDecimal(_baseView.OPID);
                    u_cardNumberContext = new RCardNumberViewContext(cardBase.CardDateRange, agree, opId,
                    cardBase.PAN, _baseView.ScriptSt);
                }
                return u_cardNumberContext;
            }
        }

        public string CardNumber_
        {
            get
            {
                // Direct view of the card's PAN; newCardGroupSelected raises this property after a
                // new card is created.
                return cardBase.PAN;
            }
            set
            {
                cardBase.PAN = value;
                RaisePropertyChanged(() => this.CardNumber_);
            }
        }
        #endregion

        /// <summary>
        /// СПОСОБ РАСПОЗНАВАНИЯ
        /// </summary>
        /// 
        /// Распознавания 
        public ObservableCollection<ICardDising> CardDisings
        {
            get
            {
                // Like Groups, returns a fresh copy on every read, or null when the list was never
                // loaded.
                if (disings != null)
                    return new ObservableCollection<ICardDising>(disings);
                return null;

            }
        }
        /// <summary>
        /// Выбранное распознавание карты
        /// </summary>
        /// 
        public ICardDising SelectedDising
        {
            get
            {  
                // A DesignCode of 0 is treated as no selection, so the getter returns null instead
                // of the card's CardDising.
                if (cardBase.DesignCode != 0)
                    return cardBase.CardDising;
                return null;
            }
            set
            {
                cardBase.CardDising = value;
                RaisePropertyChanged(() => SelectedDising);
            }
        }

        /// <summary>
        /// Filled by getCardDepartments from the distribution department report; the setter is
        /// protected so that derived models can replace the list.
        /// </summary>
        public List<IDepartment> Departments { get; protected set; }

        /// <summary>
        /// Подразделение распространения
        /// </summary>
        /// 
        public IDepartment SelectedDepartment
        {
            // Reads the card's DistrDepartment. CkietnOrgCallBack sets DistributionDepartment on
            // the card and then raises this property so that the selection is re-read.
            get { return cardBase.DistrDepartment; }
            set
            {
                cardBase.DistrDepartment = value;
                RaisePropertyChanged(() => SelectedDepartment);
            }
        }
        // Имя отчета для заполнения списка подразделений для распространения
        public string DistributionDepartmentReportName { get; set; }
        // Параметры для заполнения списка 
        // подразделений распространения
        public string DistributionDepartmentReportParameters { get; set; }
        /// <summary>
        /// Код блокировки
        /// </summary>
        /// 
        public string CardBlockCode
        {
            get
            {
                String blockCode = "";
                // Translates the card's ExceptionIndicator into text. "00" and the empty string
                // mean not blocked, and any unlisted code, including null, leaves the text empty.
                switch (cardBase.ExceptionIndicator)
                {
                    case "00": case "": blockCode = "Карта не блокирована";
                        
                        break;
                    case "01": blockCode = "для авторизации обращаться к Эмитенту";
                        break;
                    case "04": blockCode = "изъять карту (Non Fraud)";
                        break;
                    case "05": blockCode = "отказ в авторизации";
                        break;
                    case "07": blockCode = "изъять карту (Special Condidion)";
                        break;
                    case "11": blockCode = "карта VIP";
                        break;
                    case "41": blockCode = "изъять утерянную карту";
                        break;
                    case "43": blockCode = "изъять украденную карту";
                        break;

                }
                // An unrecognised code is still reported as not blocked once a group is selected;
                // without a group the text stays empty. For example, "99" gives the not-blocked
                // text with a group and an empty string without one.
                if (blockCode == "" && selectedGroup != null)
                    return "Карта не блокирована";
                
                return blockCode;
            }
        }

        #region ПАРАМЕТРЫ ОНЛАЙН
        /// <summary>
        /// Параметры карты в составе объекта
        /// </summary>
        public ICardOnlineParameters OnlineParameters
        {
            // Reads the current card's online parameters, which createCardFromGroup fills from the
            // selected group.
            get { return cardBase.OnlineParameters; }
        }

        /// <summary>
        /// Текст раопознвание
        /// </summary>
        private ICardIdentText identText;
        public ICardIdentText IdentText
        {
            get
            {
                // The card object itself acts as the identification text, and it is cached on
                // first read. Creating a new card from a group resets it to the new card.
                if (identText == null) { identText = cardBase; }
                return identText;
            }
        }
        /// <summary>
        /// Видимость параметров карт 
        /// </summary>
        public RCardOnlineParametersEnableFlags ShowParams
        {
            get
            {
                // Always the same two flags, PinTries and PinOffsetStatus, whatever the card or
                // mode.
                return RCardOnlineParametersEnableFlags.PinTries | RCardOnlineParametersEnableFlags.PinOffsetStatus;
            }
        }
        #endregion

        public RObject AdditionalInfo
        {
            // Exposes the card itself as the additional-info object. Assigning only raises a
            // change notification, so bindings re-read the current card.
            get { return (RObject)cardBase; }
            set { RaisePropertyChanged(() => this.AdditionalInfo); }
        }

        /// <summary>
        /// Диапазон карт (для зх-ки к данным черновика)
        /// </summary>
        /// 
        public string EmitintRange
        {
            get
            {
                // Returns null when there is no card or the card has no range.
                if (Card != null && Card.CardDateRange != null)
                    return this.Card.CardDateRange.Name; return null;
            }
        }
        #region СТАТУС КАРТЫ (для зх-ки к данным черновика)
        /// <summary>
        /// Статус карты
        /// </summary>
        public string CardStatus
        {
            get
            {
                // Returns the name of the card's state, or null when there is no card.
                if (this.Card != null)
                    return this.Card.State.Name; return null;
            }
        }
        #endregion
        #region ЗАГЛУШКА для свойтсва Период действия карты

        /// <summary>
        /// Начало периода действия карты
        /// </summary>

        [RValidateProperty]
        public DateTime? BeginDate
        {
            // Same card field as StartDate, but this setter notifies bindings and VirtCheckValue
            // has a case for this property.
            get { return this.Card.StardCardDate; }
            set
            {
                this.Card.StardCardDate = value;
                RaisePropertyChanged(() => this.BeginDate);
            }
        }
        /// <summary>
        /// Конец периода действия карты
        /// </summary>
        /// 
        [RValidateProperty]
        public DateTime? EndDate2
        {
            // Maps to ExpiryDate; agree_PropertyChanged raises this property when the agreement
            // now ends before this date.
            get { return this.Card.ExpiryDate; }
            set
            {
                this.Card.ExpiryDate = value;
                RaisePropertyChanged(() => this.EndDate2);
            }
        }
        /// <summary>
        /// Доступность изменения периода (для док.продуктов)
        /// </summary>
        public bool CardPeriodIsEnabled { get; set; }
        #endregion

        /// <summary>
        ///оболоченная карта.
        /// </summary>
        public ICard Card
        {
            get
            {

                // Returns the wrapped card. That card is replaced whenever a group is chosen or
                // the agreement's creating department changes, so a reference taken earlier may no
                // longer be the current card.
                if (cardBase != null)
                    return cardBase;
                return null;
            }
        }
        /// <summary>
        /// Признак того, что на карту не оформляется карточный файл
        /// </summary>
        public bool IsNoPersenCard
        {
            get
            {
                // True only when the card's range is a prepared card range; false when there is no
                // card or no range.
                if (Card != null && Card.CardDateRange != null && this.Card.CardDateRange.IsPreparedCardRange)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Видимость признака номера карты
        /// </summary>
        public bool IsCardNumberControlVisible
        {
            get
            {
                // Hidden only for a prepared-range card outside crete mode. In crete mode, or for
                // any other range, the number control stays visible.
                if (IsNoPersenCard && (ViewModel != viewModelType.crete))
                {
                    return false;
                }
                return true;
            }
        }
        #region КОММАНДЫ

        #region Оформить номер карты
        public ICommand FormCardNumberCommand
        {
            get
            {
                // Creates a new command object on every read. Executing it forms a PAN, and
                // formCardNumberAvailable decides whether it can run.
                return new RDelegateCommand(() => formNewCardNUmber(), () => formCardNumberAvailable());
            }
        }

        private bool formCardNumberAvailable()
        {
            bool isAvailable = false;
            // Available only in crete mode, and only when the card has a range that is not
            // prepared and a group is selected. In crete mode commandEnabled requires nothing
            // beyond the group.
            if (ViewModel == viewModelType.crete)
            {
                if (cardBase.CardDateRange == null)
                { isAvailable = false; }
                else
                {
                    //  Доступность на основании бизенесса
                    isAvailable = commandEnabled() && !cardBase.CardDateRange.IsPreparedCardRange && SelectedGroup != null;
                }
            }
            return isAvailable;
        }
        private void formNewCardNUmber()
        {
            // Asks the card for a number, passing the view's OPID as a decimal, and stores the
            // result in PAN. CardNumber_ is not raised here.
            cardBase.PAN = cardBase.getCardNumber(Convert.ToDecimal(_baseView.OPID));
        }

        #endregion

        #region Оформить эмбоссируемое имя
        public ICommand FormCardEmbosName
        {
            get
            {
                // A new command on each read; executing it regenerates the embossed name from the
                // card.
                return new RDelegateCommand(() => fromEmbosName(), () => formaEmbosNameAvailable());
            }
        }

        private void fromEmbosName()
        {
            cardBase.CardholdEmbossName = cardBase.GetEmbosName();
            RaisePropertyChanged(() => EmbosName);
        }

        private bool formaEmbosNameAvailable()
        {
            bool isAvailable = false;
            // Uses the selected group's CardBinRange, not the card's CardDateRange, to exclude
            // prepared ranges. It also needs the attached view to be in ModeOfWork 1.
            if (IsEditOrCreateMode && SelectedGroup != null && !SelectedGroup.CardBinRange.IsPreparedCardRange)
            {
                return true;
            }
            return isAvailable;

        }
        #endregion

        #region Закрыть
        /// <summary>
        /// Закрыть операцию
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return new RDelegateCommand(() => close());
            }
        }
        private void close()
        {
        }

        #endregion

        #region Сохранить
        /// <summary>
        /// Сохранить карту
        /// </summary>
        /// 
        public ICommand SaveCommand
        {
            get
            {
                // Save can run in edit mode, or in crete mode once a group is chosen; it is
                // disabled in present mode.
                return new RDelegateCommand(() => Save(), () => commandEnabled());
            }
        }
        /// <summary>
        /// Валдиация модели
        /// </summary>
        /// <returns></returns>
        protected virtual bool validate()
        {
            // The model is valid exactly when validationErrors is still empty after both check
            // methods have run.
            bool valid = true;
            validationErrors.Clear();
            validateCurdNumber();
            validateVoiceAuthParameters();

            if (validationErrors.Count > 0)
                valid = false;
            return valid;
        }

        private void validateCurdNumber()
        {
        }

        private void validateVoiceAuthParameters()
        {
        }



        /// <summary>
        /// Валдиация свойств модели
        /// </summary>
        /// <param name="propName"></param>
        /// <param name="propValue"></param>
        /// <returns></returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Starts from the base class errors for the property and adds card-specific ones to
            // the same collection.
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);
            if (agree != null)
            {
                // Card rules apply only when the agreement's bank product prohibits linking cards,
                // or uses ProductMeta and a group is already selected. Otherwise only the base
                // errors are returned.
                if (agree.BankProduct.PosibleLinkingCard == RPosibleLinkingCard.Prohibited ||
                    (agree.BankProduct.PosibleLinkingCard == RPosibleLinkingCard.ProductMeta && SelectedGroup != null))
                {

                    switch (propName)
                    {
                        // Under those product settings a missing group is an error.
                        case "SelectedGroup": if (SelectedGroup == null)
                            {
                                IError error = new RError("TEXT", "Не заданы параметры карты");
                                errors.Add(error);
                            } break;
                        // Compares only year and month. A warning is added when the agreement's
                        // deactivation date falls in an earlier year than the card's begin date,
                        // or in the same year but an earlier month. For an agreement ending in
                        // March of year Y, a card date in May of Y warns, while any day in March
                        // of Y does not.
                        case "BeginDate": if (BeginDate != null && agree.AgreeDeActivateDate != null &&
                                             !(agree.AgreeDeActivateDate.Value.Year >= BeginDate.Value.Year &&
                                             !(agree.AgreeDeActivateDate.Value.Year == BeginDate.Value.Year && agree.AgreeDeActivateDate.Value.Month < BeginDate.Value.Month)))
                            {
                                IError error = new RWarning("TEXT", "Срок действия карты не должен превышать срок действия договора");
                                errors.Add(error);
                            }
                            // Separately, a begin date on or after the end date is an error rather
                            // than a warning.
                            if (EndDate2 != null && BeginDate != null && BeginDate >= EndDate2)
                            {
                                IError notError = new RError("TEXT", "Дата окончания действия карты должна быть больше даты начала действия карты");
                                errors.Add(notError);
                            }
                            break;
                        // Same year-and-month test as for BeginDate, applied to the card's end
                        // date.
                        case "EndDate2": if (EndDate2 != null && agree.AgreeDeActivateDate != null &&
                                              !(agree.AgreeDeActivateDate.Value.Year >= EndDate2.Value.Year &&
                                              !(agree.AgreeDeActivateDate.Value.Year == EndDate2.Value.Year && agree.AgreeDeActivateDate.Value.Month < EndDate2.Value.Month)))
                            {
                                IError error = new RWarning("TEXT", "Срок действия карты не должен превышать срок действия договора");
                                errors.Add(error);
                            }
                            if (EndDate2 != null && BeginDate != null && BeginDate >= EndDate2)
                            {
                                IError notError = new RError("TEXT", "Дата окончания действия карты должна быть больше даты начала действия карты");
                                errors.Add(notError);
                            }
                            break;
                        // Checks run in order and report only the first failure: length, then
                        // emptiness for cards that are not Unembossed, then the characters allowed
                        // by the range's embossing algorithm. When the range sets no LenEmboss the
                        // limit is 26, so a 27-character name fails with a message naming 26.
                        case "EmbosName": if (Card.CardDateRange != null &&
                            EmbosName.Length > (Card.CardDateRange.LenEmboss ?? 26))
                            {
                                errors.Add(new RError("TEXT", "Эмбоссируемое имя клиента не может превышать "
                                    + (cardBase.CardDateRange.LenEmboss ?? 26) + " символ."));
                            }
                            else if (cardBase.CardType != CardTypes.Unembossed && String.IsNullOrEmpty(EmbosName))
                                errors.Add(new RError("TEXT", "Не задано эмбоссируемое имя"));
                            else if (Card.CardDateRange != null && !IsValidEmbossName(Card.CardDateRange.EmbossingAlgoritm, EmbosName))
                                errors.Add(new RError("TEXT", "Неверное использование символов в эмбоссируемом имене"));
                            break;
                    }
                }
            }
            return errors;
        }


        /// <summary>
        /// A null or empty strEMBA accepts any name. Otherwise the string must start with "A" and
        /// its second character picks the rule; any other first character rejects the name.
        /// </summary>
        private bool IsValidEmbossName(string strEMBA, string strEmbossName)
        {
            // Форматы:
            //A - нужно соблюдать «А» в начале строки
            //0 - не следить за соблюдением условий (допускаются любые символы)
            //1 - uppercase Cyrillic letters are forbidden (the range bans Russian letters)
            //2 - uppercase Latin letters are forbidden (the range bans English letters)
            if (!String.IsNullOrEmpty(strEMBA))
            {
                if (strEMBA.StartsWith("A"))
                {
                    // Holds the forbidden characters: for rule 1, the 32 characters with codes
                    // 1040 to 1071 plus 'Ё'; for rule 2, the 26 letters A to Z.
                    char[] arCh = new char[33];
                    string s = strEMBA.Substring(1, 1);
                    if (s == "0") return true;
                    else if (s == "1")
                    {
                        for (int i = 1040; i < 1072; i++) { arCh[i - 1040] = (char)i; }
                        arCh[32] = 'Ё';
                    }
                    else if (s == "2")
                    {
                        for (int i = 65; i < 91; i++) { arCh[i - 65] = (char)i; }
                    }
                    // The name passes only when it contains none of the characters collected for
                    // the chosen rule.
                    if (strEmbossName.IndexOfAny(arCh) == -1)
                    { return true; }
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Метод сохранения
        /// </summary>
        protected virtual void save()
        {
            // Before saving, the card's PAN is taken from the number context's PresetCardNumber,
            // so the context must already exist. The embossed name is written back from EmbosName.
            cardBase.CardholdEmbossName = EmbosName;
            cardBase.PAN = CardNumberContext.PresetCardNumber;

            // A provider is taken from the pool for this save and disposed by the using block.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    // Any exception from the card save is shown to the user in a message box and
                    // is not rethrown.
                    cardBase.Save(provider);
                }
                catch (RGeneralException ex)
                {
                    MessageBox.Show(ex.Message);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }


        private void Save()
        {
            // Asks for confirmation first. validate and save run only after Yes, and save is
            // skipped when validate reports errors.
            MessageBoxResult res = MessageBox.Show("Сохранить изменения?", "", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes && validate())
            {
                save();
            }
        }

        #endregion


        #region Операция выбора параметров

        #region КЛИЕНТСКОЕ ПОДРАЗДЕЛЕНИЕ (ВЫБОР ПАРАМЕТРОВ)
        //Выбор параметров клиентского подразделения  ------
        private ICommand _OrgCommand;
        public ICommand OrgCommand
        {
            get
            {
                // Created once and cached, unlike the other commands, which are rebuilt on every
                // read.
                if (_OrgCommand == null)
                    _OrgCommand = new RDelegateCommand(() => pr_ClientOrgCommand(), () => pr_canClientOrgCommand());
                return _OrgCommand;
            }
        }

        private bool pr_canClientOrgCommand()
        {
            // Available only when the attached view is in ModeOfWork 1 and a group is selected.
            return IsEditOrCreateMode && selectedGroup != null;
        }

        /// <summary>
        /// Запускает операцию выбора клиентского подраздления
        /// </summary>
        private void pr_ClientOrgCommand()
        {
            try
            {
                // Starts the client department selection operation with its parameters; the result
                // arrives later in CkietnOrgCallBack. Exceptions raised while starting it are
                // caught and dropped, so the user sees no message.
                REnvironment.Current.OperationEngineHelper.StartBankOperation(OrgOperation, OrgOperationParameters, new TerminateEventHandler(CkietnOrgCallBack));
            }
            catch (RGeneralException)
            {                
            }
            catch (Exception)
            {                
            }
        }

        /// <summary>
        /// Операция для выбора клиентского подраздления  
        /// </summary>
        /// 
        public ITypicalOperation OrgOperation
        {
            get
            {
                // Looked up again on every read from the system's typical operation manager by the
                // fixed ID u_OrgOperationID, and the field is overwritten with the result.
                this.u_OrgOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation((TypicalOperationSystemName)u_OrgOperationID);
                return u_OrgOperation;
            }
        }
         
        /// <summary>
        /// Параметр для вызова операции  
        /// выбора клиентского подраздления
        /// </summary>
        public RNamedNullableValueListBase OrgOperationParameters
        {
            get
            {
                // A new parameter list on every read, holding one value, SelectObject, set to 1.
                RNamedNullableValueListBase platformParameters = new ActivityParameters();
                platformParameters.Add(new RNamedNullableValue("SelectObject", new NumberWrapper(1)));
                return (platformParameters);
            }
        }

        /// <summary>
        /// Метод CallBack для выполнения операции выбора параметров  
        /// клиентского подраздления
        /// </summary>
        /// <param name="sender">Источник вызова</param>
        public void CkietnOrgCallBack(IActivity sender)
        {
            // Ignores a null sender, a result that is not an IBankOperationResult, and a result
            // with no value.
            if (sender != null)
            {
                IBankOperationResult operationResult = sender.Result.ResultObject as IBankOperationResult;
                if (operationResult != null && operationResult.Value != null)
                {
                    // The returned value is converted to decimal and stored as the card's
                    // distribution department ID.
                    decimal deprID = Convert.ToDecimal(operationResult.Value);
                    cardBase.DistributionDepartment = deprID;
                    RaisePropertyChanged(() => SelectedDepartment);
                }
            }
        }

        #endregion
        #endregion

        #endregion
        #region МЕТОДЫ
       private bool commandEnabled()
        {
            // Gates the commands that change the card: crete mode needs a selected group, edit
            // mode always allows them, and present mode never does.
            bool flag = false;
            switch (this.ViewModel)
            {
                case (viewModelType.crete):
                    if (selectedGroup != null)
                    {
                        flag = true;
                    }
                    break;
                case (viewModelType.edit):
                    flag = true;
                    break;
                case (viewModelType.present):
                    flag = false;
                    break;
            }
            return flag;
        }

        /// <summary>
        /// Получение доступных групп карт
        /// </summary>
        protected void getCardGroups()
        {
            // Groups are loaded only when the agreement has a creating department with a nonzero
            // ID. Otherwise groups keeps its previous value, which is an empty list after
            // agree_PropertyChanged has cleared it.
            if (cardBase.Agree.CreateDepartment != null && cardBase.Agree.CreateDepartment.ID != 0)
            {
                try
                {
                    groups = cardBase.getCardGroups();
                    RaisePropertyChanged(() => this.Groups);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

        }

        /// <summary>
        /// Получение доступных распознаваний карт
        /// </summary>
        protected virtual void getCardDisingList()
        {
            try
            {
                // Loads the disings from the card and raises CardDisings. Exceptions pass to the
                // caller, so a failure here makes the card-creating constructor fail.
                disings = cardBase.getCardDisings();
                RaisePropertyChanged(() => CardDisings);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }



        /// <summary>
        /// Получение доступных подразделений для распространения
        /// </summary>
        protected void getCardDepartments()
        {
            try
            {
                // Builds the list from the report name and parameters set in the constructor; the
                // helper's DepartmentList becomes Departments.
                Departments = new RDepartmentListByReportHelper(DistributionDepartmentReportName, DistributionDepartmentReportParameters).DepartmentList;
                RaisePropertyChanged(() => this.Departments);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        #region RESULT

        /// <summary>
        /// Выбор новой групыы карт
        /// </summary>
        /// <param name="gGroup"></param>
        private void newCardGroupSelected(ICardGroup gGroup)
        {
            // Builds the card and then refreshes every dependent binding. Any exception, including
            // the missing legal unit reported by createCardFromGroup, is shown in a message box,
            // so a failure does not escape the SelectedGroup setter.
            try
            {
                if (canFormCard) // входит или в состав транзакции сохранения договора или должна быть инициирована пользователем на форме представления
                {
                    // The card must be created first, because the following notifications and
                    // _baseView.RCard read the new cardBase.
                    createCardFromGroup();
                    getCardBlockCode();
                    getOnlineParameters();
                    RaisePropertyChanged(() => this.IsEnabled);
                    _baseView.RCard = cardBase;
                    RaisePropertyChanged(() => this.CardNumber_);
                    // Tells the view that a card now exists for this model.
                    _baseView.CardIsCreated = true;


                    RaisePropertyChanged(() => this.EmitintRange);
                    RaisePropertyChanged(() => this.CardStatus);
                    RaisePropertyChanged(() => this.IsCardNumberControlVisible);

                    RaisePropertyChanged(() => ParametersOnlineEnabled);
                    RaisePropertyChanged(() => CardDataIsEnabled);
                }
            }
            catch (RGeneralException ex)
            {
                MessageBox.Show(ex.Message);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            
        }

        /// <summary>
        /// Создание карты на основе группы
        /// </summary>
        private void createCardFromGroup()
        {
            try
            {
                // A card can be built only when the agreement has a legal unit. Otherwise an
                // RGeneralException is thrown, and newCardGroupSelected shows it.
                if (agree.LegalUnit != null)
                {
                    ICard agreeCard = REnvironment.Current.BusinessObjectFactory.CreateObject<ICard>(0);
                    // A blank card from the factory acts as the creator. The new card is made from
                    // the agreement, the selected group and the view's OPID as a decimal.
                    cardBase = agreeCard.Create(agree, selectedGroup, Convert.ToDecimal(_baseView.OPID));
                    // The group's online parameters are copied into the new card. The company
                    // embossed name comes from the legal unit through the notifying setter.
                    selectedGroup.OnlineParameters.CopyTo(cardBase.OnlineParameters);
                    this.CompanyEmbossName = agree.LegalUnit.CompanyEmbossName;
                    // The cached number context and identification text belong to the old card,
                    // so they are reset and will be rebuilt for this one.
                    u_cardNumberContext = null;
                    identText = null;
                    RaisePropertyChanged(() => SelectedDising);
                    RaisePropertyChanged(() => SelectedDepartment);
                    RaisePropertyChanged(() => EmbosName);
                    RaisePropertyChanged(() => CardNumberContext);
                    RaisePropertyChanged(() => BeginDate);
                    RaisePropertyChanged(() => EndDate2);
                    // Period editing is switched on for a card created from a group.
                    CardPeriodIsEnabled = true;
                    RaisePropertyChanged(() => CardPeriodIsEnabled);
                    RaisePropertyChanged(() => AdditionalInfo);

                }
                else
                {
                    throw new RGeneralException("Не выбрано клиентское подразделение");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Получение параметров он-лайн для выбранной группы
        /// </summary>
        protected void getOnlineParameters()
        {
            // The getters read their values from the card, so this only raises notifications for
            // OnlineParameters and IdentText.
            RaisePropertyChanged(() => OnlineParameters);
            RaisePropertyChanged(() => IdentText);
        }

        /// <summary>
        /// Определение код блокирвоки для карты
        /// </summary>
        private void getCardBlockCode()
        {
            // The text is computed in CardBlockCode's getter; this only asks bindings to re-read
            // it.
            RaisePropertyChanged(() => CardBlockCode);
        }
       #endregion
        #endregion
    }
}
