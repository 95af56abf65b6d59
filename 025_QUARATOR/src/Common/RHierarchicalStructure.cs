/*
 * Defines a persisted tree. RHierarchicalStructureItem is a node, RHierarchicalStructure is a root
 * with an owner, and RHierarchicalStructureItems is the collection that holds a node's children.
 * Attributes map properties to C55 columns and parameters and name the HIERARCHIC_STRUCTURE stored
 * procedures that load, save and delete each class. The node and collection attributes both name
 * Items, OrderNumber and ParentID, so the base classes cascade saves into Items, stamp children
 * with their parent's ID and order, nest flat rows by ParentID after a load, and sort them by
 * OrderNumber.
 */
using System;
using System.Data;

using QUARATOR.Interfaces;

namespace QUARATOR.Common
{
    #region Представление: RHierarchicalStructure
    #region Описание элемента иерархической структуры: RHierarchicalStructure

    /// <summary>
    /// Объект иерархической структуры.
    /// Отвечает за корневой элемент, владельца и.т.д
    /// </summary>
    [RSavedClassProperty("C55NDID", "p_C55NDID", "ID", LoadOraType = DbParameterType.InInt, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.InInt, SavedDirection = ParameterDirection.InputOutput)]

    [RSavedClassProperty("p_C55TPID", "p_C55TPID", "TypeID", LoadOraType = DbParameterType.InInt, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.InInt, SavedDirection = ParameterDirection.Input)]

    [RSavedProcedure("HIERARCHIC_STRUCTURE.SaveHierarchicStructureItem", ThisOnly = true)]
    [RSavedClassProperty("C55CSDS", "p_C55CSDS", "Name")]
    [RHierarchicalItemProperties("Items", "OrderNumber", "ParentID", "", "TypeID")]
    [RLoadProcedure("HIERARCHIC_STRUCTURE.GetHierarchicStructureItem", ThisOnly = true)]
    [RDeleteProcedure("HIERARCHIC_STRUCTURE.DeleteHierarchicStructureItem", ThisOnly = true)]
    public class RHierarchicalStructureItem : RHierarchicalObject
    {
        #region Fields

        private string description;
        private RHierarchicalStructureItems structureItems;

        private bool isExpanded;

        #endregion

        #region Constructor

        public RHierarchicalStructureItem()
            : base()
        { }

        public RHierarchicalStructureItem(decimal id)
            : base(id)
        {
            ID = id;
        }
        #endregion

        #region Methods

        protected override void Initialize()
        {
            base.Initialize();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Named as the parent link in both hierarchy attributes. When this value is positive,
        /// OnCollectionFilled nests the node under the node whose ID equals it, and the save path
        /// overwrites it with the parent's ID.
        /// </summary>
        [RSavedProperty("C55PRID", "p_C55PRID")]
        public decimal ParentID { get; set; }

        /// <summary>
        /// Named as the ordinal property. Siblings are sorted by it after a load and renumbered 1,
        /// 2, 3 in their current order when their collection is saved, so hand-set values are
        /// replaced.
        /// </summary>
        [RSavedProperty("C55ORDN", "p_C55ORDN")]
        public decimal OrderNumber { get; set; }

        [RSavedProperty("C55CLDS", "p_C55CLDS")]
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                NotifyPropertyChanged(() => Description);
            }
        }

        [RSavedProperty("C55PARM", "p_C55PARM")]
        public string Parameters { get; set; }

        [RSavedProperty("C55LEVL", "")]
        public int Level { get; set; }

        [RSavedProperty("C55OWNR", "p_C55OWNR")]
        public decimal OwnerID { get; set; }

       [RSavedProperty("C55OWST", "p_C55OWST")]
        public Int64 OwnerTypeID { get; set; }

        #region Items

        /// <summary>
        /// Never returns null: CheckLoad runs on every read, and an empty collection is created
        /// when none exists. This is the property named by ChildrenCollection, so the save and
        /// delete cascades and the post-load regrouping all go through it.
        /// </summary>
        [RLinkCollectionProperty("MenuID", "ID")]
        [RLinkCollectionProperty("MenuTypeID", "TypeID")]
        public virtual RHierarchicalStructureItems Items
        {
            get
            {
                CheckLoad();
                if (structureItems == null)
                {
                    structureItems = new RHierarchicalStructureItems();
                }
                return structureItems;
            }
            set
            {
                structureItems = value;
            }
        }

        #endregion

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                NotifyPropertyChanged(() => IsExpanded);
            }
        }

        #endregion

        #region Получение соответствующего пункта меню по его ID

        /// <summary>
        /// Depth-first search: returns this node when its ID matches; otherwise returns the first
        /// match in the children's subtrees, or null. Reading Items on each visited node runs
        /// CheckLoad and leaves an empty collection on leaves.
        /// </summary>
        public RHierarchicalStructureItem GetItem(decimal ItemID)
        {
            RHierarchicalStructureItem item = null;
            if (ID == ItemID)
            {
                return this;
            }

            foreach (RHierarchicalStructureItem itm in Items)
            {
                item = itm.GetItem(ItemID);
                if (item != null)
                {
                    break;
                }
            }
            return item;
        }

        #endregion

        protected override void VirtLoad(IDataRecord reader)
        {
            // ID and TypeID are set from the C55NDID and C55TPID columns before the base load;
            // Convert.ToDecimal and Convert.ToInt64 throw on DBNull, so both columns must hold
            // values.
            SetID(Convert.ToDecimal(reader["C55NDID"]));
            SetTypeID(Convert.ToInt64(reader["C55TPID"])); 
            base.VirtLoad(reader);
        }
    }

    #endregion

    #region Описание структуры целиком

    /// <summary>
    /// Объект иерархической структуры
    /// Отвечает за структуру, типа дерева
    /// </summary>
    [RHierarchicalItemProperties("Items", "OrdinalNumber", "ParentItemID", "MenuID", "MenuType") ]
    // Механизм выборки данных агрегированного объекта
    [RLoadProcedure("HIERARCHIC_STRUCTURE.GetHierarchicStructure", ThisOnly = true)]
    // Описание хранимой процедуры сохранения объекта 
    [RSavedProcedure("HIERARCHIC_STRUCTURE.SaveHierarchicStructure", ThisOnly = true)]
    // Описание хранимой процедуры удаления объекта 
    [RDeleteProcedure("HIERARCHIC_STRUCTURE.DeleteHierarchicStructure", ThisOnly = true)]
    // Описание свойств объекта для работы пакета с объектами 
    [RSavedClassProperty("p_C55NDID", "p_C55NDID", "ID",
        SavedOraType = DbParameterType.InInt, SavedDirection = ParameterDirection.InputOutput)]

    [RSavedClassProperty("C55CSDS", "p_C55CSDS", "Name")]
    [RSavedClassProperty("p_C55TPID", "p_C55TPID", "TypeID", LoadOraType = DbParameterType.InInt,
        LoadDirection = ParameterDirection.Input,
        SavedOraType = DbParameterType.InInt, SavedDirection = ParameterDirection.Input)]
    public class RHierarchicalStructure : RHierarchicalStructureItem
    {
        #region Fields
        private RObject owner;
        private RHierarchicalStructureItems structureItems;
        #endregion
        #region Constructor

        public RHierarchicalStructure()
            : base()
        { }

        /// <summary>
        /// TypeID is set after the base constructor runs; the class attributes send it as p_C55TPID
        /// when loading and saving.
        /// </summary>
        public RHierarchicalStructure(Int64 typeID)
            : base()
        {
            TypeID = typeID;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Declared again with the same columns, hiding the inherited OwnerID and OwnerTypeID.
        /// </summary>
        [RSavedProperty("C55OWNR", "p_C55OWNR")]
        public decimal OwnerID { get; set; }

       [RSavedProperty("C55OWST", "p_C55OWST")]
        public Int64 OwnerTypeID { get; set; }

        /// <summary>
        /// Loaded lazily: CheckLoad runs first; then a new object gets a blank RObject, while a
        /// stored one fetches Owner through StdGet. The result is cached until the setter replaces
        /// it.
        /// </summary>
        public RObject Owner
        {
            get
            {
                if (owner == null)
                {
                    CheckLoad();
                    if (this.New)
                    {
                        owner = new RObject();
                    }
                    else
                    {
                        owner = (RObject)StdGet(owner, "Owner");
                    }
                }
                return owner;
            }
            set
            {
                owner = value;
            }
        }

        #region Items

        /// <summary>
        /// Hides the inherited Items and uses different link properties. Unlike the inherited one,
        /// it calls CheckLoad only on the first read; a stored root fetches its items through
        /// StdGet, while a new one starts empty. Its structureItems field is separate from the one
        /// in RHierarchicalStructureItem.
        /// </summary>
        [RLinkCollectionProperty("TypeID", "TypeID")]
        [RLinkCollectionProperty("NodeID", "ID")]
        public RHierarchicalStructureItems Items
        {
            get
            {
                if (structureItems == null)
                {
                    CheckLoad();
                    if (this.New)
                    {
                        structureItems = new RHierarchicalStructureItems();

                    }
                    else
                    {
                        structureItems = (RHierarchicalStructureItems)StdGet(structureItems, "Items");
                    }
                }
                return structureItems;
            }
            set
            {
                structureItems = value;
            }
        }

        #endregion

        #endregion
    }

    #endregion
    #endregion


    #region Представление: RHierarchicalStructureItem

    /// <summary>
    /// Объект иерархической структуры
    /// </summary>
    [RReadCollection("HIERARCHIC_STRUCTURE.GetHierarchicStructureItems", ColID = "C55NDID", ThisOnly = true)]
    [RHierarchicalCollectionProperties("Items", "OrderNumber", "ParentID")]
    public class RHierarchicalStructureItems : RHierarchicalObjectCollection<RHierarchicalStructureItem>
    {
        public RHierarchicalStructureItems()
            : base()
        { }

        [RServiceProperty("p_C55NDID")]
        public decimal NodeID { get; set; }

        [RServiceProperty("p_C55TPID")]
        public decimal TypeID { get; set; }

        #region Поиск определённого пункта (агрегированного объекта) в коллекции

        /// <summary>
        /// Поиск особого пункта меню по его ID
        /// </summary>
        internal RHierarchicalStructureItem Find(decimal menuItemID)
        {
            // Searches this level only, not nested collections, and returns the first item with a
            // matching ID, or null; RHierarchicalStructureItem.GetItem searches a whole subtree.
            RHierarchicalStructureItem menuItem = null;
            foreach (RHierarchicalStructureItem item in this)
            {
                if (item.ID == menuItemID)
                {
                    menuItem = item;
                    break;
                }
            }
            return menuItem;
        }

        #endregion
    }

    #endregion
}
