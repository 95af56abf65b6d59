/*
 * Lets a class name, through an attribute, the properties that hold its child collection, ordinal
 * number, parent ID, menu ID and menu type, then uses those names to cascade saves and deletes
 * from an object to its children. RHierarchicalObject reads the attribute from the runtime type in
 * its constructor and resolves each named property by reflection on first use. On save it saves
 * itself first, then calls ListIDInitialize and either ParentIDChildsInitialize or Save on the
 * child collection. On delete it flags every child, saves the collection, then deletes itself.
 * Those collection methods are found by name, so their names and the parameter name provider must
 * not change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

using QUARATOR.Business.Core;

namespace QUARATOR.Common
{
    /// <summary>
    /// Описывает свойства для иерархического объекта
    /// </summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.Class, AllowMultiple = false)]
    public class RHierarchicalItemPropertiesAttribute : global::System.Attribute
    {
        /// <summary>
        /// Имя свойства содержащее вложенные объекты
        /// </summary>
        private string _ChildrenCollection;
        /// <summary>
        /// Имя свойства OrdinalNumber
        /// </summary>
        private string _OrdinalNumber;
        /// <summary>
        /// Имя свойства ParentID
        /// </summary>
        private string _ParentID;

        /// <summary>
        /// Имя свойства ID меню, которому принадлежит иерархический объект
        /// </summary>
        private string _MenuID;

        /// <summary>
        /// Имя свойства Type меню, которому принадлежит иерархический объект
        /// </summary>
        private string _MenuType;

        /// <summary>
        /// Конструктор простейшей структуры
        /// </summary>
        /// <param name="childrenCollection">Свойство для вложенных объектов</param>
        /// <param name="menuID">Свойство идентификатора меню</param>
        public RHierarchicalItemPropertiesAttribute(string childrenCollection,
            string menuID,
            string menuType)
            : base()
        {
            // This form sets only the three names passed in, so OrdinalNumber and ParentID stay
            // null rather than empty; four of the five lookups in RHierarchicalObject compare
            // against string.Empty, while ParentIdInfo uses string.IsNullOrEmpty.
            _ChildrenCollection = childrenCollection;
            _MenuID = menuID;
            _MenuType = menuType;
        }

        /// <summary>
        /// Full form, used by RHierarchicalStructureItem and RHierarchicalStructure; an empty
        /// string for a name, as RHierarchicalStructureItem passes for menuID, keeps the matching
        /// PropertyInfo lookup from running, so it returns null.
        /// </summary>
        public RHierarchicalItemPropertiesAttribute(string childrenCollection,
            string ordinalNumber,
            string parentID,
            string menuID,
            string menuType)
            : this(childrenCollection, menuID, menuType)
        {
            _OrdinalNumber = ordinalNumber;
            _ParentID = parentID;
        }

        /// <summary>
        /// Same as the five-argument form, but MenuType is set to string.Empty, so MenuTypeInfo
        /// stays null for classes using it.
        /// </summary>
        public RHierarchicalItemPropertiesAttribute(string childrenCollection,
            string ordinalNumber,
            string parentID,
            string menuID)
            : this(childrenCollection, menuID, string.Empty)
        {
            _OrdinalNumber = ordinalNumber;
            _ParentID = parentID;
        }

        /// <summary>
        /// Имя свойства содержащее вложенные объекты
        /// </summary>
        public string ChildrenCollection
        {
            get { return _ChildrenCollection; }
            set { _ChildrenCollection = value; }
        }
        /// <summary>
        /// Имя свойства OrdinalNumber
        /// </summary>
        public string OrdinalNumber
        {
            get { return _OrdinalNumber; }
            set { _OrdinalNumber = value; }
        }
        /// <summary>
        /// Имя свойства ParentID
        /// </summary>
        public string ParentID
        {
            get { return _ParentID; }
            set { _ParentID = value; }
        }
        /// <summary>
        /// Имя свойства ID меню, которому принадлежит иерархический объект
        /// </summary>
        public string MenuID
        {
            get { return _MenuID; }
            set { _MenuID = value; }
        }

        /// <summary>
        /// Имя свойства Type меню, которому принадлежит иерархический объект
        /// </summary>
        public string MenuType
        {
            get { return _MenuType; }
            set { _MenuType = value; }
        }
    }

    /// <summary>
    /// Иерархический объект
    /// </summary>
    public class RHierarchicalObject : RObject
    {
        /// <summary>
        /// Аттрибуты дочернего объекта
        /// </summary>
        private RHierarchicalItemPropertiesAttribute m_ActionedItemProp;

        /// <summary>
        /// Свойство дочерних объектов
        /// </summary>
        private PropertyInfo m_parentChildrenInfo;

        /// <summary>
        /// Свойство порядкого номера
        /// </summary>
        private PropertyInfo m_parentOrdinalNumberInfo;

        /// <summary>
        /// Ссылка на родительский объект
        /// </summary>
        private PropertyInfo m_parentIdInfo;

        /// <summary>
        /// Идентфикатор меню
        /// </summary>
        private PropertyInfo m_menuIdInfo;

        /// <summary>
        /// Тип меню
        /// </summary>
        private PropertyInfo m_menuTypeInfo;

        /// <summary>
        /// Конструктор
        /// </summary>
        public RHierarchicalObject() : base()
        {
            // GetType() yields the runtime subclass and inherit is false, so only an attribute
            // declared directly on the concrete class is found; without one, m_ActionedItemProp
            // stays null and the five PropertyInfo properties return null unless set through their
            // setters, which turns the save and delete cascades off.
            object[] attribs = GetType().GetCustomAttributes(typeof(RHierarchicalItemPropertiesAttribute), false);
            if (attribs.Length > 0)
            {
                m_ActionedItemProp = (RHierarchicalItemPropertiesAttribute)attribs[0];
            }
        }
        /// <summary>
        /// Конструктор
        /// 1- аргументный
        /// </summary>
        public RHierarchicalObject(decimal id)
            : this()
        {
            this.ID = id;
        }

        /// <summary>
        /// Конструктор
        /// 2- аргументный
        /// </summary>
        public RHierarchicalObject(decimal id, string name)
            : base(id, name)
        {
            // This constructor chains to base(id, name) rather than this(), so it repeats the
            // attribute lookup itself; both copies must change together.
            object[] attribs = GetType().GetCustomAttributes(typeof(RHierarchicalItemPropertiesAttribute), false);
            if (attribs.Length > 0)
            {
                m_ActionedItemProp = (RHierarchicalItemPropertiesAttribute)attribs[0];
            }
        }

        /// <summary>
        /// Тип объекта
        /// </summary>
        [XmlIgnore]
        public Type ItemType
        {
            get
            {
                // Runtime type, not RHierarchicalObject; the attribute names are resolved against
                // it, so they must be public properties of the concrete class or its bases.
                return this.GetType();
            }
        }

        /// <summary>
        /// Свойство дочерних объектов
        /// </summary>
        [XmlIgnore]
        public PropertyInfo ParentChildrenInfo
        {
            get
            {
                // Resolved once and cached; if the named property does not exist, GetProperty
                // returns null, nothing is cached and the lookup runs again on the next read. The
                // setter overrides whatever the attribute named. The four getters below follow the
                // same pattern.
                if (m_parentChildrenInfo == null
                    && m_ActionedItemProp != null
                    && m_ActionedItemProp.ChildrenCollection != string.Empty)
                {
                    m_parentChildrenInfo = ItemType.GetProperty(m_ActionedItemProp.ChildrenCollection);
                }

                return m_parentChildrenInfo;
            }
            set
            {
                m_parentChildrenInfo = value;
            }
        }

        /// <summary>
        /// Свойство порядкого номера
        /// </summary>
        [XmlIgnore]
        public PropertyInfo ParentOrdinalNumberInfo
        {
            get
            {
                if (m_parentOrdinalNumberInfo == null
                    && m_ActionedItemProp != null
                    && m_ActionedItemProp.OrdinalNumber != string.Empty)
                {
                    m_parentOrdinalNumberInfo = ItemType.GetProperty(m_ActionedItemProp.OrdinalNumber);
                }

                return m_parentOrdinalNumberInfo;
            }
            set
            {
                m_parentOrdinalNumberInfo = value;
            }
        }

        /// <summary>
        /// Ссылка на родительский объект
        /// </summary>
        [XmlIgnore]
        public PropertyInfo ParentIdInfo
        {
            get
            {
                // Only this lookup uses string.IsNullOrEmpty, so a ParentID left null by the
                // three-argument attribute constructor yields null here instead of reaching
                // GetProperty.
                if (m_parentIdInfo == null
                    && m_ActionedItemProp != null
                    && !string.IsNullOrEmpty(m_ActionedItemProp.ParentID))
                {
                    m_parentIdInfo = ItemType.GetProperty(m_ActionedItemProp.ParentID);
                }

                return m_parentIdInfo;
            }
            set
            {
                m_parentIdInfo = value;
            }
        }

        /// <summary>
        /// Идентфикатор меню
        /// </summary>
        [XmlIgnore]
        public PropertyInfo MenuIdInfo
        {
            get
            {
                if (m_menuIdInfo == null
                    && m_ActionedItemProp != null
                    && m_ActionedItemProp.MenuID != string.Empty)
                {
                    m_menuIdInfo = ItemType.GetProperty(m_ActionedItemProp.MenuID);
                }

                return m_menuIdInfo;
            }
            set
            {
                m_menuIdInfo = value;
            }
        }

        /// <summary>
        /// Тип меню
        /// </summary>
        [XmlIgnore]
        public PropertyInfo MenuTypeInfo
        {
            get
            {
                if (m_ActionedItemProp != null
                    && m_menuTypeInfo == null
                    && m_ActionedItemProp.MenuType != string.Empty)
                {
                    m_menuTypeInfo = ItemType.GetProperty(m_ActionedItemProp.MenuType);
                }

                return m_menuTypeInfo;
            }
            set
            {
                m_menuTypeInfo = value;
            }
        }

        /// <summary>
        /// RHierarchicalObjectCollection.DoNew sets this to true while it resets an item's children
        /// and sets it back to false afterwards.
        /// </summary>
        [XmlIgnore]
        public virtual bool IsSaveCopyMode { get; set; }

        /// <summary>
        /// Children are handled before base.VirtDelete removes this object. Each child is flagged
        /// Deleted, then the whole child collection is passed to its own Save(provider).
        /// </summary>
        protected override void  VirtDelete(IRSaveProvider provider)
        {
            object children = ParentChildrenInfo == null ? null : ParentChildrenInfo.GetValue(this, null);
            if (children != null)
            {
                // Only a collection that is an IEnumerable<RHierarchicalObject> gets its items
                // flagged; covariance lets an IEnumerable of a subclass qualify. Any other
                // collection type is still passed to Save below.
                IEnumerable<RHierarchicalObject> ChildrenCollection = children as IEnumerable<RHierarchicalObject>;
                if (ChildrenCollection != null)
                {
                    foreach (RHierarchicalObject item in ChildrenCollection)
                    {
                        item.Deleted = true;
                    }
                }
                
                Type itemType = children.GetType();
                System.Reflection.MethodInfo minfo = null;
                // The match requires the name Save, exactly one parameter, and that parameter's
                // name provider. This picks a single overload where GetMethod("Save") would throw
                // AmbiguousMatchException if the type had several public Save methods; renaming
                // that parameter breaks the match.
                System.Reflection.MethodInfo[] methods = itemType.GetMethods();
                foreach(System.Reflection.MethodInfo mi in methods)
                {
                    System.Reflection.ParameterInfo[] parameters = mi.GetParameters();
                    if (mi.Name == "Save" && parameters.Count() == 1 && parameters[0].Name == "provider")
                    {
                        minfo = mi;
                        break;
                    }
                }
                minfo.Invoke(children, new object[1] { provider });
            }    
            
            base.VirtDelete(provider);
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            decimal _ID = ID;

            // This object is saved first, so ID, which is read below for the children, holds the
            // value the save left in it.
            base.VirtSave(provider);
            
            object children = ParentChildrenInfo == null ? null : ParentChildrenInfo.GetValue(this, null);
            if (children != null)
            {
                decimal _menuID = 0;
                if (MenuIdInfo != null)
                {
                    // The menu-ID property is unboxed straight to decimal, so it must be declared
                    // as decimal.
                    _menuID = (decimal)MenuIdInfo.GetValue(this, null);
                }

                Type itemType = children.GetType();

                // ParentIdInfoInfo and ParentOrdinalNumberInfoInfo only copy the resolved
                // PropertyInfo objects; below, only whether they are null matters.
                object ParentIdInfoInfo = null;
                try
                {
                    ParentIdInfoInfo = ParentIdInfo == null ? null : ParentIdInfo;
                }
                catch (Exception)
                {
                   

                }
                object ParentOrdinalNumberInfoInfo = null;
                try
                {
                    ParentOrdinalNumberInfoInfo = ParentOrdinalNumberInfo == null ? null : ParentOrdinalNumberInfo;

                }
                catch (Exception) {
                   

                }

                    // ListIDInitialize is looked up by name on the collection's runtime type; it
                    // writes the value it is given into the menu-ID property of every item in the
                    // whole subtree.
                    System.Reflection.MethodInfo minfo = itemType.GetMethod("ListIDInitialize");

                // The menu ID is passed when it is positive or when an ordinal property is named;
                // otherwise this object's ID is passed. Example: RHierarchicalStructureItem names
                // no menu-ID property but names OrderNumber, so _menuID stays 0 and
                // ListIDInitialize(0) is called; its items have no menu-ID property either, so
                // nothing is written.
                if (_menuID > 0 || ParentOrdinalNumberInfoInfo !=null)
                {
                    
                    minfo.Invoke(children, new object[] { _menuID });
                }
                else {
                    minfo.Invoke(children, new object[] { ID });

                   }

                // Присвоить ID родительского объекта ссылке parentID дочерних объектов
                if (ParentIdInfoInfo != null)
                {
                    // When a parent-ID property is named, ParentIDChildsInitialize only numbers
                    // the children and points them at this ID; in that case this method does not
                    // save them.
                    System.Reflection.MethodInfo minfo1 = itemType.GetMethod("ParentIDChildsInitialize");
                    if (minfo1 != null)
                    {

                        minfo1.Invoke(children, new object[] { ID });
                    }
                }
                
                // When no parent-ID property is named, the child collection is saved here, using
                // the same Save(provider) lookup as VirtDelete.
                if (ParentIdInfoInfo == null)
                {
                    System.Reflection.MethodInfo saveMethod = null;
                    System.Reflection.MethodInfo[] methods = itemType.GetMethods();
                    foreach (System.Reflection.MethodInfo mi in methods)
                    {
                        System.Reflection.ParameterInfo[] parameters = mi.GetParameters();
                        if (mi.Name == "Save" && parameters.Count() == 1 && parameters[0].Name == "provider")
                        {
                            saveMethod = mi;
                            break;
                        }
                    }
                    saveMethod.Invoke(children, new object[1] { provider });

                }
            }    
        }
    }
}
