/*
 * Drives the form for a conversion-deal application tied to an agreement. The constructor reads
 * the working mode from the activity and then does one of two things: it builds a new deal for the
 * activity's agreement, or it loads an existing deal by ID and type. In Confirm and Delete modes
 * it also stamps the loaded deal with the target state, the operating date and the current user.
 * The working mode then feeds the view's read-only and visibility flags. The agreement, dealer
 * list, operation lists and confirming user load lazily on first read. The selected dealer,
 * operation type and kind write straight into the deal's CLID, DOBR and TypeID, and saving hands
 * the deal to the save provider before the base save runs.
 */
namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using QUARATOR.Activity.Core.Executor;
    using QUARATOR.Business.Agree;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Client;
    using QUARATOR.Business.Document;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.ErrorManager;
    using QUARATOR.TypeManager;
    using QUARATOR.Unity.Core;
    using Activities = QUARATOR.Documents.DALDAVEL.Applications.Activities;

    /// <summary>
    /// The behaviour of each instance is fixed by the working mode captured in the constructor, and
    /// no member shown changes that mode afterwards.
    /// </summary>
    public class ConversionDealViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
    {
        #region Constructors and Destructors
        public ConversionDealViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            // The cast throws if the activity is of another type. This activity supplies the
            // working mode, the agreement ID and the deal ID and type used below.
            this._activity = (Activities.ConversionDealActivity)activity;
            this.workmode = this._activity.WorkingMode;
            // With these set, OK asks the user to confirm with the question below before the deal
            // is saved.
            this.ConfirmQuestionOnOk = true;
            this.UseStandardUserConfirmFramework = true;
            this.QuestionTitleOnOk = "Сохранить изменения в документе по конверсионной операции?";

            switch (this.workmode)
            {
                case DealViewModelEditMode.NewObject:
                    // AgreeId.Value throws when the activity carries no agreement ID. _agreeId
                    // must be set before _NewDeal runs, because _NewDeal reads the lazy Agree
                    // getter, which looks the agreement up by this ID.
                    this._agreeId = this._activity.AgreeId.Value;
                    this._NewDeal();
                    break;
                case DealViewModelEditMode.EditObject:
                case DealViewModelEditMode.ViewObject:
                    // _LoadDeal fills both Deal and Agree from the activity's deal ID and type,
                    // and it throws if either is missing.
                    this._LoadDeal();
                    break;
                case DealViewModelEditMode.Confirm:
                    this._LoadDeal();
                    // Confirm mode only changes the loaded deal in memory: it sets the Confirmed
                    // state, the operating date and the current user ID. These values reach
                    // storage through VirtOnSave when the deal is saved.
                    this.Deal.ApplicationState = StandartConversionDealState.Confirmed;
                    this.Deal.DateNotaryRegistration = REnvironment.Current.OperDate;
                    this.Deal.OIDC = REnvironment.Current.User.ID;
                    break;
                case DealViewModelEditMode.DeleteObject:
                    this._LoadDeal();
                    // Cancel uses the same stamping as Confirm, with the Deleted state instead.
                    this.Deal.ApplicationState = StandartConversionDealState.Deleted;
                    this.Deal.DateNotaryRegistration = REnvironment.Current.OperDate;
                    this.Deal.OIDC = REnvironment.Current.User.ID;
                    break;
                // No deal is created or loaded in this mode.
                case DealViewModelEditMode.CreateNewAsCopy:
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        ///     Режим работы
        /// </summary>
        private DealViewModelEditMode workmode;

        /// <summary>
        ///     Возвращает признак, указывающий, что включена отладка сцены
        /// </summary>
        public bool IsDebug
        {
            get
            {
                return REnvironment.Current.IsDebug;
            }
        }

        /// <summary>
        ///     Признак доступности редактирования
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return !this.IsReadOnly;
            }
        }

        /// <summary>
        ///     Признак режима просмотра
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // Only Edit, New and CreateNewAsCopy allow editing. View, Confirm and Delete are
                // read-only.
                return !(this.workmode == DealViewModelEditMode.EditObject || this.workmode == DealViewModelEditMode.NewObject
                         || this.workmode == DealViewModelEditMode.CreateNewAsCopy);
            }
        }

        /// <summary>
        ///     Признак режима просмотра комментария
        /// </summary>
        public bool IsReadOnlyComment
        {
            get
            {
                // The comment field stays editable in every mode except View, so Confirm and
                // Delete can still change it.
                return this.workmode == DealViewModelEditMode.ViewObject;
            }
        }

        /// <summary>
        ///     Признак режима просмотра типа операции
        /// </summary>
        public bool IsReadOnlyOpertype
        {
            get
            {
                // The operation type, like the kind of operation below, can only be chosen while a
                // new deal is being created.
                return !(this.workmode == DealViewModelEditMode.NewObject);
            }
        }

        /// <summary>
        ///     Признак режима просмотра вида операции
        /// </summary>
        public bool IsReadOnlyVidOper
        {
            get
            {
                return !(this.workmode == DealViewModelEditMode.NewObject);
            }
        }

        /// <summary>
        ///     Признак режима подтверждения
        /// </summary>
        public bool IsConfirmMode
        {
            get
            {
                // This is true in Confirm mode, and also whenever the loaded deal is already
                // Confirmed, for example a confirmed deal opened in View mode. Deal must be set
                // when this is read.
                return this.workmode == DealViewModelEditMode.Confirm || this.Deal.ApplicationState == StandartConversionDealState.Confirmed;
            }
        }

        /// <summary>
        ///     Признак режима удаления
        /// </summary>
        public bool IsDeleteMode
        {
            get
            {
                return this.workmode == DealViewModelEditMode.DeleteObject || this.Deal.ApplicationState == StandartConversionDealState.Deleted;
            }
        }

        /// <summary>
        ///     Признак режима редактирования
        /// </summary>
        public bool IsEdit
        {
            get
            {
                // Unlike IsReadOnly, this does not count CreateNewAsCopy as an editing mode.
                if (this.workmode == DealViewModelEditMode.NewObject || this.workmode == DealViewModelEditMode.EditObject)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        ///     Признак отсутствия режима редактирования
        /// </summary>
        public bool IsNoEdit
        {
            get
            {
                return !this.IsEdit;
            }
        }

        /// <summary>
        ///     Признак видимости кнопки OK
        /// </summary>
        public Visibility IsOkVisibility
        {
            get
            {
                Visibility ret = Visibility.Collapsed;
                // IsNewObject comes from the base class. OK is shown in New and Edit modes, or
                // whenever the base reports a new object.
                if (this.IsEdit || this.IsNewObject)
                {
                    ret = Visibility.Visible;
                }

                return ret;
            }
        }

        /// <summary>
        ///     Признак видимости кнопки "Отменить"
        /// </summary>
        public Visibility IsDeleteVisibility
        {
            get
            {
                Visibility ret = Visibility.Collapsed;
                // The cancel button appears only in Delete mode, whatever state the deal is in.
                if (this.workmode == DealViewModelEditMode.DeleteObject)
                {
                    ret = Visibility.Visible;
                }

                return ret;
            }
        }

        /// <summary>
        ///     Признак видимости кнопки "Подтвердить"
        /// </summary>
        public Visibility IsConfirmVisibility
        {
            get
            {
                Visibility ret = Visibility.Collapsed;
                // The confirm button appears only in Confirm mode, even when the deal is already
                // Confirmed.
                if (this.workmode == DealViewModelEditMode.Confirm)
                {
                    ret = Visibility.Visible;
                }
                return ret;
            }
        }

        #endregion

        #region Agree

        /// <summary>
        ///     Идентификатор договора
        /// </summary>
        private decimal _agreeId;

        private RBaseAgree _agree;

        /// <summary>
        ///     Объект реализующий интерфейс IBaseAgree
        /// </summary>
        public RBaseAgree Agree
        {
            get
            {
                // The agreement is loaded from _agreeId on first read and then cached. In the load
                // modes, _LoadDeal assigns it through the setter before any read.
                if (this._agree == null)
                {
                    this._agree = RBusinessObjectFactory.Current.GetObject<RBaseAgree>(this._agreeId);
                }

                return this._agree;
            }

            set
            {
                this._agree = value;
                // AgreeNumDate is notified as well, because its text is built from the agreement.
                this.NotifyPropertyChanged(() => this.Agree);
                this.NotifyPropertyChanged(() => this.AgreeNumDate);
            }
        }

        public string AgreeNumDate
        {
            get
            {
                var ret = string.Empty;

                if (this.Agree != null)
                {
                    // The text is the agreement name and its subscription date in the culture's
                    // short date pattern. It is an empty string when there is no agreement.
                    ret = string.Format("{0} от {1:d}", this.Agree.Name, this.Agree.AgreeSubscriptionDate);
                }

                return ret;
            }
        }

        #endregion

        #region Deal

        /// <summary>
        ///     Заявление на конверсионную операцию
        /// </summary>
        private RConversionDeal _deal;

        /// <summary>
        ///     Заявление на конверсионную операцию
        /// </summary>
        public RConversionDeal Deal
        {
            get
            {
                return this._deal;
            }

            set
            {
                // The comparison is by reference, so assigning the same deal again does nothing.
                // Otherwise the handler moves from the old deal to the new one, so only the
                // current deal is listened to.
                if (this._deal != value)
                {
                    if (this._deal != null)
                    {
                        this._deal.PropertyChanged -= this._deal_PropertyChanged;
                    }

                    this._deal = value;

                    if (this._deal != null)
                    {
                        this._deal.PropertyChanged += this._deal_PropertyChanged;
                    }

                    this.NotifyPropertyChanged(() => this.Deal);
                }
            }
        }

        private void _deal_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        #endregion

        #region Dealer

        /// <summary>
        /// Выбранный уполномоченный
        /// </summary>
        private RDealer _dealer;

        /// <summary>
        /// Выбранный уполномоченный
        /// </summary>
        public RDealer Dealer
        {
            get
            {
                if (this._dealer == null)
                {
                    // When there is no deal or no CLID, the result is null and nothing is cached,
                    // so the next read tries again.
                    if (this.Deal == null || !this.Deal.CLID.HasValue)
                    {
                        this._dealer = null;
                    }
                    else
                    {
                        // First throws if CLID points to no dealer of the agreement.
                        this._dealer = this.Dealers.First(d => d.ID == this.Deal.CLID.Value);
                    }
                }

                return this._dealer;
            }

            set
            {
                if (this._dealer != value)
                {
                    // The setter keeps Deal.CLID in step with the selection, clearing it for null.
                    // It raises no property-changed notification for Dealer itself.
                    this._dealer = value;

                    if (this.Deal != null)
                    {
                        if (this._dealer == null)
                        {
                            this.Deal.CLID = null;
                        }
                        else
                        {
                            this.Deal.CLID = this._dealer.ID;
                        }
                    }
                }
            }
        }

        #endregion

        #region ConfirmedUser

        /// <summary>
        /// Сотрудник проставивший признак подтверждения
        /// </summary>
        private RUser _ConfirmedUser;

        /// <summary>
        /// Сотрудник проставивший признак подтверждения
        /// </summary>
        public RUser ConfirmedUser
        {
            get
            {
                // The result is null while the deal has no confirming user ID. The cached user is
                // reloaded whenever OIDC no longer matches it, for example after Confirm mode
                // stamps the current user.
                if (!this.Deal.OIDC.HasValue)
                {
                    return null;
                }
                else if (this._ConfirmedUser == null || this._ConfirmedUser.ID != this.Deal.OIDC.Value)
                {
                    this._ConfirmedUser = RBusinessObjectFactory.Current.CreateObject<RUser>(this.Deal.OIDC.Value);
                }

                return this._ConfirmedUser;
            }
        }

        #endregion

        #region DOBR & OperList

        /// <summary>
        /// Базовый метатип для "Заявления на конверсионную операцию"
        /// </summary>
        private static IType _baseDealMeta;

        /// <summary>
        /// Базовый метатип для заявления на конверсионную операцию
        /// </summary>
        public static IType BaseDealMeta
        {
            get
            {
                // The field is static, so the metadata type is looked up once and shared by every
                // instance of this view model.
                if (_baseDealMeta == null)
                {
                    _baseDealMeta = RTypePull.GetMetadataType(RObjectStandardTypes.BaseConversionDeal);
                }
                return _baseDealMeta;
            }
        }

        /// <summary>
        /// Идентификатор выбранной вид операции
        /// </summary>
        public decimal OperTypeID
        {
            get
            {
                // -1 means that no operation type is set, either because there is no deal or
                // because DOBR is empty. OperType maps -1 to the list entry whose value is -1.
                decimal ret = -1;
                if (this.Deal != null && this.Deal.DOBR.HasValue)
                {
                    ret = this.Deal.DOBR.Value;
                }
                return ret;
            }

            set
            {
                if (this.Deal == null)
                {
                    return;
                }
                // The value is written unconditionally, and both the ID and the selected item are
                // notified so that bound controls refresh.
                this.Deal.DOBR = value;
                this.NotifyPropertyChanged(() => this.OperTypeID);
                this.NotifyPropertyChanged(() => this.OperType);
            }
        }

        /// <summary>
        /// Список доступных вид операций
        /// </summary>
        public List<QUARATOR.Core.INamedValue> OperTypeList
        {
            get
            {
                // The list is rebuilt on every read from the possible values of the OperType
                // attribute of the base metadata. The cast requires that attribute to implement
                // IHavePossibleValues.
                IAttribute _attr = ConversionDealViewModel.BaseDealMeta.AllAttributes.FindByAnyName("OperType");
                QUARATOR.Core.INamedValueCollection lst = ((IHavePossibleValues)_attr).GetPossibleValues(null);
                return lst.ToList();
            }
        }

        /// <summary>
        /// Выбранный вид операции
        /// </summary>
        public QUARATOR.Core.INamedValue OperType
        {
            get
            {
                // When DOBR matches no entry, the getter falls back to the entry with value -1.
                // First throws if the list has no such entry.
                var ret = this.OperTypeList.FirstOrDefault(itm => (decimal)itm.Value == this.OperTypeID);
                if (ret == null)
                {
                    ret = this.OperTypeList.First(itm => (decimal)itm.Value == -1);
                }
                return ret;
            }

            set
            {
                if (value == null)
                {
                    // Clearing the selection stores -1 in DOBR through the OperTypeID setter.
                    this.OperTypeID = -1;
                    return;
                }

                decimal id = (decimal)value.Value;
                this.OperTypeID = id;
            }
        }

        #endregion

        #region VidOper & OperList

        /// <summary>
        /// Идентификатор выбранного вида операции
        /// </summary>
        public long VidOperID
        {
            get
            {
                long ret = -1;
                if (this.Deal != null)
                {
                    // The deal's own TypeID doubles as the chosen kind of operation. -1 is
                    // returned only when there is no deal.
                    ret = this.Deal.TypeID;
                }
                return ret;
            }

            set
            {
                if (this.Deal == null)
                {
                    return;
                }

                // Only a real change is written. The setter then notifies the ID, the selected
                // item and the deal's SpecialAttributes, so bindings that depend on the type
                // refresh.
                if (this.Deal.TypeID != value)
                {
                    this.Deal.TypeID = value;
                    this.NotifyPropertyChanged(() => this.VidOperID);
                    this.NotifyPropertyChanged(() => this.VidOper);
                    this.Deal.RaisePropertyChanged(() => this.Deal.SpecialAttributes);
                }
            }
        }

        /// <summary>
        /// Выбранный вид операции
        /// </summary>
        public QUARATOR.Core.INamedValue VidOper
        {
            get
            {
                // First throws when VidOperID matches no entry in VidOperList.
                return this.VidOperList.First(itm => Convert.ToInt64(itm.Value) == this.VidOperID);
            }

            set
            {
                if (value == null)
                {
                    // A null selection stores -1 as the deal's TypeID, through the same change
                    // check.
                    this.VidOperID = -1;
                    return;
                }
                if (Convert.ToInt64(value.Value) != this.VidOperID)
                {
                    this.VidOperID = Convert.ToInt64(value.Value);
                }
            }
        }

        /// <summary>
        /// Статический список "Вид операции" в соотвествии с метадатой
        /// </summary>
        private List<QUARATOR.Core.INamedValue> _vidOperList;

        /// <summary>
        /// Список видов операции для выбоора пользователем
        /// </summary>
        public List<QUARATOR.Core.INamedValue> VidOperList
        {
            get
            {
                if (this._vidOperList == null)
                {
                    var res = new List<QUARATOR.Core.INamedValue>();
                    // The list is built once per instance from the child types of the base
                    // metadata, ordered by ID. Each entry pairs a type ID with its name.
                    foreach (IMetadataType itm in ConversionDealViewModel.BaseDealMeta.AllChildrenTypes.OrderBy(itm => itm.ID))
                    {
                        // The base type itself is skipped, so only its child types can be picked.
                        // The enum is converted through int to long to compare with the metadata
                        // ID.
                        if (itm.ID != (long)(int)RObjectStandardTypes.BaseConversionDeal)
                        {
                            var item = new QUARATOR.Core.NamedValue(itm.ID, itm.Name);
                            res.Add(item);
                        }
                    }
                    this._vidOperList = res;
                }

                return this._vidOperList;
            }
        }
        #endregion

        #region Dealers

        /// <summary>
        /// Уполномоченные юр лица
        /// </summary>
        private ROwnerDealerCollection _dealers;

        /// <summary>
        /// Уполномоченные юр лица
        /// </summary>
        public ROwnerDealerCollection Dealers
        {
            get
            {
                if (this._dealers == null)
                {
                    // Built once from the agreement's dealers; the first one is selected only when
                    // the deal has no CLID yet.
                    this._dealers = new ROwnerDealerCollection(this.Agree);

                    if (this._dealers.Count > 0 && (this.Deal == null || !this.Deal.CLID.HasValue))
                    {
                        // Assigning through the Dealer setter also writes the first dealer's ID
                        // into Deal.CLID when a deal exists.
                        this.Dealer = this._dealers[0];
                    }
                }

                return this._dealers;
            }
        }
        #endregion

        #region ViewDealerCommand

        /// <summary>
        /// Команда просмотра полномочий уполномоченного
        /// </summary>
        public ICommand ViewDealerCommand
        {
            get
            {
                // Every read creates a new command object, unlike RemoveRouteCommand, which is
                // cached.
                return new RDelegateCommand(() => this.ViewDealerExecute(), () => this.ViewDealerCanExecute());
            }
        }

        private bool ViewDealerCanExecute()
        {
            // Reading Dealer can trigger the lazy load of the agreement and its dealers.
            return this.Deal != null && this.Dealer != null;
        }

        private void ViewDealerExecute()
        {
            // This starts the dealer-authority operation with a single draft document, whose
            // primary object is the selected dealer, and an empty parameter list.
            ITypicalOperation operation = RTypicalOperation.GetOperation(TypicalOperationSystemName.DEALERSEAUTHORITY);
            System.Collections.Generic.ICollection<QUARATOR.Business.BankOperation.IDraftOperationDocument> docs = new System.Collections.Generic.List<QUARATOR.Business.BankOperation.IDraftOperationDocument>();
            QUARATOR.Business.BankOperation.IDraftOperationDocument draft = ServiceLocator.Instance.Resolve<QUARATOR.Business.BankOperation.IDraftOperationDocument>();
            draft.PrimaryObjectID = this.Dealer.ID;
            draft.PrimaryObjectBaseTypeID = this.Dealer.TypeID;
            docs.Add(draft);

            QUARATOR.Core.RNamedNullableValueListBase parameters = new QUARATOR.Core.RNamedNullableValueList();

            QUARATOR.Core.OperationEngine.IOperationEngineHelper helper = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<QUARATOR.Core.OperationEngine.IOperationEngineHelper>();
            helper.StartBankOperation(operation.ID, docs, parameters);
        }
        #endregion

        #region Methods
        protected override void VirtOnSave(QUARATOR.Common.IRSaveProvider provider, object commandParam)
        {
            // The deal is written to the provider first, and the base class then performs its own
            // save steps with the same provider.
            this.Deal.Save(provider);
            base.VirtOnSave(provider, commandParam);
        }

        protected override void OnOkCommand(object param)
        {
            base.OnOkCommand(param);
        }

        protected override bool OnCanOkCommand(object param)
        {
            return false;
        }

        protected override void OnInitialize()
        {
            // The flag is set again right before base initialisation, which runs after the
            // constructor.
            this.UseStandardUserConfirmFramework = true;

            try
            {
                base.OnInitialize();
            }
            catch (RGeneralException gex)
            {
                // If base initialisation fails, the errors are shown to the user, copied into the
                // script state's error list, and the activity is terminated instead of the
                // exception propagating.
                this.ShowErrors(gex.ErrorCollection);
                this.ScriptState.ErrorCollection.AddRange(gex.ErrorCollection);
                this.Activity.Terminate();
            }
        }

        protected override void OnClose()
        {
            // Errors left from validation are cleared before the base class closes the form.
            this.ErrorCollection.Clear();            
            base.OnClose();
        }

        protected override void OnValidate()
        {
            // Earlier errors are cleared first, so that only the errors found in this validation
            // pass remain.
            this.ClearErrors();

            base.OnValidate();
        }
        #endregion

        #region Command

        private void AddRoute()
        {
        }

        private bool CanAddRoute()
        {
            return false;
        }

        private void RemoveRoute()
        {
        }

        private bool CanRemoveRoute()
        {
            // Removal is allowed only in New and Edit modes.
            return this.IsEdit;
        }

        private ICommand _RemoveRouteCommand;

        public ICommand RemoveRouteCommand
        {
            get
            {
                if (this._RemoveRouteCommand == null)
                {
                    // The command is created on first read and then reused.
                    this._RemoveRouteCommand = new RDelegateCommand(() => this.RemoveRoute(), () => this.CanRemoveRoute());
                }
                return this._RemoveRouteCommand;
            }
        }
        #endregion

        /// <summary>
        ///     Создать новое заявление на конверсионную операцию
        /// </summary>
        private void _NewDeal()
        {
            // This builds a deal that is not yet saved. TypeID is set to a fixed child type, and
            // StartDate is the operating date.
            this.Deal = new RConversionDeal();
            this.Deal.TypeID = 1095L;
            this.Deal.New = true;
            this.Deal.StartDate = REnvironment.Current.OperDate;
            this.Deal.Agreement = this.Agree;
            // StartDate must be set first, because the number is generated from that date.
            this.Deal.GenerateNumber(this.Deal.StartDate.Value);
            // The "as" cast leaves Owner null when the agreement's owner is not an RLegal.
            this.Deal.Owner = this.Agree.Owner as QUARATOR.Business.Legal.RLegal;
            // DOBR starts at 0 and the state at New, and OIDS records the current user.
            this.Deal.DOBR = 0;
            this.Deal.ApplicationState = StandartConversionDealState.New;
            this.Deal.OIDS = REnvironment.Current.User.ID;
        }

        private readonly Activities.ConversionDealActivity _activity;

        /// <summary>
        ///     Загрузить заявление документ по сделке конвертации.
        /// </summary>
        private void _LoadDeal()
        {
            // Both the deal ID and its type are required, and either one missing throws
            // RGeneralException.
            if (!this._activity.DealId.HasValue || !this._activity.DealTypeId.HasValue)
            {
                throw new RGeneralException("Не задан ИД или Тип сделки по конверсионной операции.");
            }

            // The deal is fetched by ID and type, and the loaded object must be an RConversionDeal
            // for the next line to work.
            this.Deal = RBusinessObjectFactory.Current.GetObject(this._activity.DealId.Value, (long)this._activity.DealTypeId.Value) as RConversionDeal;
            // Agree is taken from the deal's own agreement, so _agreeId is not used in the load
            // modes.
            this.Agree = this.Deal.Agreement as RBaseAgree;
        }
    }
}
