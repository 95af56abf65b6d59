/*
 * Reads menu definitions from the database and maps database procedures onto properties, in both
 * cases through attributes or a hand-built query. RApplicationMainMenu loads its item tree through
 * a provider taken from the pool on first access and keeps it. The collection classes declare
 * their queries in attributes, and their service properties carry the bind values. The executer
 * and checker classes map each property to an input or output parameter of the procedure they
 * name. RObjectContextMenuItem ties a menu item to a transition object and fills itself from a
 * data record or an XML node. It resolves the transition object only when it is first read.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.ObjectManager;
using QUARATOR.Business.ObjectManager.DataBlock;
using QUARATOR.Business.TypeManager.Reglament;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Core;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// The menu ID is fixed at construction. Items are queried on the first read of Items and then
    /// reused.
    /// </summary>
    public class RApplicationMainMenu
    {
        #region fields

        private decimal m_MenuID;
        /// <summary>
        /// Stays null until a load succeeds and is never reset here, so later database changes are
        /// not seen by the same instance.
        /// </summary>
        private RMenuItems m_MenuItems;

        #endregion

        #region constructors

        public RApplicationMainMenu(decimal menuID)
        {
            m_MenuID = menuID;
        }

        #endregion constructors

        #region properties

        public decimal MenuID
        {
            get { return m_MenuID; }
        }

        public RMenuItems Items
        {
            get { return GetMenuItems(); }
        }

        #endregion

        /// <summary>
        /// Returns the cached collection if there is one; otherwise it runs the table-function
        /// query, builds the collection from the reader and stores it.
        /// </summary>
        private RMenuItems GetMenuItems()
        {
            RMenuItems result = m_MenuItems;

            if (result == null)
            {
                string sql = "";
                // Selects the same sixteen N13 columns as the collection queries below. The menu
                // ID is bound to :menuID and the second argument is the literal 1.
                sql = sql = @"select N13ITID,N13ORDN,N13HKEY,N13PRID,N13OPTP,N13NAME,N13MNTP,N13PICT,N13TIPS,N13PARM,N13FLAG,N13MNMD,N13LEVL,N13NIMG,N13ENAB,N13PRFL from table (MENU_MANAGER.GetMainOperationMenu(:menuID, 1))";
                RBaseCommand com = new RBaseCommand(sql);

                // The parameter name must match the :menuID placeholder in the query text.
                com.Parameters.Add("menuID", MenuID);

                // RMenuItems.Load consumes the reader inside both using blocks, while the provider
                // is still open. The reader is disposed before the provider goes back.
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    using (System.Data.IDataReader reader = provider.ExecuteReader(com.SQL, com.Parameters))
                    {
                        result = RMenuItems.Load(reader);
                    }
                }

                // The cache is assigned only after Load returns. If Load throws, the field stays
                // null and the next read of Items queries again. A null result is also requeried
                // on every read.
                m_MenuItems = result;
            }
            return result;
        }
    }

    #region common

    /// <summary>
    /// The service-property name BaseType matches the :BaseType placeholder in the query. Items are
    /// keyed by the N13ITID column.
    /// </summary>
    [RReadCollection("select N13ITID,N13ORDN,N13HKEY,N13PRID,N13OPTP,N13NAME,N13MNTP,N13PICT,N13TIPS,N13PARM,N13FLAG,N13MNMD,N13LEVL,N13NIMG,N13ENAB,N13PRFL from table (STATE_MACHINE.GetConstructorMenu(:BaseType))",
                         ThisOnly = true, Method = RReadMethod.Sql, ColID = "N13ITID")]
    [RHierarchicalCollectionProperties("ChildrenItems", "OrdinalNumber", "ParentItemID")]
    public class RConstructorMenuItems : RHierarchicalObjectCollection<RTypicalMenuItem>
    {
        private decimal m_baseType;

        [RServiceProperty("BaseType")]
        public decimal BaseType
        {
            get
            {
                return m_baseType;
            }
            set
            {
                m_baseType = value;
            }
        }

        public RConstructorMenuItems()
            : base()
        {
            // BaseType starts at 0 until a caller sets it.
            m_baseType = 0;
        }
    }

    /// <summary>
    /// The AgreeId property is registered under the name nAGID, which matches the :nAGID
    /// placeholder in this query.
    /// </summary>
    [RReadCollection("select N13ITID,N13ORDN,N13HKEY,N13PRID,N13OPTP,N13NAME,N13MNTP,N13PICT,N13TIPS,N13PARM,N13FLAG,N13MNMD,N13LEVL, N13NIMG,N13ENAB,N13PRFL from table(MENU_MANAGER.GetAgreeMenu(:nAGID))",
                     ThisOnly = true, Method = RReadMethod.Sql, ColID = "N13ITID")]
    [RHierarchicalCollectionProperties("ChildrenItems", "OrdinalNumber", "ParentItemID")]
    public class RBaseAgreeMenuItems : RHierarchicalObjectCollection<RTypicalMenuItem>
    {
        private decimal m_AgreeId;

        [RServiceProperty("nAGID")]
        public decimal AgreeId
        {
            get { return m_AgreeId; }
            set { m_AgreeId = value; }
        }

        public RBaseAgreeMenuItems()
            : base()
        {
            m_AgreeId = 0;
        }
    }

    /// <summary>
    /// This query has no bind placeholders, which is why the class declares no service properties.
    /// </summary>
    [RReadCollection("select N13ITID,N13ORDN,N13HKEY,N13PRID,N13OPTP,N13NAME,N13MNTP,N13PICT,N13TIPS,N13PARM,N13FLAG,N13MNMD,N13LEVL, N13NIMG,N13ENAB,N13PRFL from table(STATE_MACHINE.ConvertTransitionListToMenu(STATE_MACHINE.GetTransitionList))",
                         ThisOnly = true, Method = RReadMethod.Sql, ColID = "N13ITID")]
    [RHierarchicalCollectionProperties("ChildrenItems", "OrdinalNumber", "ParentItemID")]
    public class RComplexTransitionsMenuItems : RHierarchicalObjectCollection<RTypicalMenuItem>
    {
        public RComplexTransitionsMenuItems()
            : base()
        {
        }
    }

    #region act

    /// <summary>
    /// Every property here is an input parameter of the named procedure. The inputs are those of
    /// TransitionExecuter plus p_nP01TPID. Unlike the next two executers, this one sets ThisOnly
    /// and AutoAddErrorParam.
    /// </summary>
    [RServiceName("STATE_MACHINE.ExecuteConstructorTransition2", ThisOnly = true,AutoAddErrorParam=true)]
    public class ConstructorTransitionsExecuter : RExecServiceAdapter
    {
        private decimal m_IdCreatedType;
        private decimal m_IdPerson;
        private decimal m_IdWorkplace;
        private decimal m_IdDepartment;
        private DateTime m_OperDate;
        private string m_TransitionName;

        [RServiceProperty("p_nP01TPID", OutDbType = DbParameterType.BigInt, Direction = System.Data.ParameterDirection.Input)]
        public decimal IdCreatedType
        {
            get { return m_IdCreatedType; }
            set { m_IdCreatedType = value; }
        }

        [RServiceProperty("p_sP09NAME", OutDbType = DbParameterType.VarChar, Direction = System.Data.ParameterDirection.Input)]
        public string TransitionName
        {
            get { return m_TransitionName; }
            set { m_TransitionName = value; }
        }



        [RServiceProperty("p_nEMID", OutDbType = DbParameterType.BigInt, Direction = System.Data.ParameterDirection.Input)]
        public decimal IdPerson
        {
            get { return m_IdPerson; }
            set { m_IdPerson = value; }
        }

        [RServiceProperty("p_nOFID", OutDbType = DbParameterType.BigInt, Direction = System.Data.ParameterDirection.Input)]
        public decimal IdWorkplace
        {
            get { return m_IdWorkplace; }
            set { m_IdWorkplace = value; }
        }

        [RServiceProperty("p_nOWID", OutDbType = DbParameterType.BigInt, Direction = System.Data.ParameterDirection.Input)]
        public decimal IdDepartment
        {
            get { return m_IdDepartment; }
            set { m_IdDepartment = value; }
        }

        [RServiceProperty("p_dtOperDate", OutDbType = DbParameterType.Date, Direction = System.Data.ParameterDirection.Input)]
        public DateTime OperDate
        {
            get { return m_OperDate; }
            set { m_OperDate = value; }
        }
    }

    /// <summary>
    /// Maps five inputs: transition name, person, workplace, department and operation date.
    /// </summary>
    [RServiceName("STATE_MACHINE.ExecuteTransition")]
    public class TransitionExecuter : RExecServiceAdapter
    {
        private decimal m_IdPerson;
        private decimal m_IdWorkplace;
        private decimal m_IdDepartment;
        private DateTime m_OperDate;
        private string m_TransitionName;

        [RServiceProperty("p_sP09NAME", OutDbType = DbParameterType.VarChar, Direction = System.Data.ParameterDirection.Input)]
        public string TransitionName
        {
            get { return m_TransitionName; }
            set { m_TransitionName = value; }
        }



        [RServiceProperty("p_nEMID", OutDbType = DbParameterType.BigInt, Direction = System.Data.ParameterDirection.Input)]
        public decimal IdPerson
        {
            get { return m_IdPerson; }
            set { m_IdPerson = value; }
        }

        [RServiceProperty("p_nOFID", OutDbType = DbParameterType.BigInt, Direction = System.Data.ParameterDirection.Input)]
        public decimal IdWorkplace
        {
            get { return m_IdWorkplace; }
            set { m_IdWorkplace = value; }
        }

        [RServiceProperty("p_nOWID", OutDbType = DbParameterType.BigInt, Direction = System.Data.ParameterDirection.Input)]
        public decimal IdDepartment
        {
            get { return m_IdDepartment; }
            set { m_IdDepartment = value; }
        }

        [RServiceProperty("p_dtOperDate", OutDbType = DbParameterType.Date, Direction = System.Data.ParameterDirection.Input)]
        public DateTime OperDate
        {
            get { return m_OperDate; }
            set { m_OperDate = value; }
        }
    }

    /// <summary>
    /// Its mapped inputs are the operation ID p_nOPTP plus the same person, workplace, department
    /// and date parameters as the other executers. It maps no transition-name parameter.
    /// </summary>
    [RServiceName("STATE_MACHINE.ExecuteOperation")]
    public class AgreeTransitionExecuter : RExecServiceAdapter
    {
        private decimal m_OperationId;
        private decimal m_IdPerson;
        private decimal m_IdWorkplace;
        private decimal m_IdDepartment;
        private DateTime m_OperDate;
        private string m_TransitionName;

        [RServiceProperty("p_nOPTP", OutDbType = DbParameterType.BigInt, Direction = System.Data.ParameterDirection.Input)]
        public decimal OperationId
        {
            get { return m_OperationId; }
            set { m_OperationId = value; }
        }


        [RServiceProperty("p_nEMID", OutDbType = DbParameterType.BigInt, Direction = System.Data.ParameterDirection.Input)]
        public decimal IdPerson
        {
            get { return m_IdPerson; }
            set { m_IdPerson = value; }
        }

        [RServiceProperty("p_nOFID", OutDbType = DbParameterType.BigInt, Direction = System.Data.ParameterDirection.Input)]
        public decimal IdWorkplace
        {
            get { return m_IdWorkplace; }
            set { m_IdWorkplace = value; }
        }

        [RServiceProperty("p_nOWID", OutDbType = DbParameterType.BigInt, Direction = System.Data.ParameterDirection.Input)]
        public decimal IdDepartment
        {
            get { return m_IdDepartment; }
            set { m_IdDepartment = value; }
        }

        [RServiceProperty("p_dtOperDate", OutDbType = DbParameterType.Date, Direction = System.Data.ParameterDirection.Input)]
        public DateTime OperDate
        {
            get { return m_OperDate; }
            set { m_OperDate = value; }
        }
    }
    /// <summary>
    /// The query takes no bind values. Each row's ID column fills one ROperationId.
    /// </summary>
    [RReadCollection("select ID from table (STATE_MACHINE.GetStartedOperationList)", Method = RReadMethod.Sql)]
    public class OperationIdListGetter : RBaseObjectCollection<ROperationId>
    {

    }

    /// <summary>
    /// Holds one value, read from the ID column.
    /// </summary>
    public class ROperationId : RBaseObject
    {
        private decimal m_id;
        [RSavedProperty("ID")]
        public decimal ID
        {
            get { return m_id; }
            set { m_id = value; }
        }
    }

    #endregion

    #region obj

    /// <summary>
    /// TypeID and ID are sent as inputs. StateID is the only parameter declared as Output.
    /// </summary>
    [RServiceName("STATE_MACHINE.CheckSelectedObjectsUniformity", ThisOnly = true, AutoAddErrorParam = true)]
    public class RObjectStateChecker : RExecServiceAdapter
    {
        private decimal m_ID;
        private decimal m_TypeID;
        private decimal m_StateID;

        [RServiceProperty("p_stateId", OutDbType = DbParameterType.BigInt, Direction = System.Data.ParameterDirection.Output)]
        public decimal StateID
        {
            get { return m_StateID; }
            set { m_StateID = value; }
        }

        [RServiceProperty("p_typeId", OutDbType = DbParameterType.BigInt, Direction = System.Data.ParameterDirection.Input)]
        public decimal TypeID
        {
            get { return m_TypeID; }
            set { m_TypeID = value; }
        }

        [RServiceProperty("p_Id", OutDbType = DbParameterType.BigInt, Direction = System.Data.ParameterDirection.Input)]
        public decimal ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
    }

    /// <summary>
    /// The object ID goes to p_nMOID as an input on load and as input-output on save. The item is
    /// serialized to XML under the element name RObjectContextMenuItem.
    /// </summary>
    [RSavedClassProperty("trItemID", "p_nMOID", "ID", LoadOraType = DbParameterType.BigInt, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.BigInt, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RLoadProcedure("MENU_MANAGER.GetTransitionMenuItem", ThisOnly = true)]
    [RSavedProcedure("MENU_MANAGER.SaveTransitionMenuItem", ThisOnly = true)]
    [RDeleteProcedure("MENU_MANAGER.DeleteTransitionMenuItem", ThisOnly = true)]
    [XmlRoot(ElementName = "RObjectContextMenuItem")]
    [XmlType("RObjectContextMenuItem")]
    public class RObjectContextMenuItem : RObject
    {
        #region variables

        /// <summary>
        /// Holds the menu item object. Its ID is kept separately in m_MenuItemID, declared further
        /// down, and the MenuItem setter keeps the two in step.
        /// </summary>
        private RTypicalMenuItem m_MenuItem;
        private decimal m_ObjectID;
        private long m_ObjectTypeID;
        /// <summary>
        /// Cache for the Transition property, built from ObjectID and ObjectTypeID on the first
        /// read.
        /// </summary>
        private IBaseTransition _transition;


        #endregion

        #region properties

        /// <summary>
        /// Getters call CheckLoad before returning the field; setters write the field directly.
        /// </summary>
        [RSavedProperty("P11TRID", "p_nTRID", LoadDirection = System.Data.ParameterDirection.Output, SavedDirection = System.Data.ParameterDirection.Input)]
        [XmlElement(ElementName = "ObjectID", Order = 1)]
        public decimal ObjectID
        {
            get
            {
                CheckLoad();
                return m_ObjectID;
            }
            set
            {
                m_ObjectID = value;
            }
        }


        [RSavedProperty("P11TPID", "p_nTPID", LoadDirection = System.Data.ParameterDirection.Output, SavedDirection = System.Data.ParameterDirection.Input)]
        [XmlElement(ElementName = "ObjectTypeID", Order = 2)]
        public long ObjectTypeID
        {
            get
            {
                CheckLoad();
                return m_ObjectTypeID;
            }
            set
            {
                m_ObjectTypeID = value;
            }
        }

        /// <summary>
        /// Maps the same P11ITID column as MenuItem but with an empty parameter name. Only this ID
        /// is written to XML, because MenuItem is XmlIgnore.
        /// </summary>
        [XmlElement(ElementName = "MenuItemID", Order = 3)]
        [RSavedProperty("P11ITID", "")]
        public decimal MenuItemID
        {
            get
            {
                CheckLoad();
                return this.m_MenuItemID;
            }
            set
            {
                this.m_MenuItemID = value;
            }
        }

        [XmlIgnore]
        [RSavedProperty("P11ITID", "p_nITID", "ID", LoadDirection = System.Data.ParameterDirection.Output, SavedDirection = System.Data.ParameterDirection.Input)]
        public RTypicalMenuItem MenuItem
        {
            get
            {
                CheckLoad();
                // Whatever StdGet returns replaces the cached field before it is returned.
                m_MenuItem = (RTypicalMenuItem)this.StdGet(this.m_MenuItem, "MenuItem");
                return m_MenuItem;
            }
            set
            {
                m_MenuItem = value;
                // A null item sets the ID to 0; otherwise the ID is copied from the item.
                m_MenuItemID = value == null ? 0 : m_MenuItem.ID;
            }
        }


        #endregion

        [XmlIgnore]
        public IBaseTransition Transition
        {
            get
            {
                if (_transition == null)
                {
                    // Type 0 or -6 builds an RTransition directly from ObjectID; for example,
                    // ObjectID 42 with type 0 gives new RTransition(42, null, false). Any other
                    // type is resolved through the factory. A result that is not an
                    // IBaseTransition becomes null, is not cached, and so is looked up again on
                    // the next read.
                    _transition = ObjectTypeID == 0 || ObjectTypeID == -6 ?
                        (IBaseTransition)new RTransition(ObjectID, null, false) :
                        RBusinessObjectFactory.Current.GetObject(ObjectID, ObjectTypeID) as IBaseTransition;
                    // A resolved transition is marked as not new.
                    if (_transition != null)
                        _transition.New = false;
                }
                return _transition;
            }
            set
            {
                // Assigning null stores ObjectID 0 and type -6. A later read then takes the
                // RTransition branch and builds new RTransition(0, null, false).
                ObjectID = value != null ? value.ID : 0;
                ObjectTypeID = value != null ? value.TypeID : -6;
                _transition = value;
                NotifyPropertyChanged(() => Transition);
            }
        }
        private string m_TransitionName;
        private decimal m_MenuItemID;

        [XmlElement(ElementName = "TransitionName", Order = 4)]
        public string TransitionName
        {
            get
            {
                // An empty or null name is filled from Transition.Name and cached. Reading it can
                // therefore trigger the factory lookup in Transition.
                if (string.IsNullOrEmpty(m_TransitionName) && Transition != null)
                    m_TransitionName = Transition.Name;
                return m_TransitionName;
            }
            set
            {
                m_TransitionName = value;
            }
        }

        /// <summary>
        /// Writes the fields directly, bypassing the setters, so no change notification is raised.
        /// Null columns become 0. P11MOID has no null check, and Convert.ToDecimal throws on
        /// DBNull, so that column must hold a value. The menu item is created from its ID alone.
        /// </summary>
        protected override void VirtLoad(System.Data.IDataRecord reader)
        {
            m_ObjectID = reader["P11TRID"] == DBNull.Value ? 0 : Convert.ToInt32(reader["P11TRID"]);
            decimal m_ITID = (reader["P11ITID"] == DBNull.Value ? 0 : Convert.ToInt32(reader["P11ITID"]));
            m_MenuItem = new RTypicalMenuItem(m_ITID);
            m_MenuItemID = m_ITID;
            m_ObjectTypeID = reader["P11TPID"] == DBNull.Value ? 0 : Convert.ToInt32(reader["P11TPID"]);
            SetID(Convert.ToDecimal(reader["P11MOID"]));
        }

        /// <summary>
        /// Every child element is optional; a missing element leaves the current value in place.
        /// Values go through the property setters. MenuItemID sets only the ID and does not build a
        /// menu item object.
        /// </summary>
        protected override void VirtLoadFromXML(XmlNode node)
        {
            XmlNode n = node.SelectSingleNode("ID");
            if (n != null)
                this.ID = Convert.ToDecimal(n.InnerText);
            n = node.SelectSingleNode("TypeID");
            if (n != null)
                this.TypeID = Convert.ToInt64(n.InnerText);
            n = node.SelectSingleNode("ObjectID");
            if (n != null)
                this.ObjectID = Convert.ToDecimal(n.InnerText);
            n = node.SelectSingleNode("ObjectTypeID");
            if (n != null)
                this.ObjectTypeID = Convert.ToInt64(n.InnerText);
            n = node.SelectSingleNode("MenuItemID");
            if (n != null)
                this.MenuItemID = Convert.ToInt64(n.InnerText);
            n = node.SelectSingleNode("TransitionName");
            if (n != null)
                this.TransitionName = n.InnerText;
        }
    }

    /// <summary>
    /// ColID P11MOID is the same column VirtLoad reads as the item ID. The three filter properties
    /// are passed to the procedure as p_ObjectID, p_ObjectTypeID and p_menuId, and they are left
    /// out of XML.
    /// </summary>
    [RReadCollection("MENU_MANAGER.GetMenuWithTransitions", ThisOnly = true, ColID = "P11MOID")]
    [XmlRoot(ElementName = "RObjectContextMenuItems")]
    public class RObjectContextMenuItems : RObjectCollection<RObjectContextMenuItem>
    {
        #region variables

        private decimal m_ObjectID;
        private decimal m_MenuID;
        private decimal m_ObjectTypeID;

        #endregion variables

        #region properties

        [RServiceProperty("p_ObjectID")]
        [XmlIgnore]
        public decimal ObjectID
        {
            get { return m_ObjectID; }
            set { m_ObjectID = value; }
        }

        [XmlIgnore]
        [RServiceProperty("p_ObjectTypeID")]
        public decimal ObjectTypeID
        {
            get { return m_ObjectTypeID; }
            set { m_ObjectTypeID = value; }
        }

        [XmlIgnore]
        [RServiceProperty("p_menuId")]
        public decimal MenuID
        {
            get
            {
                return m_MenuID;
            }
            set
            {
                m_MenuID = value;
            }
        }

        #endregion properties

        #region constructors

        public RObjectContextMenuItems()
            : base()

        {
            m_MenuID = 0;
            m_ObjectID = 0;
            // Goes through the property setter, with the same effect as assigning the field.
            ObjectTypeID = 0;
        }
        #endregion
    }

    #endregion obj
}
        #endregion common
