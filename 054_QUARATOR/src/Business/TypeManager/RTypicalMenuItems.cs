/*
 * Holds a tree of typical menu items along with a menu ID and menu type ID, both zero unless given
 * to the constructor or set. Find looks up one item by ID among the items this collection
 * enumerates. FindSpecialCommandsDuplicates passes the collection to FormHotKeyDictionary, which
 * walks the whole tree and groups items by hot key. It then keeps only the hot keys that more than
 * one item shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager
{
    [RReadCollection("MENU_MANAGER.GetMenuStructure", ColID = "N13ITID", ThisOnly = true)]
    [XmlRoot(ElementName = "MenuItems")]
    [RHierarchicalCollectionProperties("ChildrenItems", "OrdinalNumber", "ParentItemID")]
    public class RTypicalMenuItems : RHierarchicalObjectCollection<RTypicalMenuItem>
    {
        private decimal m_menuId;

        private decimal m_menuTypeId;

        public RTypicalMenuItems()
        {
            this.m_menuId = new decimal(0);
            this.m_menuTypeId = new decimal(0);
        }

        public RTypicalMenuItems(decimal menuId, decimal menuTypeId)
        {
            this.m_menuId = menuId;
            this.m_menuTypeId = menuTypeId;
        }

        [RServiceProperty("p_menuID")]
        [XmlIgnore]
        public decimal MenuID
        {
            get
            {
                return this.m_menuId;
            }
            set
            {
                this.m_menuId = value;
            }
        }

        [RServiceProperty("p_menuTypeID")]
        [XmlIgnore]
        public decimal MenuTypeID
        {
            get
            {
                return this.m_menuTypeId;
            }
            set
            {
                this.m_menuTypeId = value;
            }
        }

        /// <summary>
        /// Checks only the items yielded by this collection's enumerator, not their ChildrenItems,
        /// and returns the first item whose ID matches, or null if none does.
        /// </summary>
        internal RTypicalMenuItem Find(decimal menuItemID)
        {
            RTypicalMenuItem foundMenuItem = null;
            using (IEnumerator<RTypicalMenuItem> enumerator = GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    RTypicalMenuItem typicalMenuItem = enumerator.Current;
                    if (typicalMenuItem.ID == menuItemID)
                    {
                        foundMenuItem = typicalMenuItem;
                        break;
                    }
                }
            }
            return foundMenuItem;
        }
        /// <summary>
        /// Works depth-first on typMiColl rather than this. An item with a null or empty hot key is
        /// left out, but its children are still visited.
        /// </summary>
        internal void FormHotKeyDictionary(RTypicalMenuItems typMiColl, Dictionary<string, List<RTypicalMenuItem>> hotKeyDictionary)
        {
            foreach (RTypicalMenuItem currentItem in typMiColl)
            {
                if (!string.IsNullOrEmpty(currentItem.HotKey))
                {
                    if (!hotKeyDictionary.ContainsKey(currentItem.HotKey))
                    {
                        hotKeyDictionary.Add(currentItem.HotKey, new List<RTypicalMenuItem>());
                    }
                    hotKeyDictionary[currentItem.HotKey].Add(currentItem);
                }
                FormHotKeyDictionary(currentItem.ChildrenItems, hotKeyDictionary);
            }
        }
        public Dictionary<string, List<RTypicalMenuItem>> FindSpecialCommandsDuplicates()
        {
            Dictionary<string, List<RTypicalMenuItem>> hotKeyDictionary = new Dictionary<string, List<RTypicalMenuItem>>();
            FormHotKeyDictionary(this, hotKeyDictionary);
            // The keys are copied to an array first, because removing entries while enumerating
            // Keys would throw. For example, if items A and C use "F2" and B uses "F3", the result
            // is {"F2": [A, C]}.
            string[] keysToRemove = (from pur in hotKeyDictionary.Keys
                                     where hotKeyDictionary[pur].Count <= 1
                                     select pur).ToArray<string>();
            for (int i = 0; i < keysToRemove.Count<string>(); i++)
            {
                hotKeyDictionary.Remove(keysToRemove[i]);
            }
            return hotKeyDictionary;
        }
    }
}
