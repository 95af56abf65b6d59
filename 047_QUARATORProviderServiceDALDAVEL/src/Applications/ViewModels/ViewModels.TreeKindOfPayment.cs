using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Text.RegularExpressions;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.PresentationCore;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.ViewModel.Core;
using System.Windows.Controls;
using System.Windows.Threading;

using QUARATOR.ProviderService.DALDAVEL.Applications.Activities;
using QUARATOR.Business.Core;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.Payment;
using QUARATOR.Business.BankTopology;
using QUARATOR.PresentationCore.RViewModelResources;
using QUARATOR.Business.Agree.LegalAgree;


namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления конструктора дерева видов платежей агента
    /// </summary>
    public class TreeKindOfPaymentViewModel : ContextMenuViewModel
    {
        #region Поля

        /// <summary>
        /// Список видов платежей участника платежной системы
        /// </summary>
        private ObservableCollection<RActionedKindOfPayment> m_ListKindOfPayment;
        /// <summary>
        /// Дерево агентов
        /// </summary>
        private RActionedPointOfServiceMenu m_PointOfServiceMenu;
        /// <summary>
        /// Текущий агент
        /// </summary>
        private RActionedPointOfServiceItem m_CurrentAgent;
        /// <summary>
        /// Текущий вид платежа
        /// </summary>
        private RActionedKindOfPayment m_CurrentKindOfPayment;
        /// <summary>
        /// Текущее меню
        /// </summary>
        private RActionedKindOfPaymentMenu m_CurrentMenu;
        /// <summary>
        /// Текущий элемент меню
        /// </summary>
        private RActionedKindOfPaymentMenuItem m_CurrentMenuItem;
        /// <summary>
        /// Признак формы поиска в основном дереве(true) или в дереве агентов(false)
        /// </summary>
        private bool m_MainFormRange = true;
        /// <summary>
        /// Панель, которая в данный момент отображается в основном окне
        /// </summary>
        private int m_MenuElementRedactFormVisIndex = -1;
        /// <summary>
        /// Коллекция найденных элементов основного дерева
        /// </summary>
        private RObservableCollection<RBaseVisualViewModelTreeItem> m_FindCollectionMainTree;
        /// <summary>
        /// Коллекция найденных элементов дерева агентов
        /// </summary>
        private RObservableCollection<RBaseVisualViewModelTreeItem> m_FindCollectionAgentTree;
        /// <summary>
        /// Признак текущей формы (true - вторая, false - главная)
        /// </summary>
        private bool m_SecondFormRange = false;
        /// <summary>
        /// Идентификатор меню, созднного во внешней системе
        /// </summary>
        private decimal m_menuId;
        /// <summary>
        /// Тип меню, созданного во внешней системе
        /// </summary>
        private long m_menuTypeId;
        /// <summary>
        /// Признак режима удаления элемента дерева(true - показать кнопку "Удалить элемент"), иначе false
        /// </summary>
        private bool m_DeleteMode;
        /// <summary>
        /// Признак режима "Сохранить как.."
        /// </summary>
        private bool m_IsSaveAsCopyMode;
        /// <summary>
        /// Коллекция незаполненных ключей ПЗВ текущего элемента дерева
        /// </summary>
        private CYDALIXCollection m_PossibleValuesNotFilled;
        /// <summary>
        /// Признак, указывающий, что итем дерева развёрнут (для перехвата F5)
        /// </summary>
        private bool m_IsExpanded;
        /// <summary>
        /// Признак, указывающий, что итем дерева выделен (для перехвата F5)
        /// </summary>
        private bool m_IsSelected;
        /// <summary>
        /// Текущая внешняя система, на которую распространяется действие меню
        /// </summary>
        private RExternalSystem m_CurrentExternalSystem;
        /// <summary>
        /// Признак того, что текущее меню в данный момент отображается для агентов топологии
        /// </summary>
        private bool m_IsTopologyAgentMenu = false;
        /// <summary>
        /// Тип рабочего режима
        /// </summary>
        private decimal m_DecWorkMode;
        /// <summary>
        /// эта переменная следит за тем, были ли подгружены иконки
        /// иконки подгружаться должны только один раз за жизнь активности
        /// </summary>
        private ObservableCollection<Image> m_ImagesPull;
        /// <summary>
        /// Переменная, что бы понимать, что мы переходим к форме добавления, а не перешли уже
        /// </summary>
        private bool m_IsAddCommandExecuted = false;

        #endregion

        #region Конструктор

        /// <summary>
        /// Создаёт модель представления по параметрам активности
        /// </summary>
        /// <param name="activity">Активность конструктора дерева</param>
        public TreeKindOfPaymentViewModel(IActivity activity)
            : base(activity)
        {
            IsLongAction = true;

            TreeKindOfPaymentActivity treeActivity = Activity as TreeKindOfPaymentActivity;

            // A missing identifier, work mode or menu type becomes -1. A work mode of -1 matches
            // none of the IsCreate, IsUpdate, IsDelete or IsCreateAsCopy flags.
            m_menuId = (treeActivity.IdMenu == null || !treeActivity.IdMenu.Value.HasValue)
                ? new decimal(-1) : treeActivity.IdMenu.Value.Value;
            m_DecWorkMode = (treeActivity.WorkMode == null || !treeActivity.WorkMode.Value.HasValue)
                ? new decimal(-1) : treeActivity.WorkMode.Value.Value;
            m_menuTypeId = (long)((treeActivity.TypeIdMenu == null || !treeActivity.TypeIdMenu.Value.HasValue)
                ? new decimal(-1) : treeActivity.TypeIdMenu.Value.Value);

            // Every menu type except 216 counts as a topology agent menu. Type 216 is the
            // external-system menu that saveMenu requires an external system for.
            IsTopologyAgentMenu = treeActivity.Menu.TypeID != 216;

            // The constructor sets m_menuId, m_menuTypeId and IsTopologyAgentMenu before this
            // call, because the lazy CurrentMenu getter builds the menu from them.
            Initialize();

            IsLongAction = false;
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Текущий вид платежа
        /// </summary>
        public RActionedKindOfPayment CurrentKindOfPayment
        {
            get { return m_CurrentKindOfPayment; }
            set
            {
                m_CurrentKindOfPayment = value;
                RaisePropertyChanged<RActionedKindOfPayment>(() => CurrentKindOfPayment);
            }
        }

        /// <summary>
        /// Текущий агент
        /// </summary>
        public RActionedPointOfServiceItem CurrentAgent
        {
            get { return m_CurrentAgent; }
            set
            {
                // The old item is deselected and the new one is selected, with its parents
                // expanded, before the payment list is rebuilt for it.
                m_CurrentAgent = validateNotificationCurrentElement(m_CurrentAgent, value) as RActionedPointOfServiceItem;
                showPayments();
                RaisePropertyChanged<RActionedPointOfServiceItem>(() => CurrentAgent);
            }
        }

        /// <summary>
        /// Текущий элемент меню
        /// </summary>
        public RActionedKindOfPaymentMenuItem CurrentMenuItem
        {
            get
            {
                return m_CurrentMenuItem;
            }
            set
            {
                m_CurrentMenuItem = validateNotificationCurrentElement(m_CurrentMenuItem, value) as RActionedKindOfPaymentMenuItem;
                IsCurrentMenuItemChoosed = true;
                RaisePropertyChanged<RActionedKindOfPaymentMenuItem>(() => CurrentMenuItem);
            }
        }

        /// <summary>
        /// Дерево агентов
        /// </summary>
        public RActionedPointOfServiceMenu PointOfServiceMenu
        {
            get
            {
                if (m_PointOfServiceMenu == null)
                {
                    m_PointOfServiceMenu = new RActionedPointOfServiceMenu(null);
                }
                return m_PointOfServiceMenu;
            }
            set
            {
                m_PointOfServiceMenu = value;
                RaisePropertyChanged<RActionedPointOfServiceMenu>(() => PointOfServiceMenu);
            }
        }

        /// <summary>
        /// Список видов платежей участника платежной системы
        /// </summary>
        public ObservableCollection<RActionedKindOfPayment> ListKindOfPayment
        {
            get
            {
                return m_ListKindOfPayment;
            }
            set
            {
                m_ListKindOfPayment = value;
                RaisePropertyChanged<ObservableCollection<RActionedKindOfPayment>>(() => ListKindOfPayment);
            }
        }

        /// <summary>
        /// Текущее меню
        /// </summary>
        public RActionedKindOfPaymentMenu CurrentMenu
        {
            get
            {
                if (m_CurrentMenu == null)
                {
                    // The menu is created lazily from the identifier, type and topology flag that
                    // the constructor read. Changing those fields after the first access has no
                    // effect on the menu.
                    m_CurrentMenu = new RActionedKindOfPaymentMenu(m_menuId, null, m_menuTypeId, m_IsTopologyAgentMenu);
                }
                return m_CurrentMenu;
            }
            set
            {
                m_CurrentMenu = value;
                RaisePropertyChanged<RActionedKindOfPaymentMenu>(() => CurrentMenu);
            }
        }

        /// <summary>
        /// Коллекция найденных элементов дерева агентов для подсвечивания
        /// </summary>
        public RObservableCollection<RBaseVisualViewModelTreeItem> FindCollectionAgentTree
        {
            get
            {
                return m_FindCollectionAgentTree;
            }
            set
            {
                m_FindCollectionAgentTree = value;
                RaisePropertyChanged<RObservableCollection<RBaseVisualViewModelTreeItem>>(() => FindCollectionAgentTree);
            }
        }

        /// <summary>
        /// Коллекция найденных элементов основного дерева для подсвечивания
        /// </summary>
        public RObservableCollection<RBaseVisualViewModelTreeItem> FindCollectionMainTree
        {
            get
            {
                return m_FindCollectionMainTree;
            }
            set
            {
                m_FindCollectionMainTree = value;
                RaisePropertyChanged<RObservableCollection<RBaseVisualViewModelTreeItem>>(() => FindCollectionMainTree);
            }
        }

        /// <summary>
        /// коллекция иконок
        /// </summary>
        public ObservableCollection<Image> ImagesPull
        {
            get
            {
                if (m_ImagesPull == null)
                {   
                    // The icon list is loaded only once per instance. An empty Image is placed at
                    // index 0 so that position means "no icon". The setter does nothing.
                    m_ImagesPull = RResourceDictionary.GetImagesList();
                    m_ImagesPull.Insert(0, new Image());
                }
                return m_ImagesPull;
            }
            set { }
        }

        /// <summary>
        /// Признак формы поиска в основном дереве(true) или в дереве агентов(false)
        /// </summary>
        public bool MainFormRange
        {
            get
            {
                return m_MainFormRange;
            }
            set
            {
                m_MainFormRange = value;
                RaisePropertyChanged<bool>(() => MainFormRange);
            }
        }

        /// <summary>
        /// Признак текущей формы (true - вторая, false - главная)
        /// </summary>
        public bool SecondFormRange
        {
            get
            {
                return m_SecondFormRange;
            }
            set
            {
                m_SecondFormRange = value;
                RaisePropertyChanged<bool>(() => SecondFormRange);
            }
        }

        /// <summary>
        /// Панель, которая в данный момент отображается в основном окне
        /// </summary>
        public int MenuElementRedactFormVisIndex
        {
            get
            {
                return m_MenuElementRedactFormVisIndex;
            }
            set
            {
                m_MenuElementRedactFormVisIndex = value;
                RaisePropertyChanged<int>(() => MenuElementRedactFormVisIndex);
            }
        }

        /// <summary>
        /// Флаг рабочего статуса "Создание"
        /// </summary>
        public bool IsCreateMode
        {
            get { return m_DecWorkMode == new decimal(0); }
        }

        /// <summary>
        /// Флаг рабочего статуса "Обновление"
        /// </summary>
        public bool IsUpdateMode
        {
            get { return m_DecWorkMode == new decimal(1); }
        }

        /// <summary>
        /// Флаг рабочего статуса "Удаление"
        /// </summary>
        public bool IsDeleteMode
        {
            get { return m_DecWorkMode == new decimal(2); }
        }

        /// <summary>
        /// Флаг рабочего статуса "Создание копии"
        /// </summary>
        public bool IsCreateAsCopyMode
        {
            get { return m_DecWorkMode == new decimal(3); }
        }

        /// <summary>
        /// Свойство-флаг, указывающий, что текущий элемент меню выбран(нажата кнопка)
        /// </summary>
        public bool IsCurrentMenuItemChoosed
        {
            // This property is derived from the current item; its setter only raises change
            // notification, whatever value is passed.
            get { return m_CurrentMenuItem != null; }
            set
            {
                RaisePropertyChanged<bool>(() => IsCurrentMenuItemChoosed);
            }
        }

        /// <summary>
        /// Флаг типа меню - для топологии или нет
        /// </summary>
        public bool IsTopologyAgentMenu
        {
            get { return m_IsTopologyAgentMenu; }
            set
            {
                m_IsTopologyAgentMenu = value;
                RaisePropertyChanged<bool>(() => IsTopologyAgentMenu);
            }
        }

        /// <summary>
        /// Текущая внешняя система, на которую распространяется действие меню
        /// </summary>
        public RExternalSystem CurrentExternalSystem
        {
            get
            {
                // The binding is resolved once and cached; after that, setting the property is the
                // only way to change it. The menu can be either side of a type-181 link, so both
                // Member and Owner are checked.
                if (m_CurrentExternalSystem == null && ExternalSystemsList != null && ExternalSystemsList.Count > 0)
                {
                    decimal extId = -1;

                    IObjectLinkCollection OLC = CurrentMenu.Menu.ObjectLinkCollection;
                    if (OLC != null && OLC.Count > 0)
                    {
                        IObjectLink Link = OLC.FirstOrDefault
                            (
                                cur => cur.TypicalLink.ID == 181 && cur.Member.ID == CurrentMenu.Menu.ID &&
                                        cur.Member.TypeID == CurrentMenu.Menu.TypeID
                            );

                        if (Link == null) Link = OLC.FirstOrDefault
                            (
                                cur => cur.TypicalLink.ID == 181 && cur.Owner.ID == CurrentMenu.Menu.ID &&
                                        cur.Owner.TypeID == CurrentMenu.Menu.TypeID
                            );

                        if (Link != null)
                        {
                            RObjectLink RLink = Link as RObjectLink;
                            // Whichever end of the link is not this menu is taken as the external
                            // system.
                            IObject idExtSys =
                                (RLink.Owner.ID != CurrentMenu.Menu.ID || RLink.Owner.TypeID != CurrentMenu.Menu.TypeID) ?
                                RLink.Owner : RLink.Member;
                            extId = idExtSys.ID;
                        }
                    }

                    // When no link is found, an empty RExternalSystem with ID 0 is used instead of
                    // null, and saveMenu rejects that placeholder for type 216. A linked ID that
                    // is missing from the available list gives null.
                    m_CurrentExternalSystem = (extId > 0) ? (RExternalSystem)ExternalSystemsList.FirstOrDefault(cur => cur.ID == extId)
                                                            : new RExternalSystem();
                }
                return m_CurrentExternalSystem;
            }
            set
            {
                m_CurrentExternalSystem = value;
                RaisePropertyChanged<RExternalSystem>(() => CurrentExternalSystem);
            }
        }

        /// <summary>
        /// Коллекция доступных внешних систем (если внешняя система занята другим меню, она не будет в списке)
        /// </summary>
        public RExternalSystemCollection ExternalSystemsList
        {
            get 
            {
                IOrderedEnumerable<IExternalSystem> esList = RExternalSystemCollectionPull.ExternalSystems.OrderBy(cur => cur.Name);
                RExternalSystemCollection RlistExS = new RExternalSystemCollection();
                foreach (RExternalSystem extsys in esList)
                {
                    // In create and copy modes, systems already linked to another menu are hidden.
                    // In all other modes, every system is listed, including ones linked elsewhere.
                    if(LinkedExternalSystems.FirstOrDefault(cur => cur.ID == extsys.ID) == null || 
                        (!IsCreateMode && !IsCreateAsCopyMode)) RlistExS.Add(extsys);
                }

                return RlistExS; 
            }
        }

        /// <summary>
        /// Внешние системы, на которые распространяется настоящее меню
        /// </summary>
        public IEnumerable<IExternalSystem> LinkedExternalSystems
        {
            get
            {
                // This covers systems that have a type-181 link to a different menu. In copy mode
                // the current menu's own link also counts, because the copy is a new menu.
                IEnumerable<IExternalSystem> extsysList = RExternalSystemCollectionPull.ExternalSystems
                                                    .Where(cur => cur.ObjectLinkCollection
                                                            .Any(
                                                                pe => pe.TypicalLink.ID == 181 &&
                                                                    (pe.Member.ID != CurrentMenu.Menu.ID || pe.Member.TypeID != CurrentMenu.Menu.TypeID || IsCreateAsCopyMode) &&
                                                                    (pe.Owner.ID != CurrentMenu.Menu.ID || pe.Owner.TypeID != CurrentMenu.Menu.TypeID || IsCreateAsCopyMode)
                                                                )
                                                        );

                return extsysList;
            }
        }

        /// <summary>
        /// Свойство-флаг, указывающий, что в данный момент создается связь для внешнего меню
        /// </summary>
        public bool IsCreatedNewMenuForExtSystem
        {
            // Only non-topology menus that are being created or copied get a new external-system
            // link after saving.
            get { return !m_IsTopologyAgentMenu && (IsCreateMode || IsCreateAsCopyMode); }
        }

        /// <summary>
        /// Основное ли это дерево, или это дерево на добавление видов платежа
        /// </summary>
        public bool IsMainMenu
        {
            get { return (m_CurrentMenu.Menu.TypeID == 213); }
        }

        public bool IsReportMenu
        {
            get { return (m_CurrentMenu.Menu.TypeID == 212); }
        }

        public bool IsNotReportMenu
        {
            get { return !(m_CurrentMenu.Menu.TypeID == 212); }
        }

        public List<string> ReportGroupsList
        {
            get;
            set;
        }

        public string CurrentReportGroup
        {
            get;
            set;
        }

        public List<QUARATOR.TypeManager.Report.cutReport> ReportsList
        {
            get;
            set;
        }
        
        public QUARATOR.TypeManager.Report.cutReport CurrentReport
        {
            get;
            set;
        }

        /// <summary>
        /// Обработка выбора оп. из списка операций в InfoPanel БАГ объекта
        /// </summary>
        public ICommand ChooseTypicalOperationCommand { get; set; }

        public ICommand ChangeToNullTypicalOperationCommand { get; set; }

        public bool HasCurrentItemNoChildren
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Коллекция незаполненных ключей ПЗВ текущего элемента дерева
        /// </summary>
        public CYDALIXCollection PossibleValuesNotFilled
        {
            get
            {
                return m_PossibleValuesNotFilled;
            }
            set
            {
                m_PossibleValuesNotFilled = value;
                RaisePropertyChanged<CYDALIXCollection>(() => PossibleValuesNotFilled);
            }
        }

        /// <summary>
        /// Признак, указывающий, что итем дерева развёрнут (для перехвата F5)
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return m_IsExpanded;
            }
            set
            {
                m_IsExpanded = value;
               RaisePropertyChanged<bool>(() => IsExpanded);
            }
        }

        /// <summary>
        /// Признак, указывающий, что итем дерева выделен (для перехвата F5)
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return m_IsSelected;
            }
            set
            {
                m_IsSelected = value;
                RaisePropertyChanged<bool>(() => IsSelected);
            }
        }

        #endregion

        #region Команды

        /// <summary>
        /// Команда, которая запускает поиск в дереве агентов
        /// </summary>
        public ICommand FindElementsOnAgentTreeCommand
        {
            get
            {
                return new RDelegateCommand(param =>
                {
                    FindElementsOnAgentTree(param);
                }
                );
            }
        }

        /// <summary>
        /// Команда, которая запускает поиск в дерева процессов
        /// </summary>
        public ICommand FindElementsOnMainTreeCommand
        {
            get
            {
                return new RDelegateCommand(param =>
                {
                    FindElementsOnMainTree(param);
                }
                );
            }
        }

        /// <summary>
        /// Команда, которая делает видимым форму редактирования элемента дерева
        /// </summary>
        public ICommand ShowHiddenRedactFormCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    ShowHiddenRedactForm();
                }
                );
            }
        }

        /// <summary>
        /// Команда, которая делает видимым форму редактирования дерева, скрывая при
        /// этом форму редактирования элементов
        /// </summary>
        public ICommand ShowHiddenRedactMainFormCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    ShowHiddenMainForm();
                }
                );
            }
        }

        /// <summary>
        /// Команда, которая закрывает форму без сохранения
        /// </summary>
        public ICommand СloseFormCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    closeForm();
                }
                );
            }
        }

        /// <summary>
        /// Команда, которая делает видимым форму редактирования дерева, скрывая при
        /// этом форму редактирования элементов
        /// </summary>
        public ICommand ShowHiddenRedactMainFormWithDeleteMenuItemCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    ShowHiddenRedactMainFormWithDeleteMenuItem();
                }
                );
            }
        }

        /// <summary>
        /// Команда, которая добавляет в текущую коллекцию новый элемент
        /// </summary>
        public ICommand AddElementCommand
        {
            get
            {
                return new RDelegateCommand(curItem =>
                {
                    addNewElement(curItem);
                }
                );
            }
        }

        /// <summary>
        /// Команда, которая добавляет в текущую коллекцию новый разделитель
        /// </summary>
        public ICommand AddSeparatorElementCommand
        {
            get
            {
                return new RDelegateCommand(curItem =>
                {
                    addNewSeparatorElement(curItem);
                }
                );
            }
        }

        /// <summary>
        /// Команда, которая удаляет текущий элемент
        /// </summary>
        public ICommand DeleteElementCommand
        {
            get
            {
                return new RDelegateCommand(curItem =>
                {
                    deleteElement(curItem);
                }
                );
            }
        }

        /// <summary>
        /// Команда, которая удаляет текущее дерево (для возможности выбора: меню для внешней системы и агента)
        /// </summary>
        public ICommand DeleteMenuCommand
        {
            get
            {
                return new RDelegateCommand(curItem =>
                {
                    deleteMenu(curItem);
                }
                );
            }
        }

        /// <summary>
        /// Команда, которая сохраняет все изменения в дереве(выбор в надписи)
        /// </summary>
        public ICommand SaveMenuCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    saveMenu();
                }
                );
            }
        }

        /// <summary>
        /// Команда, которая выбирает вид платежа
        /// </summary>
        public ICommand AddKindOfPaymentElementCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    addKindOfPaymentElement();
                }
                );
            }
        }

        /// <summary>
        /// Команда, которая убирает вид платежа
        /// </summary>
        public ICommand RemoveKindOfPaymentElementCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    removeKindOfPaymentElement();
                }
                );
            }
        }

        /// <summary>
        /// Команда, которая перемещает текущий элемент(по List) вниз
        /// </summary>
        public ICommand MoveElementDownCommand
        {
            get
            {
                return new RDelegateCommand(curItem =>
                {
                    moveElementDown(curItem);
                }
                );
            }
        }

        /// <summary>
        /// Команда, которая перемещает текущий элемент(по List) наверх
        /// </summary>
        public ICommand MoveElementUpCommand
        {
            get
            {
                return new RDelegateCommand(curItem =>
                {
                    moveElementUp(curItem);
                }
                );
            }
        }

        /// <summary>
        /// Команда, которая перемещает текущий элемент(по List) наверх на уровень выше
        /// </summary>
        public ICommand MoveElementLeftCommand
        {
            get
            {
                return new RDelegateCommand(curItem =>
                {
                    moveElementLeft(curItem);
                }
                );
            }
        }

        /// <summary>
        /// Команда, которая перемещает текущий элемент(по List) вниз на уровень ниже
        /// </summary>
        public ICommand MoveElementRightCommand
        {
            get
            {
                return new RDelegateCommand(curItem =>
                {
                    moveElementRight(curItem);
                }
                );
            }
        }

        /// <summary>
        /// Команта, выполняющаяся при смене заголовка элемента
        /// </summary>
        public ICommand CurrentItemNameChangeCommand
        {
            get
            {
                return null;
            }
        }
        #endregion

        #region Методы

        /// <summary>
        /// Снимает выделение с прежнего элемента дерева и выделяет новый, разворачивая его родителей
        /// </summary>
        /// <param name="it">Прежний элемент</param>
        /// <param name="val">Новый элемент</param>
        /// <returns>Новый элемент</returns>
        private RBaseVisualViewModelTreeItem validateNotificationCurrentElement(RBaseVisualViewModelTreeItem it, RBaseVisualViewModelTreeItem val)
        {
            if (it != null)
            {
                it.IsBroughtIntoView = false;
                it.IsSelected = false;
            }

            it = val;

            if (it != null)
            {
                it.IsBroughtIntoView = true;
                it.IsSelected = true;
                // The parents are expanded before the item, so the tree can actually bring the
                // item into view.
                expandAllPointOfServiceTreeParents(it);
                it.IsExpanded = true;
            }

            return it;
        }

        /// <summary>
        /// Разворачивает всех родителей элемента дерева
        /// </summary>
        /// <param name="it">Элемент дерева</param>
        private void expandAllPointOfServiceTreeParents(RBaseVisualViewModelTreeItem it)
        {
            if (it.Parent != null)
            {
                (it.Parent as RBaseVisualViewModelTreeItem).IsExpanded = true;
                expandAllPointOfServiceTreeParents(it.Parent as RBaseVisualViewModelTreeItem);
            }
        }

        /// <summary>
        /// Отобразить платежи участника платежной системы
        /// </summary>
        private void showPayments()
        {
            ListKindOfPayment = new ObservableCollection<RActionedKindOfPayment>();
            // An agent item without a point of service, or a null CurrentAgent, gives an empty list.
            if (m_CurrentAgent != null && m_CurrentAgent.PointOfServiceItem != null && m_CurrentAgent.PointOfServiceItem.PointOfService != null)
            foreach (IKindOfLegalPayment item in m_CurrentAgent.PointOfServiceItem.PointOfService.KindOfPaymentList)
            {
                RKindOfLegalPayment KindOfPayment = (RKindOfLegalPayment)item;
                RActionedKindOfPayment ActKindOfPayment = new RActionedKindOfPayment(KindOfPayment, null);
                ListKindOfPayment.Add(ActKindOfPayment);
            }

            // The first payment is preselected so that the add command has a payment to bind right
            // away.
            if (ListKindOfPayment != null && ListKindOfPayment.Count != 0)
            {
                CurrentKindOfPayment = ListKindOfPayment[0];
            }
        }

        /// <summary>
        /// Добавление вида платежа к текущему
        /// </summary>
        private void addKindOfPaymentElement()
        {
            // Only type 211 binds the payment picked from the agent's list. Every other menu type
            // asks for a payment through a child selection operation, and the result comes back in
            // FindKindOfPayment_Terminated.
            if (CurrentMenu.Menu.TypeID == 211 /* Дерево агентов */)
            {
                addKindOfPaymentElement2();
                return;
            }

            // для того, что бы добавлять элементы дерева как отчетов для стимуляции //////////////

            choosePaymentForTreeElementFromReport();
        }

        private void addKindOfPaymentElement2()
        {
            if (CurrentKindOfPayment != null && CurrentMenuItem != null)
            {
                CurrentMenu.BindNewKindOfPayment(CurrentMenuItem, CurrentKindOfPayment.KindOfLegalPayment);
                // The header is built from the agreement owner's name, the payment name and the
                // agreement ID. This assumes the payment's owner is an RLegalAgree; any other
                // owner makes the cast null and this line throws.
                CurrentMenuItem.Header = (CurrentKindOfPayment.KindOfLegalPayment.Owner as RLegalAgree).Owner.Name
                                          + ". Платёж: " + CurrentKindOfPayment.KindOfLegalPayment.Name +
                                          " (ID Договора=" + CurrentKindOfPayment.KindOfLegalPayment.Owner.ID + ")";

                // A node with no parent sits directly in the menu's root collection, so the root
                // is the collection to refresh.
                ObservableCollection<IViewModelMenuItem> ChildrenCollection = ((CurrentMenuItem.Parent != null)
                                        ? (CurrentMenuItem.Parent.ChildrenItems) : CurrentMenu.ObservableMenu);
                // The header text was just changed, so the node is reinserted into its parent's
                // children (or the root collection when it has no parent) to make the new header
                // show. The result is assigned back through CurrentMenuItem so the node is
                // selected and brought into view again.
                CurrentMenuItem = doChangesInTreeViewLevel(CurrentMenuItem, ChildrenCollection) as RActionedKindOfPaymentMenuItem;
                CurrentMenuItem.IsKindOfPaymentDeleted = false;
            }
        }

        /// <summary>
        /// Удаление вида платежа
        /// </summary>
        private void removeKindOfPaymentElement()
        {
            if (CurrentMenuItem != null)
            {
                CurrentMenu.UnbindKindOfPayment(CurrentMenuItem);
                ObservableCollection<IViewModelMenuItem> ChildrenCollection = ((CurrentMenuItem.Parent != null)
                                        ? (CurrentMenuItem.Parent.ChildrenItems) : CurrentMenu.ObservableMenu);
                // After unbinding, the node is reinserted so the tree shows its updated header.
                CurrentMenuItem = doChangesInTreeViewLevel(CurrentMenuItem, ChildrenCollection) as RActionedKindOfPaymentMenuItem;
            }
        }

        /// <summary>
        /// Осуществляет формальные изменения в ItemsSource - ObservableCollection<IViewModelMenuItem>
        /// </summary>
        /// <param name="akopmi">Заменяемая нода</param>
        /// <returns>Здесь логика контрола - не позволяет обновлять визуальные элементы за одно обращение, требует двух.</returns>
        private RBaseVisualViewModelTreeItem doChangesInTreeViewLevel(RBaseVisualViewModelTreeItem akopmi, ObservableCollection<IViewModelMenuItem> coll)
        {
            // Removing the item and inserting the same instance back at its old index forces the
            // bound tree view to redraw that node. A single property change on the node does not
            // refresh its visual, so this remove-then-insert pair must stay. The returned item is
            // the same object that was passed in.
            RBaseVisualViewModelTreeItem RDummyItem = akopmi;
            // The index is read before removal so the item returns to its exact position. If the
            // item is not in the collection, IndexOf gives -1 and the Insert call will throw.
            int curIndex = coll.IndexOf(akopmi);
            coll.Remove(akopmi);
            coll.Insert(curIndex, RDummyItem);
            return RDummyItem;
        }

        /// <summary>
        /// Вертикальный сдвиг вниз
        /// </summary>
        /// <param name="curItem">Контекст команды в Redact</param>
        private void moveElementDown(object curItem)
        {
            CurrentMenu.MoveElementDown(curItem);
        }

        /// <summary>
        /// Вертикальный сдвиг вверх
        /// </summary>
        /// <param name="curItem">Контекст команды в Redact</param>
        private void moveElementUp(object curItem)
        {
            CurrentMenu.MoveElementUp(curItem);
        }

        /// <summary>
        /// Горизонтальный сдвиг влево
        /// </summary>
        /// <param name="curItem">Контекст команды в Redact</param>
        private void moveElementLeft(object curItem)
        {
            CurrentMenu.MoveElementLeft(curItem);
        }

        /// <summary>
        /// Горизонтальный сдвиг вправо
        /// </summary>
        /// <param name="curItem">Контекст команды в Redact</param>
        private void moveElementRight(object curItem)
        {
            CurrentMenu.MoveElementRight(curItem);
        }

        /// <summary>
        /// Добавить новый элемент
        /// </summary>
        /// <param name="curItem">Контекст команды в Redact</param>
        private void addNewElement(object curItem)
        {
            // No new element is added under a separator. With no current item, the add goes in
            // with a null target.
            if (CurrentMenuItem == null || (CurrentMenuItem != null && !CurrentMenuItem.Separator))
            {
                CurrentMenu.AddNewElement(CurrentMenuItem);
                // This flag lets the cancel command remove the element that was just added.
                m_IsAddCommandExecuted = true;
            }
        }

        /// <summary>
        /// Добавить новый разделитель
        /// </summary>
        /// <param name="curItem">Контекст команды в Redact</param>
        private void addNewSeparatorElement(object curItem)
        {
            if (CurrentMenuItem == null || (CurrentMenuItem != null && !CurrentMenuItem.Separator))
            {
                // For a menu that has not been saved yet (ID -1), the menu is marked new. If it
                // has no items, it is replaced by a fresh RTypicalMenu that keeps the typed name.
                // A null CurrentMenu.Menu would throw inside this branch.
                if (CurrentMenu == null || CurrentMenu.Menu == null || CurrentMenu.MenuID == -1)
                {
                    CurrentMenu.Menu.New = true;
                    if (CurrentMenu.Menu.Items.Count < 1)
                    {
                        string temp = CurrentMenu.Menu.Name;
                        CurrentMenu.Menu = new RTypicalMenu();
                        if (temp != null && temp != string.Empty) CurrentMenu.Menu.Name = temp;
                    }
                }

                CurrentMenu.AddNewSeparatorElement(CurrentMenuItem);
                m_IsAddCommandExecuted = true;
            }
        }

        /// <summary>
        /// Удалить текущий элемент
        /// </summary>
        /// <param name="curItem">Контекст команды в Redact</param>
        private void deleteElement(object curItem)
        {
            CurrentMenu.DeleteElement(CurrentMenuItem);
            CurrentMenuItem = null;
        }

        /// <summary>
        /// Удалить текущее меню
        /// </summary>
        /// <param name="curItem">Контекст команды в Redact</param>
        private void deleteMenu(object curItem)
        {
            MessageBoxResult affirmativeResult = MessageBox.Show("Вы действительно хотите удалить дерево и выйти?", "Удаление", MessageBoxButton.YesNo);
            if (affirmativeResult == MessageBoxResult.Yes)
            {
                try
                {
                    CurrentMenu.DeleteMenu(base.ScriptState);

                    // The link is removed only from the external system's in-memory collection,
                    // after the menu has been deleted. If no link matches, null is passed to
                    // Remove.
                    if (CurrentExternalSystem != null)
                    {
                        IObjectLinkCollection OLC = CurrentMenu.Menu.ObjectLinkCollection;

                        IObjectLink Link = OLC.FirstOrDefault
                            (
                                pe => pe.TypicalLink.ID == 181 && (pe.Member.ID == CurrentMenu.Menu.ID && pe.Member.TypeID == CurrentMenu.Menu.TypeID ||
                                                                   pe.Owner.ID == CurrentMenu.Menu.ID && pe.Owner.TypeID == CurrentMenu.Menu.TypeID)
                            );

                        CurrentExternalSystem.ObjectLinkCollection.Remove(Link);
                    }

                    CloseCommand.Execute(null);
                }
                catch (RGeneralException ex)
                {
                    base.ShowErrors(ex.ErrorCollection);
                }
            }
        }

        /// <summary>
        /// Сохранение меню
        /// </summary>
        private void saveMenu()
        {
            MessageBoxResult affirmativeResult = MessageBox.Show("Вы действительно хотите сохранить дерево и выйти?", "Сохранение", MessageBoxButton.YesNo);
            if (affirmativeResult == MessageBoxResult.Yes)
            {
                try
                {
                    // Link type 181 ties a menu to an external system. The member for this menu's
                    // type is looked up before validation, and its State is checked further down.
                    RTypicalLink TypicalLink = BusinessFactory.RBusinessObjectFactory.Current.GetObject(181, typeof(RTypicalLink)) as RTypicalLink;
                    ITypicalLinkMember Member = TypicalLink.MemberCollection.FirstOrDefault(p => p.SecondaryMemberTypeID == CurrentMenu.Menu.TypeID);

                    // The order of checks decides which error the user sees first: an empty tree,
                    // then a missing name, then a missing external system for type 216, then a
                    // disabled link member.
                    if (CurrentMenu.ObservableMenu == null || CurrentMenu.ObservableMenu.Count == 0)
                    {
                        throw new RGeneralException("Дерево платежей пустое.");
                    }
                    if (CurrentMenu.Menu.Name == string.Empty || CurrentMenu.Menu.Name == null)
                    {
                        throw new RGeneralException("Для дерева платежей не задано название.");
                    }

                    if (CurrentMenu.Menu.TypeID == 216)
                    {
                        // An ID of 0 covers the empty RExternalSystem placeholder that
                        // CurrentExternalSystem creates when no link is found.
                        if (CurrentExternalSystem == null || CurrentExternalSystem.ID == 0)
                        {
                            throw new RGeneralException("Для дерева платежей не выбрана внешняя система.");
                        }
                    }

                    // If no member matches this menu type, Member is null and this line throws a
                    // NullReferenceException. That exception is not caught by the
                    // RGeneralException handler.
                    if (Member.State == 0)
                    {
                        throw new RGeneralException(new RErrorCollection("LINK05", Member.ID.ToString() + "^" + 181));
                    }

                    if (IsCreateAsCopyMode)
                    {
                        CurrentMenu.SaveMenuAsCopy(base.ScriptState);
                    }
                    else
                    {
                        CurrentMenu.SaveMenu(base.ScriptState);
                    }
                    // The link to the external system is created only after the menu is saved,
                    // because it needs the saved menu. It runs after the close command has already
                    // been issued.
                    CloseCommand.Execute(null);

                    if (IsCreatedNewMenuForExtSystem) createLinkBetweenExtSystemAndMenu();
                }
                catch (RGeneralException ex)
                {
                    base.ShowErrors(ex.ErrorCollection);
                }
            }
        }

        /// <summary>
        /// Создание и сохранение связи между внешней системой и меню
        /// </summary>
        private void createLinkBetweenExtSystemAndMenu()
        {
            RObjectLink Link = new RObjectLink();
            Link.New = true;
            Link.Owner = CurrentMenu.Menu;
            Link.Comment = "{0}";
            // The link is marked new and modified so that Save inserts it rather than updating an
            // existing row.
            Link.ApplicationState = RTypicalLinkMemberState.Modified;

            RTypicalLink TypicalLink = BusinessFactory.RBusinessObjectFactory.Current.GetObject(181, typeof(RTypicalLink)) as RTypicalLink;
            ITypicalLinkMember Member = TypicalLink.MemberCollection.FirstOrDefault(p => p.SecondaryMemberTypeID == CurrentMenu.Menu.TypeID);

            Link.Create(
                Member, CurrentExternalSystem, null, CurrentMenu.Menu, null, DateTime.Now, null, 
                REnvironment.Current.User, "0", QUARATOR.Business.TypeManager.RTypicalLinkMemberState.Modified
            );

            IRSaveProvider Provider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                // The link is written in its own transaction, separate from the menu save. If this
                // save fails, the menu stays saved without a link.
                Provider.BeginTransaction(ScriptState);
                Link.Save(Provider);
                Provider.Commit();

                // The in-memory link collections on both sides are updated only after a successful
                // commit, so they never hold an unsaved link.
                CurrentMenu.Menu.ObjectLinkCollection.Add(Link);
                CurrentExternalSystem.ObjectLinkCollection.Add(Link);
            }
            catch (Exception)
            {
                Provider.Rollback();
                base.ShowErrors(new RGeneralException("Для внешней системы может быть только одно меню платежей").ErrorCollection);
            }
        }

        /// <summary>
        /// Закрыть форму
        /// </summary>
        private void closeForm()
        {
            MessageBoxResult affirmativeResult = MessageBox.Show("Вы действительно хотите выйти?", "Выход без сохранения", MessageBoxButton.YesNo);
            if (affirmativeResult == MessageBoxResult.Yes)
            {
                CloseCommand.Execute(null);
                return;
            }
        }

        /// <summary>
        /// Делает видимым форму редактирования дерева(основное) и скрывает форму для
        /// поиска
        /// </summary>
        private void ShowHiddenRedactForm()
        {
            MainFormRange = false;
            SecondFormRange = true;
            MenuElementRedactFormVisIndex = 1;
        }

        /// <summary>
        /// Делает видимым форму редактирования дерева(основное) и скрывает форму для
        /// поиска
        /// </summary>
        private void ShowHiddenMainForm()
        {
            MainFormRange = true;
            SecondFormRange = false;
            MenuElementRedactFormVisIndex = -1;
            m_IsAddCommandExecuted = false;
        }

        /// <summary>
        /// Делает видимым форму редактирования дерева(основное) с переходом до удаления
        /// меню и скрывает форму для
        /// поиска
        /// </summary>
        private void ShowHiddenRedactMainFormWithDeleteMenuItem()
        {
            // The cancel command removes the current item only when it was added in this edit
            // session. Otherwise it leaves the tree untouched.
            if (m_IsAddCommandExecuted)
            {
                deleteElement(CurrentMenuItem);
            }

            ShowHiddenMainForm();
        }

        /// <summary>
        /// Поиск элементов в директиве по заданным параметрам. 
        /// На этой вкладке - с дублированием на вкладку "Внешние системы" 
        /// </summary>
        /// <param name="param">Заданный параметр для поиска</param>
        private void FindElementsOnAgentTree(object param)
        {
            if (param != null && param != string.Empty)
            {
                // The leading and trailing asterisks are trimmed, and the rest is used as a
                // case-insensitive regex. For example, "*abc*" becomes "abc". Characters with
                // regex meaning are not escaped.
                Regex Reg;
                try { Reg = new Regex(param.ToString().Trim(new char[] { '*' }), RegexOptions.IgnoreCase); }
                catch (ArgumentException) { return; }
                FindCollectionAgentTree = FindInAgentTree(Reg, PointOfServiceMenu.ObservableMenu);
                List<RBaseVisualViewModelTreeItem> FindCollectionAgentTreeList = FindCollectionAgentTree.OrderBy(x => x.Header).ToList();
                foreach (RBaseVisualViewModelTreeItem actionedItem in FindCollectionAgentTreeList)
                {
                    // The results are sorted by header in place with Move, so the existing bound
                    // collection instance is kept.
                    FindCollectionAgentTree.Move(FindCollectionAgentTree.IndexOf(actionedItem), FindCollectionAgentTreeList.IndexOf(actionedItem));
                }
                // The property is assigned its own field again so that change notification fires
                // after the in-place reordering.
                FindCollectionAgentTree = m_FindCollectionAgentTree;


                if (FindCollectionAgentTree != null && FindCollectionAgentTree.Count != 0)
                {
                    CurrentAgent = FindCollectionAgentTree[0] as RActionedPointOfServiceItem;
                }
            }
        }

        /// <summary>
        /// Поиск элемента в директиве по заданным параметрам
        /// </summary>
        /// <param name="Reg">Регулярное выражение</param>
        /// <param name="HierarchicalCollection">Коллекция, в которой ведется поиск</param>
        /// <returns>Коллекция, содержащая найденные элементы</returns>
        private RObservableCollection<RBaseVisualViewModelTreeItem> FindInAgentTree(Regex Reg, ObservableCollection<IViewModelMenuItem> HierarchicalCollection)
        {
            RObservableCollection<RBaseVisualViewModelTreeItem> FindItems = new RObservableCollection<RBaseVisualViewModelTreeItem>();

            foreach (RBaseVisualViewModelTreeItem item in HierarchicalCollection)
            {
                RActionedPointOfServiceItem currentItem = item as RActionedPointOfServiceItem;

                if ((item.Header != null && Reg.IsMatch(item.Header)) ||
                            (currentItem != null &&
                             currentItem.PointOfServiceItem != null && currentItem.PointOfServiceItem.PointOfService != null &&
                             Reg.IsMatch(currentItem.PointOfServiceItem.PointOfService.Name)))
                {
                    FindItems.Add(item);
                }

                // The search descends into every node, including ones that matched, so both a
                // parent and its child can appear in the results.
                RObservableCollection<RBaseVisualViewModelTreeItem> FindInnerItems = FindInAgentTree(Reg, item.ChildrenItems);
                FindItems.AddRange(FindInnerItems);
            }

            return FindItems;
        }

        /// <summary>
        /// Поиск элементов в директиве по заданным параметрам
        /// </summary>
        /// <param name="param">Заданный параметр для поиска</param>
        private void FindElementsOnMainTree(object param)
        {
            if (param != null)
            {
                Regex Reg;
                try { Reg = new Regex(param.ToString().Trim(new char[] { '*' }).ToString(), RegexOptions.IgnoreCase); }
                catch (ArgumentException) { return; }
                m_FindCollectionMainTree = FindInMainTree(Reg, CurrentMenu.ObservableMenu);
                List<RBaseVisualViewModelTreeItem> FindCollectionMainTreeList = m_FindCollectionMainTree.OrderBy(x => x.Header).ToList();
                foreach (RBaseVisualViewModelTreeItem actionedItem in FindCollectionMainTreeList)
                {
                    m_FindCollectionMainTree.Move(m_FindCollectionMainTree.IndexOf(actionedItem), FindCollectionMainTreeList.IndexOf(actionedItem));
                }
                FindCollectionMainTree = m_FindCollectionMainTree;

                if (FindCollectionMainTree != null && FindCollectionMainTree.Count != 0)
                {
                    CurrentMenuItem = FindCollectionMainTree[0] as RActionedKindOfPaymentMenuItem;
                }
            }
        }

        /// <summary>
        /// Поиск элемента в директиве по заданным параметрам
        /// </summary>
        /// <param name="Reg">Регулярное выражение</param>
        /// <param name="HierarchicalCollection">Коллекция, в которой ведется поиск</param>
        /// <returns>Коллекция, содержащая найденные элементы</returns>
        private RObservableCollection<RBaseVisualViewModelTreeItem> FindInMainTree(Regex Reg, ObservableCollection<IViewModelMenuItem> HierarchicalCollection)
        {
            RObservableCollection<RBaseVisualViewModelTreeItem> FindItems = new RObservableCollection<RBaseVisualViewModelTreeItem>();

            foreach (RBaseVisualViewModelTreeItem item in HierarchicalCollection)
            {
                RActionedKindOfPaymentMenuItem currentItem = item as RActionedKindOfPaymentMenuItem;

                string d = string.Empty;

                if (currentItem != null && currentItem.KindOfPayment != null)
                {
                    d += "Агент : ";
                    d += item.Header;

                    if (currentItem.KindOfPayment != null)
                    {
                        try
                        {
                            // This loads the payment owner as an RPointOfService by its ID, only
                            // for building the search text.
                            RPointOfService ownerPointOfService = new RPointOfService(currentItem.KindOfPayment.Owner.ID);
                            d += ". CODE: " + ownerPointOfService.Code;

                            // Payments of type FictionPaymentType add no payment-name part to the
                            // search text.
                            if (currentItem.KindOfPayment.TypicalKindOfPayment.StringID != "FictionPaymentType")
                            {
                                d += " ( ";
                                d += "Вид платежа:  ";
                                d += currentItem.KindOfPayment.Name;
                                d += " ) ";
                            }
                        }
                        catch (Exception) // если был удален такой платеж
                        {
                            d = item.Header + " (Платёж " + currentItem.KindOfPayment.ID.ToString() + " удалён)";
                        }
                    }
                }

                if ((item.Header != null && Reg.IsMatch(item.Header))
                            || (currentItem != null && currentItem.KindOfPayment != null && Reg.IsMatch(d)))
                {
                    FindItems.Add(item);
                }

                RObservableCollection<RBaseVisualViewModelTreeItem> FindInnerItems = FindInMainTree(Reg, item.ChildrenItems);
                FindItems.AddRange(FindInnerItems);
            }

            return FindItems;
        }

        /// <summary>
        /// Метод запускает процесс выбора вида платежа из дерева в отчетах
        /// </summary>
        private void choosePaymentForTreeElementFromReport()
        {
            try
            {
                RNamedNullableValueList Values = new RNamedNullableValueList();
                RNamedNullableValue nCommonParameter = new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true));
                Values.Add(nCommonParameter);

                // CurrentExternalSystem can be null when there are no external systems; the .ID
                // read then throws and is reported through the generic catch below.
                RNamedNullableValue ExternalSystemValue = new RNamedNullableValue("ExtSystemID", new NumberWrapper(CurrentExternalSystem.ID));
                Values.Add(ExternalSystemValue);

                base.StartChildOperation(TypicalOperationSystemName.KindOfLegalPaymentSelect, this.FindKindOfPayment_Terminated, Values);
            }
            catch (RGeneralException exception)
            {
                base.ShowErrors(exception.ErrorCollection);
            }
            catch (Exception exception)
            {
                base.ShowErrors(new RGeneralException(exception.ToString()).ErrorCollection);
            }
        }

        /// <summary>
        /// Метод обработчик дочерней операции поиска вида платежа
        /// </summary>
        /// <param name="sender">Активность-источник сообщения</param>
        private void FindKindOfPayment_Terminated(IActivity sender)
        {
            if (sender.Result.Status == ActivityResultStatus.Completed)
            {
                // The child operation reports its result off the UI thread, so the update runs on
                // the dispatcher. The bound collections and the selection must only be changed
                // there.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
                (
                delegate
                {
                    decimal Id = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                    // A result of zero means no payment was chosen, and the tree is left
                    // unchanged.
                    if (Id != 0)
                    {
                        RKindOfLegalPayment resRPayment = new RKindOfLegalPayment(Id);
                        resRPayment.Load();

                        CurrentKindOfPayment = new RActionedKindOfPayment(resRPayment, null);
                        // This reuses the tree-of-agents binding path, so the selected tree item
                        // must still be set at this point.
                        addKindOfPaymentElement2();
                    }
                }));
            }
        }

        #endregion
    }
}
