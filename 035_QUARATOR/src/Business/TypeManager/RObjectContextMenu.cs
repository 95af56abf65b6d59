using System;
using System.Data;
using System.Xml;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// A typical menu attached to an owner object (a state or a report, P12STID and P12OBTP),
    /// together with the transitions bound to its items (<see cref="RObjectContextMenuItems"/>).
    /// </summary>
    [RLoadProcedure("MENU_MANAGER.GetObjectMenu", ThisOnly = true)]
    [RSavedProcedure("MENU_MANAGER.SaveObjectMenu", ThisOnly = true)]
    [RDeleteProcedure("MENU_MANAGER.DeleteObjectMenu", ThisOnly = true)]
    [RSavedClassProperty("P12OMID", "p_nOMID", "ID", LoadOraType = DbParameterType.BigInt, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.BigInt, SavedDirection = ParameterDirection.InputOutput)]
    public class RObjectContextMenu : RObject, IRObjectContextMenu
    {
        private RTypicalMenu m_MainMenu;
        private decimal m_OwnerID;
        private decimal m_OwnerTypeID;
        private IObject m_OwnerObject;
        private string m_SystemsCodes = string.Empty;
        private bool m_IsStandart;
        private RObjectContextMenuItems m_Items;

        public RObjectContextMenu()
            : base()
        {
        }

        /// <summary>
        /// A stored menu of the owner with the given id and type.
        /// </summary>
        public RObjectContextMenu(decimal id, decimal ownerID, decimal ownerTypeID)
            : base(id)
        {
            m_OwnerID = ownerID;
            m_OwnerTypeID = ownerTypeID;
        }

        /// <summary>
        /// The typical menu whose items make up this menu.
        /// </summary>
        [RSavedProperty("P12MNID", "p_nMNID", "ID")]
        public RTypicalMenu MainMenu
        {
            get
            {
                CheckLoad();
                m_MainMenu = (RTypicalMenu)StdGet(m_MainMenu, "MainMenu");
                return m_MainMenu;
            }
            set
            {
                m_MainMenu = value;
                NotifyPropertyChanged(() => MainMenu);
            }
        }

        [RSavedProperty("P12STID", "p_nSTID")]
        public decimal OwnerID
        {
            get { CheckLoad(); return m_OwnerID; }
            set { m_OwnerID = value; }
        }

        [RSavedProperty("P12OBTP", "p_nOBTP")]
        public decimal OwnerTypeID
        {
            get { CheckLoad(); return m_OwnerTypeID; }
            set { m_OwnerTypeID = value; }
        }

        /// <summary>
        /// The object the menu belongs to; a stored menu gets it from the factory by its owner's
        /// id and type.
        /// </summary>
        public IObject OwnerObject
        {
            get
            {
                if (m_OwnerObject == null && OwnerID != 0)
                    m_OwnerObject = RBusinessObjectFactory.Current.GetObject(OwnerID, (long)OwnerTypeID) as IObject;
                return m_OwnerObject;
            }
            set
            {
                m_OwnerObject = value;
                m_OwnerID = value != null ? value.ID : 0;
                m_OwnerTypeID = value != null ? value.TypeID : 0;
                m_Items = null;
            }
        }

        /// <summary>
        /// Codes of the systems that show the menu, one letter each (R, S, A, M).
        /// </summary>
        [RSavedProperty("P12SUSE", "p_sSUSE")]
        public string SystemsCodes
        {
            get { CheckLoad(); return m_SystemsCodes ?? string.Empty; }
            set
            {
                m_SystemsCodes = value;
                NotifyPropertyChanged(() => SystemsCodes);
            }
        }

        /// <summary>
        /// The menu is a standard one (shipped with the system, changed by developers only).
        /// </summary>
        [RSavedProperty("P12STND", "p_nSTND")]
        public bool IsStandart
        {
            get { CheckLoad(); return m_IsStandart; }
            set
            {
                m_IsStandart = value;
                NotifyPropertyChanged(() => IsStandart);
            }
        }

        /// <summary>
        /// The bindings of the menu's items to the owner's transitions; a new menu starts empty.
        /// </summary>
        public RObjectContextMenuItems ListObjectContextMenuItems
        {
            get
            {
                if (m_Items == null)
                {
                    RObjectContextMenuItems items = new RObjectContextMenuItems();
                    items.MenuID = ID;
                    items.ObjectID = OwnerID;
                    items.ObjectTypeID = OwnerTypeID;
                    if (!New)
                        items.Load();
                    m_Items = items;
                }
                return m_Items;
            }
            set { m_Items = value; }
        }

        IObjectContextMenuItems IRObjectContextMenu.ListObjectContextMenuItems
        {
            get { return ListObjectContextMenuItems as IObjectContextMenuItems; }
            set { ListObjectContextMenuItems = value as RObjectContextMenuItems; }
        }

        ITypicalMenu IRObjectContextMenu.MainMenu
        {
            get { return MainMenu as ITypicalMenu; }
            set { MainMenu = value as RTypicalMenu; }
        }

        /// <summary>
        /// Deletes the menu with its item bindings.
        /// </summary>
        public void DeleteByObject(IRSaveProvider provider)
        {
            Deleted = true;
            Delete(provider);
        }

        /// <summary>
        /// Saves the menu and its item bindings; a menu without an owner is saved for the given type.
        /// </summary>
        public void SaveByObject(IRSaveProvider provider, IType typeObject)
        {
            if (OwnerID == 0 && typeObject != null)
                OwnerObject = typeObject;
            Save(provider);
            ListObjectContextMenuItems.Save(provider);
        }

        public string GetXML()
        {
            return GetXml().OuterXml;
        }
    }

    /// <summary>
    /// Reads the context menus of one owner object.
    /// </summary>
    [RReadCollection("MENU_MANAGER.GetObjectMenues", ColID = "P12OMID", ThisOnly = true)]
    public class RObjectContextMenuList : RObjectCollection<RObjectContextMenu>
    {
        [RServiceProperty("p_ObjectID")]
        public decimal ObjectID { get; set; }

        [RServiceProperty("p_ObjectTypeID")]
        public decimal ObjectTypeID { get; set; }
    }
}
