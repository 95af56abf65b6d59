using System;
using System.Data;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// A typical menu: the root of a tree of menu items (<see cref="RTypicalMenuItem"/>), kept by the
    /// menu manager with its purpose (MNMD) and the codes of the systems that use it.
    /// </summary>
    [RHierarchicalItemProperties("Items", "OrdinalNumber", "ParentItemID", "MenuID", "MenuType")]
    [RLoadProcedure("MENU_MANAGER.GetMenu", ThisOnly = true)]
    [RSavedProcedure("MENU_MANAGER.SaveMenu", ThisOnly = true)]
    [RDeleteProcedure("MENU_MANAGER.DeleteMenu", ThisOnly = true)]
    [RSavedClassProperty("p_MenuID", "p_nMNTP", "ID", LoadOraType = DbParameterType.ftInteger, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.ftInteger, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("p_MenuTypeID", "p_nOBTP", "TypeID", LoadOraType = DbParameterType.ftInteger, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.ftInteger, SavedDirection = ParameterDirection.Input)]
    [RSavedClassProperty("N14NAME", "p_nNAME", "Name")]
    [RSavedClassProperty("", "p_nNew", "New")]
    public class RTypicalMenu : RHierarchicalObject
    {
        private RTypicalMenuItems m_Items;
        private decimal m_MNMD;
        private string m_SystemsCodes = string.Empty;
        private bool m_IsStandart;

        public RTypicalMenu()
            : base()
        {
        }

        public RTypicalMenu(decimal id, long typeID)
            : base(id)
        {
            SetTypeID(typeID);
        }

        /// <summary>
        /// Системное назначение меню
        /// </summary>
        [RSavedProperty("N14MNMD", "p_nMNMD")]
        public decimal MNMD
        {
            get { CheckLoad(); return m_MNMD; }
            set
            {
                m_MNMD = value;
                NotifyPropertyChanged(() => MNMD);
            }
        }

        /// <summary>
        /// Codes of the systems that use the menu, one letter each (R, S, A, M).
        /// </summary>
        [RSavedProperty("N14SUSE", "p_nSUSE")]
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
        /// The menu is a standard one (shipped with the system, changed by developers only); the
        /// column is named after the code's conventions.
        /// </summary>
        [RSavedProperty("N14STND", "p_nSTND")]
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
        /// The top items of the menu; each holds its own children. A new menu starts empty, a
        /// stored one reads its structure by its ID and type.
        /// </summary>
        [XmlIgnore]
        [RLinkCollectionProperty("MenuID", "ID")]
        [RLinkCollectionProperty("MenuTypeID", "TypeID")]
        public RTypicalMenuItems Items
        {
            get
            {
                if (m_Items == null)
                {
                    if (New)
                        m_Items = new RTypicalMenuItems(ID, TypeID);
                    else
                        m_Items = (RTypicalMenuItems)StdGet(m_Items, "Items");
                }
                return m_Items;
            }
            set
            {
                m_Items = value;
            }
        }

        /// <summary>
        /// Finds an item anywhere in the tree by its ID; null when there is none.
        /// </summary>
        public RTypicalMenuItem FindMenuItemByID(decimal menuItemID)
        {
            return FindMenuItemByID(Items, menuItemID);
        }

        private static RTypicalMenuItem FindMenuItemByID(RTypicalMenuItems items, decimal menuItemID)
        {
            if (items == null)
                return null;
            RTypicalMenuItem result = items.Find(menuItemID);
            if (result == null)
            {
                foreach (RTypicalMenuItem item in items)
                {
                    result = FindMenuItemByID(item.ChildrenItems, menuItemID);
                    if (result != null)
                        break;
                }
            }
            return result;
        }
    }
}
