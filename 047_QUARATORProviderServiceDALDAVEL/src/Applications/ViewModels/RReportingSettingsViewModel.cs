/*
 * Builds the view models behind two WPF trees: a read-only tree of points of service, and an
 * editable typical-menu tree whose nodes can each be linked to a kind of legal payment. Attributes
 * on the model classes name the stored procedures, columns and parameters that the RObject and
 * collection base classes use to load and save them. Each tree is built by a recursive bind that
 * mirrors the loaded hierarchy into observable items, and parents are added before their children.
 * For the payment menu, the link records are loaded once when the menu is constructed and matched
 * to nodes by menu item ID during bind. SaveMenu saves the base menu, then compares the tree with
 * those records and saves the changed links in a separate transaction. A converter turns a node's
 * link state into a short code for bindings, and an internal service looks up a menu ID by name.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Input;

using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Agree.LegalAgree;

using QUARATOR.Core.OperationEngine;

using QUARATOR.ViewModel.Core;

using QUARATOR.PresentationCore.RViewModelResources;


namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{

    //выборка для TreeView справочников внешних сист для БАЗЫ
    //--выборка для платежных систем баланс по нал/безнал кассе
    //---выборка иерархичная, сост из двух моделей и полей обеих коллекций
    //----перв коллекции RTreeElementPointOfService - выборка его полей (включая ID и Name)
    //------во вл классе задается вложенной коллекцией - PointOfServiceCollection
    [QUARATOR.Common.RHierarchicalCollectionPropertiesAttribute("PointOfServiceCollection", "", "ParentID")]
    [QUARATOR.Common.RReadCollectionAttribute("PROVIDER_SERVICES.GetTreePointsOfService", ColID = "J07OBID", ThisOnly = true)]
    public class RTreeElementPointOfServiceCollection : QUARATOR.Common.RHierarchicalObjectCollection<RTreeElementPointOfService>
    {
        //---ProviderServiceName
        private string m_providerSystemName;
        /// <summary>
        /// Both values are sent as input parameters (p_ServiceName, p_IdProviderService) when the
        /// collection is read, so they must be set before Load is called.
        /// </summary>
        private decimal m_idProviderService;
        
        //---конструктор по умолчанию
        public RTreeElementPointOfServiceCollection()
        {
        }

        //---ProviderServiceName - имя внешней сист/источника данных для главного/родительского элемента справочника
        [QUARATOR.Common.RServicePropertyAttribute("p_ServiceName", Direction = System.Data.ParameterDirection.Input, OutDbType = QUARATOR.Common.DbParameterType.String)]
        public string ProviderServiceName
        {
            get { return m_providerSystemName; }
            set { m_providerSystemName = value; }
        }

        //---IdProviderService - ID внешней сист/источника данных для главного/родительского элемента справочника
        [QUARATOR.Common.RServicePropertyAttribute("p_IdProviderService", Direction = System.Data.ParameterDirection.Input, OutDbType = QUARATOR.Common.DbParameterType.LongInteger)]
        public decimal IdProviderService
        {
            get { return m_idProviderService; }
            set { m_idProviderService = value; }
        }
    }

    //--выборка для платежных систем баланс по нал/безнал кассе
    //---выборка иерархичная, сост из двух моделей и полей обеих коллекций
    //----вторая модель RTreeElementPointOfService - выборка его полей 
    //между моделями связи нет - модель выборки не совпадает с моделью класса самоссылающейся таблицы
    [QUARATOR.Common.RLoadProcedureAttribute("PROVIDER_SERVICES.GetPointOfServiceInTree", ThisOnly = false)]
    [QUARATOR.Common.RSavedClassPropertyAttribute("p_pointId", "", "ID", LoadOraType = QUARATOR.Common.DbParameterType.LongInteger, LoadDirection = ParameterDirection.Input)]
    [QUARATOR.Common.RSavedClassPropertyAttribute("J07NAME", "", "Name", LoadOraType = QUARATOR.Common.DbParameterType.LongInteger, LoadDirection = ParameterDirection.Output)]
    public class RTreeElementPointOfService : QUARATOR.Common.RObject
    {
        //---PointOfService - точка обслуживания
        protected QUARATOR.Business.BankTopology.RPointOfService m_pointOfService;
        //---level - уров-вень узла
        protected decimal m_level;
        //---вложенная коллекция непосредственных потомков
        protected RTreeElementPointOfServiceCollection m_pointOfServiceCollection;
        //---ParentID
        protected decimal m_ParentID;
        //---ProviderServiceName
        protected string m_providerSystemName;
        //---idProviderService
        protected decimal m_idProviderService;

        //---конструктор по умолчанию
        public RTreeElementPointOfService()
        {
            // Every element starts with an empty child collection, so a node with no children has
            // Count 0 and not null. The collection's own constructor creates no elements, so this
            // does not recurse.
            PointOfServiceCollection = new RTreeElementPointOfServiceCollection();
        }

        //--ProviderServiceName - имя внешней сист/источника данных 
        [QUARATOR.Common.RSavedPropertyAttribute("p_ServiceName", "", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = QUARATOR.Common.DbParameterType.String)]
        public string ProviderServiceName
        {
            get
            {
                // Each mapped getter calls CheckLoad before it returns its field. The child
                // collection getter below does not, so reading children never goes through that
                // call.
                CheckLoad();
                return m_providerSystemName;
            }
            set { m_providerSystemName = value; }
        }

        //--IdProviderService - ID внешней сист/источника данных 
        [QUARATOR.Common.RSavedPropertyAttribute("p_IdProviderService", "", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = QUARATOR.Common.DbParameterType.LongInteger)]
        public decimal IdProviderService
        {
            get
            {
                CheckLoad();
                return m_idProviderService;
            }
            set { m_idProviderService = value; }
        }

        //--PointOfService - курсор ID та из GetPointOfServiceInTree
        [QUARATOR.Common.RSavedPropertyAttribute("J07OBID", "", "ID")]
        public QUARATOR.Business.BankTopology.RPointOfService PointOfService
        {
            get
            {
                CheckLoad();
                // StdGet is called only while the field is null, and its result is cached. After
                // that, later reads return the same instance until the setter replaces it.
                if (m_pointOfService == null)
                {
                    m_pointOfService = (QUARATOR.Business.BankTopology.RPointOfService)this.StdGet(m_pointOfService, "PointOfService");
                }
                return m_pointOfService;
            }
            set { m_pointOfService = value; }
        }

        //---Level - уровень узла
        [QUARATOR.Common.RSavedPropertyAttribute("LEVL", "p_operationStateComment")]
        public decimal Level
        {
            get
            {
                CheckLoad();
                return m_level;
            }
            set { m_level = value; }
        }

        //---вложенная коллекция непосредственных потомков
        public RTreeElementPointOfServiceCollection PointOfServiceCollection
        {
            get { return m_pointOfServiceCollection; }
            set { m_pointOfServiceCollection = value; }
        }

        //---ParentID - ссылка на "родителя" в дереве
        [QUARATOR.Common.RSavedPropertyAttribute("J07PRNT", "")]
        public decimal ParentID
        {
            get
            {
                CheckLoad();
                return m_ParentID;
            }
            set { m_ParentID = value; }
        }

    }

    //*** сохранение
    //---сохраняет реквизиты одной записи MENU_MANAGER.SaveTransitionMenuItem
    [QUARATOR.Common.RLoadProcedureAttribute("MENU_MANAGER.GetTransitionMenuItem", ThisOnly = true)]
    [QUARATOR.Common.RDeleteProcedureAttribute("MENU_MANAGER.DeleteTransitionMenuItem", ThisOnly = true)]
    [QUARATOR.Common.RSavedClassPropertyAttribute("trItemID", "p_nMOID", "ID", LoadOraType = QUARATOR.Common.DbParameterType.LongInteger, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = QUARATOR.Common.DbParameterType.LongInteger, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [QUARATOR.Common.RSavedProcedureAttribute("MENU_MANAGER.SaveTransitionMenuItem", ThisOnly = true, AutoAddErrorParam = true)]
    public class RKindOfPaymentMenuItem : RObject
    {
        private RTypicalMenuItem m_menuItem;
        private RKindOfLegalPayment m_KindOfLegalPayment;
        private bool m_IsSaveCopyMode;

        /// <summary>
        /// A parameterless instance is filled by VirtLoad when a row is read. The two other
        /// constructors build a link in memory, either from raw IDs or from existing objects.
        /// </summary>
        public RKindOfPaymentMenuItem()
        {

        }

        public RKindOfPaymentMenuItem(decimal menuItemId, decimal kindOfPaymentId)
        {

            m_menuItem = new RTypicalMenuItem(menuItemId);
            m_KindOfLegalPayment = new RKindOfLegalPayment(kindOfPaymentId);
        }

        public RKindOfPaymentMenuItem(RTypicalMenuItem menuItem, RKindOfLegalPayment kindOfPayment)
        {
            m_menuItem = menuItem;
            m_KindOfLegalPayment = kindOfPayment;
        }

        [RSavedProperty("P11TRID", "p_nTRID", "ID", SavedDirection = System.Data.ParameterDirection.Input, LoadDirection = System.Data.ParameterDirection.Output)]
        [RSavedProperty("P11TPID", "p_nTPID", "TypeID", SavedDirection = System.Data.ParameterDirection.Input, LoadDirection = System.Data.ParameterDirection.Output)]
        public RKindOfLegalPayment KindOfLegalPayment
        {
            get
            {
                CheckLoad();
                // Unlike PointOfService, the field is passed through StdGet on every read and
                // overwritten with the result. The P11TRID and P11TPID columns feed its ID and
                // TypeID, and both are sent on save as inputs p_nTRID and p_nTPID.
                m_KindOfLegalPayment = StdGet<RKindOfLegalPayment>(m_KindOfLegalPayment);
                return m_KindOfLegalPayment;
            }
            set
            {
                m_KindOfLegalPayment = value;
                RaisePropertyChanged(() => KindOfLegalPayment);
            }
        }

        [RSavedProperty("P11ITID", "p_nITID", "ID", SavedDirection = System.Data.ParameterDirection.Input, LoadDirection = System.Data.ParameterDirection.Output)]
        public RTypicalMenuItem MenuItem
        {
            get
            {
                CheckLoad();
                // Same pattern as KindOfLegalPayment, using the overload that takes the property
                // name. Column P11ITID fills the menu item's ID, and p_nITID sends it back on
                // save.
                m_menuItem = (RTypicalMenuItem)StdGet(m_menuItem, "MenuItem");
                return m_menuItem;
            }
            set
            {
                m_menuItem = value;
            }
        }

        /// <summary>
        /// When this flag is set, OnNewChanged clears the record's identity so the record can be
        /// saved again as a new row.
        /// </summary>
        public bool IsSaveCopyMode
        {
            get { return m_IsSaveCopyMode; }
            set { m_IsSaveCopyMode = value; }
        }

        protected override void OnNewChanged()
        {
            // Because the ID attribute is mapped as InputOutput p_nMOID on save, copy mode sends
            // -1 when the New state changes, in place of the ID that was copied.
            if (IsSaveCopyMode)
            {
                ID = -1;
            }
        }

        protected override void VirtLoad(IDataRecord reader)
        {
            // Null payment or menu item columns become ID 0. For example, a row with P11TRID NULL,
            // P11ITID 15 and P11MOID 7 gives a payment with ID 0, menu item 15 and record ID 7.
            // P11MOID has no DBNull check, so each row must carry a value there. The base load
            // runs last.
            m_KindOfLegalPayment = new RKindOfLegalPayment();
            m_KindOfLegalPayment.ID = ((reader["P11TRID"] == DBNull.Value) ? 0 : Convert.ToInt64(reader["P11TRID"]));

            decimal p11ITID = ((reader["P11ITID"] == DBNull.Value) ? 0 : Convert.ToInt64(reader["P11ITID"]));
            m_menuItem = new RTypicalMenuItem(p11ITID);

            SetID(Convert.ToDecimal(reader["P11MOID"]));
            base.VirtLoad(reader);
        }
    }

    //***сохранение
    [QUARATOR.Common.RReadCollectionAttribute("MENU_MANAGER.GetMenuWithObjects",ColID="P11MOID", ThisOnly = true)]
    public class RKindOfPaymentMenuItems : RObjectCollection<RKindOfPaymentMenuItem>
    {
        private decimal m_menuId;
        private bool m_IsSaveCopyMode;

        public RKindOfPaymentMenuItems()
        {
            // MenuId stays 0 until a caller sets it. It is sent as p_menuId to
            // MENU_MANAGER.GetMenuWithObjects, so it must be set before Load.
            m_menuId = 0;
        }

        [RServiceProperty("p_menuId")]
        public decimal MenuId
        {
            get
            {
                return m_menuId;
            }
            set
            {
                m_menuId = value;
            }
        }

        /// <summary>
        /// Scans the collection in order and returns the first link whose MenuItem.ID equals the
        /// argument, or null when nothing matches or the collection is empty. For example, with
        /// links for items 4 and 9, Find(9) returns the second link and Find(5) returns null. Each
        /// comparison goes through the MenuItem getter.
        /// </summary>
        public RKindOfPaymentMenuItem Find(decimal typicalMenuItemId)
        {
            RKindOfPaymentMenuItem kopmi = null;
            using (IEnumerator<RKindOfPaymentMenuItem> emk = GetEnumerator())
                while (emk.MoveNext())
                {
                    if (typicalMenuItemId == emk.Current.MenuItem.ID)
                    {
                        kopmi = emk.Current;
                        break;
                    }
                }
            return kopmi;
        }
    }

    //**древовидное меню
    //--элемент меню с дополнительным объектом в нем - выборка из справочника внешних сист с иерархией
    //---коллекция состоит из ID и полей для внешних сист
    public class RActionedPointOfServiceItem : QUARATOR.ViewModel.Core.RBaseVisualViewModelTreeItem
    {
        private RTreeElementPointOfService m_PointOfServiceItem;

        /// <summary>
        /// Wraps one point-of-service element for the tree view. The optional command is attached
        /// to the node through ItemCommand.
        /// </summary>
        public RActionedPointOfServiceItem(RTreeElementPointOfService teposi)
        {
            PointOfServiceItem = teposi;
        }

        public RActionedPointOfServiceItem(RTreeElementPointOfService teposi, ICommand cmd)
            : this(teposi)
        {
            ItemCommand = cmd;
        }

        public RTreeElementPointOfService PointOfServiceItem
        {
            get { return m_PointOfServiceItem; }
            set { m_PointOfServiceItem = value; }
        }

        /// <summary>
        /// ID passes straight through to the wrapped element, so PointOfServiceItem must be set
        /// before ID is read or written. Only the setter raises a change notification.
        /// </summary>
        public decimal ID
        {
            get
            {
                return m_PointOfServiceItem.ID;
            }

            set
            {
                m_PointOfServiceItem.ID = value;
                RaisePropertyChanged(() => ID);
            }
        }
    }

    //**древовидное меню
    //--меню из действий с элементами с дополнительным объектом в них - выборка из справочника внешних сист с иерархией
    //---коллекция состоит из ID и полей для внешних сист
    public class RActionedPointOfServiceMenu : QUARATOR.Core.ObservableObject
    {
        private ObservableCollection<QUARATOR.ViewModel.Core.IViewModelMenuItem> m_menuActioned;
        private ICommand m_ActionCommand;
        
        //---конструктор со входным параметром-имя команды
        public RActionedPointOfServiceMenu(ICommand command)
        {
            m_ActionCommand = command;
        }

        //---имя команды процедуры
        public ICommand ActionCommand
        {
            get { return m_ActionCommand; }
            set { m_ActionCommand = value; }
        }

        //---создаем список со структурой дерева для отображения
        public ObservableCollection<QUARATOR.ViewModel.Core.IViewModelMenuItem> ObservableMenu
        {
            get
            {
                    // The tree is built once, on the first read, and the same list is returned
                    // after that. Rows changed in the database later are not reflected until a new
                    // menu object is created.
                    if (m_menuActioned == null)
                    {
                        m_menuActioned = new ObservableCollection<QUARATOR.ViewModel.Core.IViewModelMenuItem>();
                        //получаем структуру дерева для платежных систем
                        RTreeElementPointOfServiceCollection tepm = new RTreeElementPointOfServiceCollection();
                        //уточняем ProviderServiceName
                        tepm.ProviderServiceName = "PayServer";
                        //устанавливаем IdProviderService
                        tepm.IdProviderService = 302;
                        // The service name "PayServer" and ID 302 are sent as the read parameters.
                        // Each top-level element is then bound with no parent.
                        tepm.Load();

                        foreach (RTreeElementPointOfService mi in (Collection<RTreeElementPointOfService>)tepm)
                        {
                            bind(mi, null, m_menuActioned);
                        }
                    }

                return m_menuActioned;
            }
        }

        //---заполняем список bind()
        private void bind(RTreeElementPointOfService mi, RActionedPointOfServiceItem parentActionMi, ObservableCollection<QUARATOR.ViewModel.Core.IViewModelMenuItem> list)
        {
            // The node is added to the list before its children are bound, so a parent always
            // comes before its descendants. ChildrenItems is created only when the element has at
            // least one child.
            RActionedPointOfServiceItem actionMi = new RActionedPointOfServiceItem(mi);
            actionMi.Parent = parentActionMi;
            actionMi.ItemCommand = ActionCommand;
            list.Add(actionMi);

            if (mi.PointOfServiceCollection != null && mi.PointOfServiceCollection.Count > 0)
            {
                //---если есть вложенное предприятие, то создаем экзем его действия 
                actionMi.ChildrenItems = new ObservableCollection<QUARATOR.ViewModel.Core.IViewModelMenuItem>();

                //---цикл по отделениям предприятия
                foreach (RTreeElementPointOfService poti in mi.PointOfServiceCollection)
                {
                    bind(poti, actionMi, actionMi.ChildrenItems);
                }
            }
   
            actionMi.PointOfServiceItem = mi;
        }
    }

    //***меню
    //---Вид платежа. Для списка видов платежей
    public class RActionedKindOfPayment : QUARATOR.Core.ObservableObject
    {
        
        //укачиваем вид платежа и команду
        public RActionedKindOfPayment(QUARATOR.Business.Payment.RKindOfLegalPayment kolp 
            ,System.Windows.Input.ICommand cmd)
        {
            // Pairs a kind of payment with the command to run for it. ItemCommandParameter is not
            // set here, so callers assign it separately if they need it.
            KindOfLegalPayment = kolp;
            ItemCommand = cmd;
        }
        
        //Команда
        public ICommand ItemCommand { get; set; }

        //Параметр команды 
        public object ItemCommandParameter { get; set; }

        //Вид платежа
        public RKindOfLegalPayment KindOfLegalPayment { get; set; }
    }

    //***система
    public class RActionedKindOfPaymentMenuItem : QUARATOR.PresentationCore.RViewModelResources.RActionedMenuItem
    {
        private RKindOfLegalPayment m_kindOfPayment;
        /// <summary>
        /// IsKindOfPaymentDeleted is set only by the Header and HeaderLegal getters, when resolving
        /// the payment's owner throws.
        /// </summary>
        private bool m_IsKindOfPaymentDeleted = false;
        private bool m_IsTopologyAgent = false;

        //---конструктор по умолчанию
        public RActionedKindOfPaymentMenuItem(bool isTopologyAgent)
        {
            // The flag decides the Header format: agent nodes show the point of service and its
            // code, other nodes fall back to the base header.
            IsTopologyAgent = isTopologyAgent;
        }

        public RActionedKindOfPaymentMenuItem(RTypicalMenuItem mi, bool isTopologyAgent)
            : base(mi)
        {
            IsTopologyAgent = isTopologyAgent;
        }

        public RKindOfLegalPayment KindOfPayment
        {
            get
            { return m_kindOfPayment; }
            set
            {
                m_kindOfPayment = value;
            }
        }

        public bool IsKindOfPaymentDeleted
        {
            get
            { return m_IsKindOfPaymentDeleted; }
            set
            {
                m_IsKindOfPaymentDeleted = value;
            }
        }

        public bool IsTopologyAgent
        {
            get
            { return m_IsTopologyAgent; }
            set
            {
                m_IsTopologyAgent = value;
                RaisePropertyChanged(() => IsTopologyAgent);
            }
        }

        //---заголовок с договором
        public string HeaderLegal
        {
            get
            {
                // Reading this getter has a side effect: it replaces KindOfPayment.Owner with an
                // RLegalAgree built from the owner's ID and 0L, then shows the name of that
                // agreement's own owner. With no payment, the base header is returned.
                string s = string.Empty;
                RLegalAgree la;
                if (KindOfPayment != null)
                {
                    try
                    {
                        la = new RLegalAgree(KindOfPayment.Owner.ID, 0L);
                        KindOfPayment.Owner = la;
                        s = ((IName)la.Owner).Name;
                    }
                    catch (Exception ex)
                    {
                        // On any failure, the node is flagged as deleted and its payment is marked
                        // New. The text becomes the base header plus a deleted note with the
                        // payment ID, for example ID 42.
                        this.IsKindOfPaymentDeleted = true;
                        this.KindOfPayment.New = true;
                        s = base.Header + " (Платёж " + KindOfPayment.ID.ToString() + " удалён}";
                    }
                }
                else
                {
                    s = base.Header;
                }
                return s;
            }
        }
        
        //---заголовок в узле
        public override string Header
        {
            get
            {
                // s stays empty when a payment is set but the node is not an agent. The final line
                // then returns base.Header for that case, just as it does when there is no
                // payment.
                string s = string.Empty;
                try
                {
                    if (KindOfPayment != null)
                    {
                        if (this.IsTopologyAgent)
                        {
                            s = s + "Агент : ";
                            // Owner is replaced by an RPointOfService built from the owner's ID so
                            // that Code can be read. For a payment whose typical kind has StringID
                            // "FictionPaymentType", the base header is shown in place of the owner
                            // name, and the payment name is left out.
                            KindOfPayment.Owner = new RPointOfService(KindOfPayment.Owner.ID);
                            s = s + (KindOfPayment.TypicalKindOfPayment.StringID != "FictionPaymentType"
                              ? (KindOfPayment.Owner.Name + ". CODE: " + (KindOfPayment.Owner as RPointOfService).Code)
                              : (base.Header + ". CODE: " + (KindOfPayment.Owner as RPointOfService).Code));

                            // For example, owner "North", code 5 and payment "Rent" give "Агент :
                            // North. CODE: 5 ( Вид платежа:  Rent ) ".
                            if (KindOfPayment != null && KindOfPayment.TypicalKindOfPayment.StringID != "FictionPaymentType")
                            {
                                s = s + " ( Вид платежа:  " + KindOfPayment.Name + " ) ";
                            }

                        }
                    }
                    else
                    {
                        s = s + base.Header;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception above, including one from reading KindOfPayment.Owner, leads
                    // to the same deleted marking and note as in HeaderLegal.
                    this.IsKindOfPaymentDeleted = true;
                    this.KindOfPayment.New = true;
                    s = base.Header + " (Платёж " + KindOfPayment.ID.ToString() + " удалён}";
                }
                return (s == string.Empty ? base.Header : s);
            }
            set
            {
                // HeaderLegal is notified as well, because it also falls back to base.Header.
                base.Header = value;
                RaisePropertyChanged(() => Header);
                RaisePropertyChanged(() => HeaderLegal);
            }
        }
    }

    //***меню
    public class RActionedKindOfPaymentMenu : QUARATOR.PresentationCore.RViewModelResources.RBaseActionedTypicalMenu
    {
        /// <summary>
        /// Holds every stored link between menu items and kinds of payment for this menu. bind
        /// reads it to attach payments, and SaveMenu changes and saves it.
        /// </summary>
        private RKindOfPaymentMenuItems m_KindOfPaymentMenuItems;
        private bool m_IsTopologyAgentMenu = false;

        public RActionedKindOfPaymentMenu(decimal MenuID, ICommand command, long menuTypeID, bool isTopologyAgentMenu)
            : base(MenuID, command, menuTypeID)
        {
            // The flag must be set before baseInit, because baseInit reads it to choose MenuType.
            // baseInit also creates the link collection that the next two lines configure and
            // load.
            IsTopologyAgentMenu = isTopologyAgentMenu;
            baseInit();
            this.KindOfPaymentMenuItems.MenuId = MenuID;
            this.KindOfPaymentMenuItems.Load();
        }

        /// <summary>
        /// Same as the other constructor, but with no action command for the items.
        /// </summary>
        public RActionedKindOfPaymentMenu(decimal MenuID, long menuTypeID, bool isTopologyAgentMenu)
            : base(MenuID, null, menuTypeID)
        {
            IsTopologyAgentMenu = isTopologyAgentMenu;
            baseInit();
            this.KindOfPaymentMenuItems.MenuId = MenuID;
            this.KindOfPaymentMenuItems.Load();
        }

        private void baseInit()
        {
            // MenuType is set from the flag alone, 3 for agent menus and 33 otherwise, whatever
            // menuTypeID was given to the base constructor.
            MenuType = this.IsTopologyAgentMenu ? 3 : 33;
            this.KindOfPaymentMenuItems = new RKindOfPaymentMenuItems();
        }

        public RKindOfPaymentMenuItems KindOfPaymentMenuItems
        {
            get { return m_KindOfPaymentMenuItems; }
            set { m_KindOfPaymentMenuItems = value; }
        }

        public bool IsTopologyAgentMenu
        {
            get
            { return m_IsTopologyAgentMenu; }
            set
            {
                m_IsTopologyAgentMenu = value;
                RaisePropertyChanged(() => IsTopologyAgentMenu);
            }
        }

        //-----end of properties-----
        
        public static RActionedKindOfPaymentMenu GetActionedKindOfPaymentMenuByName(string p_sMenuName)
        {
            // Runs the name lookup and returns the menu that the service builds. The result is
            // null when no ID comes back.
            RGetActionedKindOfPaymentMenuIdByNameService gamid = new RGetActionedKindOfPaymentMenuIdByNameService(p_sMenuName);
            gamid.Execute();

            return gamid.ActionedKindOfPaymentMenu;
        }

        protected override void bind(RTypicalMenuItem mi, RBaseVisualViewModelTreeItemWithObject parentActionMi, System.Collections.ObjectModel.ObservableCollection<QUARATOR.ViewModel.Core.IViewModelMenuItem> list)
        {
            // Items start collapsed and not brought into view. Children are bound recursively
            // before the payment is attached to this node.
            RActionedKindOfPaymentMenuItem actionMi = new RActionedKindOfPaymentMenuItem(mi, this.IsTopologyAgentMenu);
            actionMi.Parent = parentActionMi;
            actionMi.ItemCommand = ActionCommand;
            actionMi.IsBroughtIntoView = false;
            actionMi.IsExpanded = false;
            list.Add(actionMi);

            if (mi.ChildrenItems != null && mi.ChildrenItems.Count > 0)
            {
                actionMi.ChildrenItems = new System.Collections.ObjectModel.ObservableCollection<QUARATOR.ViewModel.Core.IViewModelMenuItem>();
                foreach (RTypicalMenuItem i_mi in mi.ChildrenItems)
                {
                    bind(i_mi, actionMi, actionMi.ChildrenItems);
                }
            }

            // Linear search, so binding n nodes costs n times the number of links. The first link
            // whose menu item ID matches this node supplies its payment, and nodes without a link
            // keep a null KindOfPayment.
            foreach (RKindOfPaymentMenuItem kopmi in this.KindOfPaymentMenuItems)
            {
                if (mi.ID == kopmi.MenuItem.ID)
                {
                    actionMi.KindOfPayment = kopmi.KindOfLegalPayment;
                    break;
                }
            }
        }

        public override RBaseVisualViewModelTreeItem AddNewElement(object curItem)
        {
            // The new node is marked New and given a placeholder header. curItem is cast with as,
            // so a value of another type reaches add_element as null.
            RActionedKindOfPaymentMenuItem actionedKopmi = new RActionedKindOfPaymentMenuItem(IsTopologyAgentMenu);
            actionedKopmi.Item.New = true;
            actionedKopmi.Header = "<<--Новый элемент-->>";
            return add_element(actionedKopmi, curItem as RActionedKindOfPaymentMenuItem);
        }

        public override QUARATOR.ViewModel.Core.RBaseVisualViewModelTreeItem AddNewSeparatorElement(object curItem)
        {
            // Built like AddNewElement but with the header "--". This method returns the created
            // item itself, not the value add_element returns.
            QUARATOR.ViewModel.Core.RBaseVisualViewModelTreeItem akopmi = new RActionedKindOfPaymentMenuItem(this.IsTopologyAgentMenu);
            ((akopmi as RActionedKindOfPaymentMenuItem) as QUARATOR.PresentationCore.RViewModelResources.RActionedMenuItem).Item.New = true;
            akopmi.Header = "--";
            add_element(akopmi, curItem as RActionedKindOfPaymentMenuItem);
            return akopmi;
        }

        public override void SaveMenu(IScriptState scriptState)
        {
            // The base menu is saved first. Link reconciliation then reads each node's Item.ID
            // after that save has run.
            base.SaveMenu(scriptState);

            // The cast in the loop means every top-level node must be an
            // RActionedKindOfPaymentMenuItem; any other type throws InvalidCastException.
            foreach (RActionedKindOfPaymentMenuItem akopmi in this.ObservableMenu)
                formKindOfPaymentMenuItemsList(akopmi);

        	// The links are saved in their own transaction, separate from the base save. On any
        	// exception that transaction is rolled back and the exception is passed on to the
        	// caller as an RGeneralException, as the base menu save does.
        	using (QUARATOR.Common.IRSaveProvider p = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    // начало транзакции сохранения РО класса
                    p.BeginTransaction(scriptState);

                    // Only links marked New or Deleted by the reconciliation carry changes. The
                    // base classes decide which records to write.
                    KindOfPaymentMenuItems.Save(p);
                    // подтверждение транзакции сохранения в БД
                    p.Commit();
                }
                catch (Exception ex)
                {
                    p.Rollback();
                    throw new RGeneralException("Ошибка сохранения списка объектов.", ex);
                }
            }
        }

        public override void SaveMenuAsCopy(IScriptState scriptState)
        {
            // Object links are cleared and the menu object is saved as a copy. Emptying
            // KindOfPaymentMenuItems means Find matches nothing, so SaveMenu then creates a new
            // link for every node that has a payment.
            this.Menu.ObjectLinkCollection.Clear();
            this.SaveMenuObjectAsCopy();

            this.KindOfPaymentMenuItems.Clear();

            this.SaveMenu(scriptState);
        }

        public override RBaseVisualViewModelTreeItem DeleteElement(object curItem)
        {
            // The node's payment is cleared before the base deletion. A value that is not an
            // RActionedKindOfPaymentMenuItem becomes null and is ignored by UnbindKindOfPayment.
            this.UnbindKindOfPayment(curItem as RActionedKindOfPaymentMenuItem);
            return base.DeleteElement(curItem);
        }

        private void formKindOfPaymentMenuItemsList(RActionedKindOfPaymentMenuItem akopmi)
        {
            // The tree is compared with the stored links, keyed by the node's menu item ID. No
            // link and a payment gives a new link. A link and no payment marks the link Deleted. A
            // link with a different payment ID gets the new payment and is marked New. A link with
            // the same payment ID, or no link and no payment, is left as it is.
            RKindOfPaymentMenuItem kopmi = this.KindOfPaymentMenuItems.Find(((RBaseVisualViewModelTreeItemWithObject)akopmi).Item.ID);

            if (kopmi == null)
            {
                if (akopmi.KindOfPayment != null)
                {
                    kopmi = new RKindOfPaymentMenuItem(((RBaseVisualViewModelTreeItemWithObject)akopmi).Item as RTypicalMenuItem, akopmi.KindOfPayment);
                    kopmi.New = true;
                    this.KindOfPaymentMenuItems.Add(kopmi);
                }
            }
            else
            {
                if (akopmi.KindOfPayment == null)
                {
                    kopmi.Deleted = true;
                }
                else if (kopmi.KindOfLegalPayment.ID != akopmi.KindOfPayment.ID)
                {
                    kopmi.KindOfLegalPayment = akopmi.KindOfPayment;
                    kopmi.New = true;
                }
            }

            // Children are reconciled after their parent, depth first. Each child must also be an
            // RActionedKindOfPaymentMenuItem.
            foreach (RActionedKindOfPaymentMenuItem defMi in akopmi.ChildrenItems)
                formKindOfPaymentMenuItemsList(defMi);
        }

        public virtual void BindNewKindOfPayment(RActionedKindOfPaymentMenuItem akopmi, RKindOfLegalPayment kolp)
        {
            // The previous payment is unbound first, and the new one is marked New before it is
            // attached.
            UnbindKindOfPayment(akopmi);

            kolp.New = true;
            akopmi.KindOfPayment = kolp;

            // For ordinary menus, the header is set at once to the name of the legal agreement's
            // owner, which also notifies Header and HeaderLegal. Agent menus build their text in
            // the Header getter.
            if (!IsTopologyAgentMenu)
            {
                RLegalAgree la = new RLegalAgree(akopmi.KindOfPayment.Owner.ID, 0L);
                akopmi.KindOfPayment.Owner = la;
                akopmi.Header = ((IName)la.Owner).Name;
            }
        }

        public virtual void UnbindKindOfPayment(RActionedKindOfPaymentMenuItem akopmi)
        {
            // Only the node's in-memory reference is cleared. The stored link is marked Deleted
            // when SaveMenu next visits this node.
            if (akopmi != null)
                akopmi.KindOfPayment = null;
        }
    }

    //*** вспомогательная

    //--вход/выход - реализованный интерфейс с методами
    public class RObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Items are added one at a time, so CollectionChanged fires once for each item added.
        /// </summary>
        public void AddRange(RObservableCollection<T> part2)
        {
            foreach (T item in part2)
                this.Add(item);
        }

    }

    #region Converters

    //---проверяем поле договора внешней системы и указываем путь
    [ValueConversion(typeof(RActionedKindOfPaymentMenuItem), typeof(string))]
    public class KindOfPaymentElementConverter : IValueConverter
    {
        //---операция переобразование типа объекта в строку
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The result is "0" for a null item or a node with no payment, "1" for a node with a
            // payment, and "2" when the payment's Name is empty or reading it throws. A value of
            // any other type fails at the cast, outside the try block.
            RActionedKindOfPaymentMenuItem tm = (RActionedKindOfPaymentMenuItem)value;
            string path = "0";
            if (tm != null)
            {
                try
                {
                    path = (tm.KindOfPayment != null ? "1" : "0");
                    if (tm.KindOfPayment != null && tm.KindOfPayment.Name == string.Empty)
                    {
                        path = "2";
                    }
                }
                catch (Exception ex)
                {
                    path = "2";
                }
            }
            return path;
        }

        public object ConvertBack(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            // Only one-way use is supported: ConvertBack always returns null.
            return null;
        }
    }

    #endregion

    /*Для выполнения вызова сервиса*/

    //------вызов сервиса
    //---указываем имя SQL-запроса
    [RServiceName("MENU_MANAGER.Menu_GetIdByName", AutoAddErrorParam = false)]
    internal class RGetActionedKindOfPaymentMenuIdByNameService : RExecServiceAdapter
    {
        private decimal? nMenuId;
        private string sMenuName;

        public RGetActionedKindOfPaymentMenuIdByNameService(string p_sMenuName)
        {
            sMenuName = p_sMenuName;
        }
        /// <summary>
        /// A null name is replaced by an empty string, which is stored and then sent as p_sTONM.
        /// </summary>
        [RServiceProperty("p_sTONM")]
        private string TONM
        {
            get
            {
                if (sMenuName == null) { sMenuName = string.Empty; }
                return sMenuName;
            }
        }

        /// <summary>
        /// This is an output parameter. It stays null when the procedure returns no ID, and
        /// ActionedKindOfPaymentMenu checks for that case.
        /// </summary>
        [RServiceProperty("p_nMenuId", OutDbType = DbParameterType.LongInteger, Direction = ParameterDirection.Output)]
        private decimal? MenuId
        {
            get
            {
                return nMenuId;
            }
            set
            {
                nMenuId = value;
            }
        }

        [RNonServiceProperty]
        public RActionedKindOfPaymentMenu ActionedKindOfPaymentMenu
        {
            get
            {
                // Each read builds a new menu, with type ID 211 and the agent flag set, and that
                // menu's constructor loads its links from the database.
                if (!MenuId.HasValue)
                {
                    return null;
                }
                else
                {
                    return new RActionedKindOfPaymentMenu(MenuId.Value, 211, true); //типовое меню
                }
            }
        }
    }
}
