/*
 * Holds all attribute values of one owner object and builds them from an attribute collection. For
 * each attribute it creates a property-backed value when the attribute has a C# property
 * realization that resolves on the owner's type, and otherwise a single or list value class chosen
 * by the structure flag and the domain kind. Lookups go by attribute, by name, by system name or
 * by a path of names that descends through nested values via IDynamicTypeDescriptor; the find
 * methods delegate to each item's own FindByAttribute, so nested structure values are searched as
 * well. Saving, validation, merging, ForceLoad and NeedToSave aggregate over the items, and the
 * collection also serves itself as ICollection<INamedValue>.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager;

#endregion

namespace QUARATOR.Business.Core.AdditionalInfo
{
    internal class AttributeValueCollection :
        ObservableCollectionWithViewFactory<IAttributeValue>,
        ICollection<INamedValue>,
        IEnumerable<INamedValue>,
        IDynamicTypeDescriptor
    {
        #region private fields

        /// <summary>
        /// Set by both constructors after a null check, so it is never null.
        /// </summary>
        IObjectReference m_Owner;

        #endregion

        #region creator

        /// <summary>
        /// The parent value is passed only to the stored single and list value classes;
        /// property-backed values do not receive it.
        /// </summary>
        public AttributeValueCollection(IObjectReference owner, IAttributeCollection attributes, AttributeValue parentAttributeValue)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            if (attributes == null)
            {
                throw new ArgumentNullException("attributes");
            }

            this.m_Owner = owner;

            AttributeValue values;

            // Items are added in the order of the attribute collection, minus any attribute that
            // gets no value object.
            foreach (IAttribute attribute in attributes)
            {
                values = null;


                #region атрибуты которые реализованы в C#-классах

                // The cast means a realization of any other class is treated as no C# property at
                // all, and the attribute falls through to the stored value branches.
                var csharpPropertyRealization = attribute.CSharpPropertyRealization as RAttributeCSharpTypePropertyRealization;

                if (csharpPropertyRealization != null)
                {
                    System.Reflection.PropertyInfo propertyInfo = null;

                    // If the property cannot be resolved, the attribute falls back to a stored
                    // value instead of a property-backed one.
                    if (!csharpPropertyRealization.TryGetPropertyInfo(out propertyInfo))
                    {
                        csharpPropertyRealization = null;
                    }
                    else
                    {
                        // проверим, что тип свойства принадлежит или является родителем типу Owner

                        var ownerType = this.Owner.GetType();

                        // The property must be declared on the owner's type or one of its base
                        // types; a property declared on an unrelated type is rejected and the
                        // attribute becomes a stored value.
                        if (!propertyInfo.DeclaringType.IsAssignableFrom(ownerType))
                        {
                            csharpPropertyRealization = null;
                        }
                    }

                    // специальный случай - для RUserObject значение реквизита Name через свойство не создаём

                    if (csharpPropertyRealization != null && owner is RUserObject && propertyInfo.Name == "Name")
                    {
                        // For an RUserObject owner, a property named Name is never used as
                        // backing, so that attribute is handled by the stored value branches.
                        csharpPropertyRealization = null;
                    }
                }

                #endregion


                // если атрибут реализован в C#-классе, создадим атрибут значения для атрибутов, реализованных в C#-классе

                if (csharpPropertyRealization != null)
                {
                    // The constructor re-reads the realization from the attribute itself, not the
                    // local variable checked here.
                    values = new AttributePropertyValue(this.Owner, attribute);
                }

                #region атрибут реализован в базе данных

                else if (attribute.IsOnlyOneValue)
                {
                    // Structure is checked first, then the domain in a fixed order; a domain
                    // matching none of number, binary, date, string or boolean leaves values null
                    // and no item is created.
                    if (attribute.IsStructure)
                    {
                        values = new AttributeSingleValueStructure(this.Owner, attribute, parentAttributeValue);
                    }
                    else if (attribute.Domain.IsNumber)
                    {
                        values = new AttributeSingleValueNumber(this.Owner, attribute, parentAttributeValue);
                    }
                    else if (attribute.Domain.IsBinary)
                    {
                        values = new AttributeSingleValueBinary(this.Owner, attribute, parentAttributeValue);
                    }
                    else if (attribute.Domain.IsDate)
                    {
                        values = new AttributeSingleValueDate(this.Owner, attribute, parentAttributeValue);
                    }
                    else if (attribute.Domain.IsString)
                    {
                        values = new AttributeSingleValueString(this.Owner, attribute, parentAttributeValue);
                    }
                    else if (attribute.Domain.IsBoolean)
                    {
                        values = new AttributeSingleValueBoolean(this.Owner, attribute, parentAttributeValue);
                    }
                }
                else
                {
                    // Multi-valued attributes use the same order, but there is no boolean branch
                    // here, so a boolean list attribute gets no item.
                    if (attribute.IsStructure)
                    {
                        values = new AttributeListValueStructure(this.Owner, attribute, parentAttributeValue);
                    }
                    else if (attribute.Domain.IsNumber)
                    {
                        values = new AttributeListValueNumber(this.Owner, attribute, parentAttributeValue);
                    }
                    else if (attribute.Domain.IsBinary)
                    {
                        values = new AttributeListValueBinary(this.Owner, attribute, parentAttributeValue);
                    }
                    else if (attribute.Domain.IsDate)
                    {
                        values = new AttributeListValueDate(this.Owner, attribute, parentAttributeValue);
                    }
                    else if (attribute.Domain.IsString)
                    {
                        values = new AttributeListValueString(this.Owner, attribute, parentAttributeValue);
                    }
                }
                #endregion

                // Attributes for which no value class was chosen are skipped without an error.
                if (values != null)
                {
                    Add(values);
                }
            }
        }

        /// <summary>
        /// Creates an empty collection for the owner; SelectByTypeRealization uses it to gather its
        /// result.
        /// </summary>
        internal AttributeValueCollection(IObjectReference owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            this.m_Owner = owner;
        }

        #endregion

        #region реализация ICollection<INamedValue>

        bool ICollection<INamedValue>.IsReadOnly
        {
            get
            {
                // Read-only state follows the non-generic IList view of the base collection.
                return (this as System.Collections.IList).IsReadOnly;
            }
        }

        bool ICollection<INamedValue>.Remove(INamedValue nv)
        {
            // An INamedValue that is not an IAttributeValue becomes null before it is passed to
            // Remove.
            return base.Remove(nv as IAttributeValue);
        }

        void ICollection<INamedValue>.CopyTo(INamedValue[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            // arrayIndex is advanced once per item with no room check, so an array too short for
            // Count items from arrayIndex on throws partway through copying.
            foreach (var item in this)
            {
                array[arrayIndex++] = item;
            }
        }

        bool ICollection<INamedValue>.Contains(INamedValue nv)
        {
            return base.Contains(nv as IAttributeValue);
        }

        void ICollection<INamedValue>.Add(INamedValue nv)
        {
            Add(nv as IAttributeValue);
        }

        System.Collections.Generic.IEnumerator<INamedValue> System.Collections.Generic.IEnumerable<INamedValue>.GetEnumerator()
        {
            // Reuses the IAttributeValue enumerator; covariance of IEnumerator<T> lets it be
            // returned as an enumerator of INamedValue.
            return this.GetEnumerator();
        }

        #endregion

        #region overrides
        protected override System.ComponentModel.ICollectionView VirtCreateView()
        {
            // Sort descriptions and the custom sort are cleared so the view keeps the collection's
            // own order, which is the attribute order used at construction.
            var view = new RBaseObjectNonDeletedCollectionView(this);
            view.SortDescriptions.Clear();
            view.CustomSort = null;

            return view;
        }

        #endregion

        #region свойства

        /// <summary>
        /// Признак того, что существует хотя бы один атрибут
        /// </summary>
        public bool HasAttributeValues
        {
            get { return this.Count > 0; }
        }

        /// <summary>
        /// Возвращает атрибуты экземпляра типа
        /// </summary>
        public ICollection<IAttributeValue> AttributeValues
        {
            // Returns this collection itself, so adding or removing through it changes this
            // collection.
            get { return this; }
        }

        /// <summary>
        /// Возвращает значения экземпляра типа
        /// </summary>
        public ICollection<INamedValue> Values
        {
            // Also returns this collection, seen through its ICollection<INamedValue>
            // implementation.
            get { return this; }
        }

        /// <summary>
        /// Возвращает либо атрибуты элементов коллекции, либо все их дочерние атрибуты
        /// </summary>
        /// <param name="withChidren">Если <c>true</c>, то вернуть все дочерние атрибуты каждого элемента,
        /// иначе - только атрибуты элементов </param>
        /// <returns>Коллекция атрибутов</returns>
        private IAttributeCollection GetAttributesForItems(bool withChidren)
        {
            // With withChidren true, each item contributes every entry of its attribute's
            // AllChildren instead of the attribute itself; with false, each item contributes
            // exactly its own attribute.
            var attributes = new RFieldCollection();

            IAttribute attributeExt;

            IDomainCollection domains;

            foreach (var item in this)
            {
                attributeExt = item.Attribute;

                if (withChidren)
                {
                    domains = attributeExt.AllChildren;

                    foreach (var domain in domains)
                    {
                        attributes.Add(domain as IAttribute);
                    }

                    // Skips the item's own attribute when children are requested, so the parent
                    // attribute is not in the result.
                    continue;
                }

                attributes.Add(attributeExt);
            }

            return attributes;
        }

        #endregion

        #region методы

        public IAttributeValue this[string attributeName]
        {
            get
            {
                // The name is matched against the child attributes of the items, and the value is
                // then found by attribute, which searches nested values; an unknown name throws
                // with the owner type's name, while a known attribute without a value gives null.
                var attributes = GetAttributesForItems(true);

                var attribute = attributes.FindByAnyName(attributeName);
                if (attribute == null)
                {
                    throw new ArgumentException(string.Format("Атрибут с именем '{0}' в описании типа '{1}' не найден", attributeName, Owner.MetadataObject.Name));
                }

                return this[attribute as IAttribute];
            }
        }

        public bool TryGetValue(string[] attributesNamePath, out IAttributeValue value)
        {
            // возвращаемое значение метода
            var ret = false;

            // свойство, которое будем читать, если весь путь до него определён
            IAttributeValue lastValue = null;

            value = null;

            if (attributesNamePath == null)
            {
                throw new ArgumentNullException("attributesNamePath");
            }
            if (attributesNamePath.Length == 0)
            {
                throw new ArgumentException("attributesNamePath");
            }
            var firstItem = attributesNamePath[0];
            if (string.IsNullOrWhiteSpace(firstItem))
            {
                throw new ArgumentException("attributesNamePath");
            }
            // The first path segment is matched only against the attributes of the top-level
            // items, not their children.
            var attributes = GetAttributesForItems(false);

            var attribute = attributes.FindByAnyName(firstItem);
            if (attribute != null)
            {
                ret = TryGetValue(attribute as IAttribute, out lastValue);
            }

            if (ret)
            {
                // A one-segment path ends here with the value found for that segment.
                if (attributesNamePath.Length == 1)
                {
                    value = lastValue;
                }
                else
                {
                    // The remaining segments are copied into a shorter array, e.g. {"A","B","C"}
                    // gives {"B","C"}, which is passed to the found value's own TryGetValue, so
                    // each recursion consumes one segment.
                    var newArray = new string[attributesNamePath.Length - 1];

                    for (var i = 1; i < attributesNamePath.Length; i++)
                    {
                        newArray[i - 1] = attributesNamePath[i];
                    }

                    ret = (lastValue as IDynamicTypeDescriptor).TryGetValue(newArray, out value);
                }
            }

            return ret;
        }

        public bool TryGetValue(string attributeName, out IAttributeValue value)
        {
            // возвращаемое значение метода
            var ret = false;

            value = null;

            // Unlike the string indexer, the name is resolved against all attributes of the
            // owner's metadata, and an unknown name returns false instead of throwing.
            var attribute = Owner.MetadataObject.AllAttributes.FindByAnyName(attributeName);
            if (attribute != null)
            {
                ret = TryGetValue(attribute as IAttribute, out value);
            }

            return ret;
        }

        /// <summary>
        /// Попытаться получить значение атрибута
        /// </summary>
        /// <param name="attribute">Описание атрибута</param>
        /// <param name="value">Возвращаемое значение атрибута</param>
        /// <returns><c>true</c> - значение атрибута найдено, <c>false</c> - атрибут не найден </returns>
        public bool TryGetValue(IAttribute attribute, out IAttributeValue value)
        {
            if (attribute == null)
            {
                throw new ArgumentNullException("attribute");
            }

            // Searches the items and their nested values; the first match wins.
            value = FindByAttribute(attribute);

            return value != null;
        }

        IAttributeValue IDynamicTypeDescriptor.GetAttributeValueByPath(string[] paths)
        {
            // The bool result of the path lookup is discarded; an unresolved path simply leaves
            // null.
            IAttributeValue result = null;

            (this as IDynamicTypeDescriptor).TryGetValue(paths, out result);

            return result;
        }

        IAttributeValue IDynamicTypeDescriptor.GetAttributeValueByPath(string path, char separator)
        {
            IAttributeValue result = null;

            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // Empty segments are dropped, e.g. with separator '/' the path "/A//B/" gives
            // {"A","B"}.
            var paths = path.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);

            result = (this as IDynamicTypeDescriptor).GetAttributeValueByPath(paths);
            return result;
        }

        IAttributeValue IDynamicTypeDescriptor.GetAttributeValueByPath(string path)
        {
            // The default separator is a backslash.
            var result = (this as IDynamicTypeDescriptor).GetAttributeValueByPath(path, '\\');
            return result;
        }

        public bool TryGetValueIfLoaded(IAttribute attribute, out IAttributeValue value)
        {
            if (attribute == null)
            {
                throw new ArgumentNullException("attribute");
            }

            // Searches only items that are loaded, structures or new, as FindByAttributeIfLoaded
            // decides.
            value = FindByAttributeIfLoaded(attribute);

            return value != null;
        }

        public IAttributeValue this[IAttribute attribute]
        {
            get
            {
                IAttributeValue result = null;

                // Returns null for an attribute with no value, but a null attribute still throws
                // from TryGetValue.
                this.TryGetValue(attribute, out result);

                return result;
            }
        }

        public IAttributeValue this[AttributeSystemName systemName]
        {
            get
            {
                // Resolves the system name against all attributes of the owner's metadata and
                // throws with the system name and type name when it is not there.
                var attribute = Owner.MetadataObject.AllAttributes.FindBySystemName(systemName);
                if (attribute == null)
                {
                    throw new ArgumentException(string.Format("Атрибут с системным именем '{0}' в описании типа '{1}' не найден", systemName, Owner.MetadataObject.Name));
                }

                return this[attribute];
            }
        }

        public bool TryGetValue(AttributeSystemName systemName, out IAttributeValue value)
        {
            // возвращаемое значение метода
            bool ret = false;

            value = null;

            var attribute = Owner.MetadataObject.AllAttributes.FindBySystemName(systemName);
            if (attribute != null)
            {
                // An unknown system name returns false rather than throwing, unlike the
                // system-name indexer.
                ret = TryGetValue(attribute as IAttribute, out value);
            }

            return ret;
        }

        #endregion

        #region владелец, проверка и сохранение

        /// <summary>Объект.</summary>
        public IObjectReference Owner
        {
            get { return this.m_Owner; }
        }

        public IErrorCollection ValidateBeforeSaving_Internal(IRSaveProvider provider)
        {
            var errors = new RErrorCollection();

            IErrorCollection subErrors;

            foreach (var attribute in this)
            {
                // Every item is validated and all errors are gathered, so one failing value does
                // not stop the others; an empty collection yields an empty error collection.
                subErrors = (attribute as AttributeValue).ValidateBeforeSaving_Internal(provider);

                if (subErrors != null && subErrors.Count > 0)
                {
                    errors.AddRange(subErrors);
                }
            }

            return errors;
        }

        public IErrorCollection ValidateAfterSaving_Internal(IRSaveProvider provider)
        {
            var errors = new RErrorCollection();

            IErrorCollection subErrors;

            foreach (var attribute in this)
            {
                subErrors = (attribute as AttributeValue).ValidateAfterSaving_Internal(provider);

                if (subErrors != null && subErrors.Count > 0)
                {
                    errors.AddRange(subErrors);
                }
            }

            return errors;
        }

        #region методы для поиска значений атрибутов в коллекции AttributeValueCollection

        internal AttributeValue FindByAttribute(IAttribute attribute, int? recn, int? prcn)
        {
            AttributeValue result = null;

            foreach (AttributeValue item in this)
            {
                // Each item decides how recn and prcn narrow the match; the first item in
                // collection order that returns a value wins.
                result = item.FindByAttribute(attribute, recn, prcn);

                if (result != null)
                {
                    break;
                }
            }

            return result;
        }

        internal AttributeValue FindByAttribute(IAttribute attribute)
        {
            AttributeValue result = null;

            foreach (AttributeValue item in this)
            {
                result = item.FindByAttribute(attribute);

                if (result != null)
                {
                    break;
                }
            }

            return result;
        }

        public IList<IAttributeValue> FindValuesByAttribute(IAttribute attribute, bool ifLoaded)
        {
            var result = new List<IAttributeValue>();

            IList<IAttributeValue> item;
            foreach (AttributeValue attrValue in this)
            {
                // Unlike FindByAttribute, matches from every item are gathered rather than
                // stopping at the first.
                item = attrValue.FindValuesByAttribute(attribute, ifLoaded);
                if (item != null)
                {
                    result.AddRange(item);
                }
            }

            return result;
        }

        internal AttributeValue FindByAttributeIfLoaded(IAttribute attribute)
        {
            AttributeValue result = null;

            foreach (AttributeValue item in this)
            {
                // Items that are not loaded are searched only if they are structures or new; all
                // other unloaded items are passed over.
                if (item.IsLoaded == true ||
                    item.Attribute.IsStructure == true ||
                    item.New == true)
                {
                    result = item.FindByAttribute(attribute);

                    if (result != null)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        #endregion
        public void Save(IRSaveProvider pConnection, int recn, int prcn)
        {
            // сначала удалим всё необходимое

            AttributeUserValue attrValue;

            // Two passes: every deleted user value is saved before any of the remaining user
            // values.
            foreach (AttributeValue item in this)
            {
                // Items that are not AttributeUserValue, such as property-backed values, are not
                // saved here in either pass.
                attrValue = item as AttributeUserValue;

                if (attrValue != null && attrValue.Deleted)
                {
                    attrValue.Save(pConnection, recn, prcn);
                }
            }

            // а затем сохраним всё остальное

            foreach (AttributeValue item in this)
            {
                attrValue = item as AttributeUserValue;

                if (attrValue != null && attrValue.Deleted == false)
                {
                    attrValue.Save(pConnection, recn, prcn);
                }
            }
        }

        /// <summary>
        /// Выбор реквизитов по способу реализации реквизита
        /// </summary>
        public AttributeValueCollection SelectByTypeRealization(ITypeRealization typeRealization)
        {
            // The result is a new collection for the same owner holding the same value objects,
            // not copies.
            var result = new AttributeValueCollection(this.Owner);

            IAttributeRealization attributeRealization;

            AttributeSingleValueStructure attributeSingleValueStructure;

            ICollection<IAttributeValue> attributeValues;

            foreach (AttributeValue item in this)
            {
                // An item is included when its attribute has a realization for the given type
                // realization.
                attributeRealization = item.Attribute.Realizations.FindByTypeRealization(typeRealization);
                if (attributeRealization != null)
                {
                    result.Add(item);
                }

                // Single-value structures are also searched recursively through their nested
                // values, so one structure can add both itself and matching children.
                attributeSingleValueStructure = item as AttributeSingleValueStructure;

                if (attributeSingleValueStructure != null)
                {
                    attributeValues = (item as IDynamicTypeDescriptor).AttributeValues;

                    if (attributeValues != null)
                    {
                        result.AddRange((attributeValues as AttributeValueCollection).SelectByTypeRealization(typeRealization));
                    }
                }
            }

            return result;
        }

        internal void ForceLoad()
        {
            foreach (AttributeValue item in this)
            {
                item.ForceLoad();
            }
        }

        #endregion

        #region сливание значений атрибутов

        /// <summary>
        /// Признак того, что любое из значений атрибутов требует сохранения
        /// </summary>
        public bool NeedToSave
        {
            get
            {
                bool result = false;
                foreach (var item in this)
                {
                    // Stops at the first item that needs saving; property-backed values always
                    // report false.
                    result |= item.NeedToSave;
                    if (result)
                    {
                        break;
                    }
                }
                return result;
            }
        }

        // вливание значений из источника
        public void Merge(AttributeValueCollection source, MergeMode mode)
        {
            if (source == null)
            {
                return;
            }

            // Source items are matched by attribute; items whose attribute is null or has no value
            // here are skipped, so a merge never adds new items.
            foreach (AttributeValue item in source)
            {
                IAttribute attr = item.Attribute;
                if (attr == null)
                {
                    continue;
                }
                // The indexer searches nested values too, so a source item can be merged into a
                // nested value of this collection.
                AttributeValue v = this[attr] as AttributeValue;
                if (v == null)
                {
                    continue;
                }
                v.Merge(item, mode);
            }
        }

        #endregion
    }
}
