/*
 * Links business attributes to view-model properties and supplies the lists of allowed values for
 * those properties. Each registration, a triangle, ties an attribute to the property holding its
 * value and to the property exposing its possible values. Registrations live in a lazily created
 * list and are matched by type ID and by name, ignoring case. GetPossibleValues subscribes the
 * object to PropertyChanged, finds or auto-registers the triangle, reads the current values of the
 * attributes those possible values depend on, and asks the attribute for the matching values. When
 * a registered property changes, the handler raises PropertyChanged on the view model for the
 * possible-values properties of dependent attributes. Destroy detaches the handlers and drops the
 * state.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.Extensions;
using QUARATOR.Core.Metadata.ValueRestriction;
using System.ComponentModel;
using System.Windows;
using System.Reflection;
using QUARATOR.ViewModel.Core;
using System.Threading;

namespace QUARATOR.Core.Metadata
{
    /// <summary>
    /// Менеджер получения значений, который привязан к некоторому ViewModel.
    /// Получение ICollection базируется на том, что все объекты RViewModelObject имеют интерфейс IObject, как 
    /// определитть, что данные варианты множества элементов получены из любого источника,  а именно объект, атрибут?
    /// </summary>
    internal class MetadataManager : IMetadataManager
    {
        private IViewModel m_ViewModel;
        /// <summary>
        /// Массив зарегистрированных метаданных
        /// </summary>
        private List<MetadataManagerTriangle> m_RegisteredTriangles;
        /// <summary>
        /// Objects whose PropertyChanged is hooked. The set keeps each object subscribed once, and
        /// Destroy uses it to detach them.
        /// </summary>
        private HashSet<IObject> m_SubscribedObjects;

        /// <summary>
        /// A null view model is rejected here. The parameterless constructor leaves ViewModel null,
        /// and the change handler casts ViewModel to ObservableObject when it raises notifications.
        /// </summary>
        public MetadataManager(IViewModel viewModel)
            : base()
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }
            ViewModel = viewModel;
        }
        public MetadataManager()
            : base()
        {
        }
        /// <summary>
        /// Created on first access, so it is never null when read through this property, even after
        /// Destroy cleared the field.
        /// </summary>
        private List<MetadataManagerTriangle> RegisteredTriangles
        {
            get
            {
                if (m_RegisteredTriangles == null)
                {
                    m_RegisteredTriangles = new List<MetadataManagerTriangle>();
                }
                return m_RegisteredTriangles;
            }
        }
        private HashSet<IObject>  SubscribedObjects
        {
            get
            {
                if (m_SubscribedObjects == null)
                {
                    m_SubscribedObjects = new HashSet<IObject>();
                }
                return m_SubscribedObjects;
            }
        }
        /// <summary>
        /// Interlocked.Exchange takes the set and nulls the field in one step, so two concurrent
        /// Destroy calls cannot both unhook the same set. A later GetPossibleValues would create a
        /// fresh set through SubscribedObjects.
        /// </summary>
        internal void Destroy()
        {
            m_ViewModel = null;
            m_RegisteredTriangles = null;
            HashSet<IObject> subscribedSet = Interlocked.Exchange(ref m_SubscribedObjects, null);
            if (subscribedSet != null)
            {
                foreach (IObject item in subscribedSet)
                {
                    item.PropertyChanged -= ObjectPropertyChanged;
                }
            }
        }        
        #region IMetadataManager Members
        public IViewModel ViewModel
        {
            get { return m_ViewModel; }
            private set { m_ViewModel = value; }
        }

        /// <summary>
        /// Both overloads fetch the declaration from RTypePull by numeric ID. The enum overload
        /// only casts its value to long.
        /// </summary>
        public IType GetBusinessMetadataType(long typeID)
        {
            IType type = null;
            type = QUARATOR.TypeManager.RTypePull.GetTypeDeclaration(typeID);
            return type;
        }
        public IType GetBusinessMetadataType(RObjectStandardTypes typeID)
        {
            IType type = QUARATOR.TypeManager.RTypePull.GetTypeDeclaration((long)typeID);
            return type;
        }

        /// <summary>
        /// The attribute is found by any of its names; a missing type is not checked here, and a
        /// missing attribute is not registered.
        /// </summary>
        public void RegisterMetadata_LinkAttribute2Property(long typeID, String attributeName, String propertyName, String possibleValuesPropertyName)
        {
            IType businessType = this.GetBusinessMetadataType(typeID);
            IAttribute attribute = businessType.AllAttributes.FindByAnyName(attributeName);
            this.RegisterMetadata_LinkAttribute2Property(attribute, propertyName, possibleValuesPropertyName);
        }
        public void RegisterMetadata_LinkAttribute2Property(IAttribute attribute, String propertyName, String possibleValuesPropertyName)
        {
            // A null attribute is ignored. Duplicates are not checked, so registering the same
            // attribute twice adds two triangles, and lookups return the first one.
            if (attribute == null)
            {
                return;
            }
            MetadataManagerTriangle triangle = new MetadataManagerTriangle(attribute, propertyName, possibleValuesPropertyName);
            RegisteredTriangles.Add(triangle);
        }
        /// <summary>
        /// Matches on the attribute's type ID and on the possible-values property name, ignoring
        /// case. The first registered match wins.
        /// </summary>
        private MetadataManagerTriangle FindTriangle(Decimal typeID, String possibleValuesPropertyName)
        {
            MetadataManagerTriangle result = null;
            foreach (MetadataManagerTriangle triangle in RegisteredTriangles)
            {
                if (triangle.Attribute.TypeDeclaration.ID == typeID &&
                    String.Compare(triangle.PossibleValuesPropertyName, possibleValuesPropertyName, true) == 0)
                {
                    result = triangle;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Поиск треугольника по атрибуту
        /// </summary>
        /// <param name="attribute">Атрибут БО</param>
        /// <returns>Найденный треугольник, иначе null</returns>
        private MetadataManagerTriangle FindTriangle(IAttribute attribute)
        {
            MetadataManagerTriangle result = null;
            foreach (MetadataManagerTriangle triangle in RegisteredTriangles)
            {
                // Compares attribute references, not names.
                if (triangle.Attribute == attribute)
                {
                    result = triangle;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Получение значения аттрибута объекта. Обращение идет через рефлексию  к имени свойства, зарегистрированного в метаданном треугольнике
        /// </summary>
        /// <param name="obj">Объект</param>
        /// <param name="attribute">Атрибут</param>
        /// <remarks>
        /// Предполагается, что метод будет возвращать объект некоторого типа в случае если занчение атрибута ссылается на объект,
        /// либо примитивный тип (nvarchar, number и т.д.)
        /// </remarks>
        private Object GetAttributeValue(IObject obj, IAttribute attribute)
        {
            Object result = null;
            // Throws if the attribute has no triangle. The named property is then searched in this
            // order: on the object's own type (public or not, ignoring case), then on each
            // interface (public only), then through ICustomTypeDescriptor. The first match found
            // is read.
            MetadataManagerTriangle triangle = FindTriangle(attribute);
            if (triangle == null)
            {
                throw new InvalidOperationException("Незарегистрированы метаданные");
            }
                #region Если свойство непосредственно задано у объекта
                Type objType = obj.GetType();
                PropertyInfo info = objType.GetProperty(triangle.PropertyName, BindingFlags.Public| BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.NonPublic);
                PropertyDescriptor pdes = null;
                if (info == null)
                {
                    Type[] interfaces = objType.GetInterfaces();
                    foreach (Type intType in interfaces)
                    {
                        info = intType.GetProperty(triangle.PropertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        if (info != null)
                        {
                            break;
                        }
                    }
                }
                #endregion
                #region Если свойство не найдено, то обращение к TypeDescriptor
                if (info == null)
                {
                    ICustomTypeDescriptor ctd = obj as ICustomTypeDescriptor;
                    if (ctd != null)
                    {
                        PropertyDescriptorCollection pdess = ctd.GetProperties();
                        if (pdess != null)
                        {
                            pdes = pdess.Find(triangle.PropertyName, true);
                        }
                    }
                }
                #endregion

                // If none of the three lookups finds the property, it throws and names the
                // object's type and the property.
                if (info == null && pdes == null)
                {
                    throw new InvalidOperationException(String.Format("В типе {0} не найдено свойство {1}", objType, triangle.PropertyName));
                }
                #region Получение значения свойства
                if (info != null)
                {
                    result = info.GetValue(obj, null);
                }
                else if (pdes != null)
                {
                    result = pdes.GetValue(obj);
                }
                #endregion
            return result;
        }
        /// <summary>
        /// Подписка объекта на события изменения его свойств
        /// </summary>
        /// <param name="obj">объект для подписки</param>
        private void SubscribeObject(IObject obj)
        {
            // The Contains check keeps the handler from being attached twice, which would raise
            // the dependents' notifications twice per change.
            if (!SubscribedObjects.Contains(obj))
            {
                SubscribedObjects.Add(obj);
                obj.PropertyChanged += ObjectPropertyChanged;
            }
        }

        /// <summary>
        /// Действия при изменении любого свойства объекта. Необходимо обновлять свойства, содержащие возможные значения
        /// в случае необходимости
        /// </summary>
        private void ObjectPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // The sender must be an IObject. The first triangle whose attribute type equals the
            // object's TypeID and whose PropertyName equals the changed property, ignoring case,
            // is used.
            IObject obj = (IObject)sender;
            Decimal objTypeID = obj.TypeID;
            MetadataManagerTriangle foundMetadataTriangle = null;
            foreach (MetadataManagerTriangle triangle in RegisteredTriangles)
            {
                if (triangle.Attribute.TypeDeclaration.ID == objTypeID && string.Compare(triangle.PropertyName, e.PropertyName, true) == 0)
                {
                    foundMetadataTriangle = triangle;
                    break;
                }
            }
            if (foundMetadataTriangle != null)
            {
                // For each attribute listed as depending on the changed one, every triangle for
                // that attribute with a non-blank possible-values property raises PropertyChanged
                // with that name on the view model.
                IAttributeCollection dependedAttributes = foundMetadataTriangle.Attribute.DependsOnAttributes_PossibleValues;
                if (dependedAttributes != null)
                {
                    foreach (IAttribute dependedAttribute in dependedAttributes)
                    {
                        foreach (MetadataManagerTriangle triangle in RegisteredTriangles)
                        {
                            if (triangle.Attribute == dependedAttribute && !String.IsNullOrWhiteSpace(triangle.PossibleValuesPropertyName))
                            {
                                ((ObservableObject)this.ViewModel).RaisePropertyChanged(triangle.PossibleValuesPropertyName);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Получение множества возможных значений для свойства
        /// </summary>
        /// <param name="obj">Объект, с которого запрашиваются значения</param>
        /// <param name="possibleValuesPropertyName">Имя свойства, имя данного свойства или имя метода)</param>
        /// <returns>Коллекция значений</returns>
        public ICollection GetPossibleValues(IObject obj, String possibleValuesPropertyName)
        {
            ArrayList result = null;
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            // Subscription happens before the lookup, so the object stays hooked even if the
            // lookup below throws.
            SubscribeObject(obj);
            // If nothing is registered for this type and name, the name is used as the attribute
            // name, the value property and the possible-values property at once, and the search is
            // repeated. If the type has no attribute by that name, nothing is registered and the
            // second search throws.
            MetadataManagerTriangle triangle = FindTriangle(obj.TypeID, possibleValuesPropertyName);
            if (triangle == null)
            {
                RegisterMetadata_LinkAttribute2Property(obj.TypeID, possibleValuesPropertyName, possibleValuesPropertyName,
                    possibleValuesPropertyName);
                triangle = FindTriangle(obj.TypeID, possibleValuesPropertyName);
                if (triangle == null)
                {
                    throw new InvalidOperationException("Незарегистрированы метаданные");
                }
            }

            // Unlike GetAttributeValue, there is no type-descriptor fallback here, because the
            // property's declared type decides the form of the result.
            Type objType = obj.GetType();
            PropertyInfo info = objType.GetProperty(triangle.PropertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.NonPublic);
            if (info == null)
            {
                Type[] interfaces = objType.GetInterfaces();
                foreach (Type intType in interfaces)
                {
                    info = intType.GetProperty(triangle.PropertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (info != null)
                    {
                        break;
                    }
                }
            }
            if (info == null)
            {
                throw new InvalidOperationException(String.Format("В типе {0} не найдено свойство {1}", objType, triangle.PropertyName));
            }
            NamedValueCollection preDefinedValueCol = null;
            Object value;
            ICollection<INamedValue> possibleNamedValues = null;
            // Only attributes with possible values are queried. The current values of their
            // dependency attributes become named values keyed by ShortestName: an IObject
            // contributes its ID, and null values are left out. For example, a dependency holding
            // an object with ID 5 adds NamedValue(5, its shortest name).
            if (triangle.Attribute.HasPossibleValues)
            {
                IAttributeCollection dependedAttrs = triangle.Attribute.DependsFromAttributes_PossibleValues;
                if (dependedAttrs != null)
                {
                    preDefinedValueCol = new NamedValueCollection();
                    foreach (IAttribute dependedAttr in dependedAttrs)
                    {
                        value = this.GetAttributeValue(obj, dependedAttr);
                        if (value != null)
                        {
                            if (value is IObject)
                            {
                                preDefinedValueCol.Add(new NamedValue(((IObject)value).ID, dependedAttr.ShortestName));
                            }
                            else
                            {
                                preDefinedValueCol.Add(new NamedValue(value, dependedAttr.ShortestName));
                            }
                        }
                    }
                }
                possibleNamedValues = triangle.Attribute.GetPossibleValues(preDefinedValueCol);
            }
            Type raisedType = info.PropertyType;
            result = new ArrayList();
            // For properties whose type implements IObject, the results are business objects. An
            // empty object comes first when the attribute is optional and the factory returns one,
            // followed by one object per possible value, whose Value is converted to a decimal ID.
            if (raisedType.IsRealizeInterface(typeof(IObject)))
            {
                IObject emptyObj = null;
                QUARATOR.BusinessFactory.IBusinessObjectFactory rf = QUARATOR.Common.REnvironment.Current.BusinessObjectFactory;
                if (!triangle.Attribute.IsMandatory)
                {
                    emptyObj = rf.GetEmptyObject(raisedType);
                    if (emptyObj != null)
                    {
                        result.Add(emptyObj);
                    }
                }
                if (possibleNamedValues != null && possibleNamedValues.Count > 0)
                {
                    foreach (INamedValue nValue in possibleNamedValues)
                    {
                        Decimal oID = Convert.ToDecimal(nValue.Value);
                        emptyObj = rf.GetObject(oID, raisedType);
                        result.Add(emptyObj);
                    }
                }
            }
            else
            {
                // Otherwise the named values are returned as they are. For optional attributes
                // with a domain, a "<Нет>" entry comes first, valued 0 for numeric domains or an
                // empty string for string domains. Other domains get no such entry.
                if (!triangle.Attribute.IsMandatory && triangle.Attribute.IsHasDomain)
                {
                    if (triangle.Attribute.Domain.IsNumber)
                    {
                        result.Add(new NamedValue(0, "<Нет>"));
                    }
                    else if (triangle.Attribute.Domain.IsString)
                    {
                        result.Add(new NamedValue(string.Empty, "<Нет>"));
                    }
                }
                if (possibleNamedValues != null && possibleNamedValues.Count > 0)
                {
                    foreach (INamedValue nValue in possibleNamedValues)
                    {
                        result.Add(nValue);
                    }
                }
            }
            // The result is never null. With no possible values it holds at most the empty entry.
            return result;
        }

        #endregion
        /// <summary>
        /// Треугольник метаданных
        /// </summary>
        private class MetadataManagerTriangle
        {
            public IAttribute Attribute;
            public String PropertyName;
            public String PossibleValuesPropertyName;
            /// <summary>
            /// Holds the attribute, the property holding its value and the property exposing its
            /// allowed values. FindTriangle searches by attribute or by type ID plus
            /// possible-values name, and ObjectPropertyChanged searches by type ID plus value
            /// property name.
            /// </summary>
            public MetadataManagerTriangle(IAttribute attribute, String propertyName, String possibleValuesPropertyName)
                : base()
            {
                Attribute = attribute;
                PropertyName = propertyName;
                PossibleValuesPropertyName = possibleValuesPropertyName;
            }
        }
    }
}
