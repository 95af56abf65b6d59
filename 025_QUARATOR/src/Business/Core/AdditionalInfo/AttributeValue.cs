/*
 * Base for one attribute value attached to an owning object; it carries the attribute metadata,
 * the RECN/PRCN record numbers, read-only and calculate-later flags, and cached visibility and
 * possible-value lists. Reading Value goes through ValueInternal: identifier, type and state roles
 * are answered from the owner, and every other attribute calls the subclass GetValue. Setting a
 * different value calls SetValue, raises change notifications on this value, on its parent value
 * and on the owner under dotted path names, and then resets dependent visibility, default values,
 * possible values and mandatory state on related values found through
 * RField.GetNearestAttributeValuesFor. Validation before and after saving is filtered by the save
 * provider's attribute list and handed to the attribute's RField. Nested values are reached
 * through AttributeValues, which is null at this level.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.TypeManager;


namespace QUARATOR.Business.Core.AdditionalInfo
{
    [RSavedProcedure("DUMMY", CallLoad = false, ThisOnly = true)]
    internal abstract partial class AttributeValue : RBaseObject, IAttributeValue, IDynamicTypeDescriptor, IHavePossibleValues
    {
        private static readonly object KEY_POSSIBLEVALUES = new object(); // только кэш для самого атрибута, не более того
        /// <summary>
        /// These keys index the base object's field store; m_PossibleValues, m_RECN and m_PRCN are
        /// properties over that store, not plain fields.
        /// </summary>
        private static readonly object KEY_RECN = new object();
        private static readonly object KEY_PRCN = new object();

        private RObjectReference m_Owner;
        private IAttribute m_Attribute;
        /// <summary>
        /// Bit 0 holds the explicit read-only flag and bit 1 the calculate-later flag, which is why
        /// the array has length 2.
        /// </summary>
        private System.Collections.BitArray m_Flags;
        /// <summary>
        /// Written through the IsVisible setter and read only by GetVisibleDynamic, where true
        /// skips the dynamic check; the IsVisible getter itself ignores it.
        /// </summary>
        private bool m_IsVisible;
        /// <summary>
        /// Cached dynamic visibility; null means not yet computed, and ResetVisibility sets it back
        /// to null.
        /// </summary>
        private bool? m_IsDynamicVisible;

        internal static char ValuesSeparator { get { return Convert.ToChar(124); } }

        private INamedValueCollection m_PossibleValues
        {
            get { return GetField<INamedValueCollection>(KEY_POSSIBLEVALUES); }
            set { SetField(KEY_POSSIBLEVALUES, value); }
        }

        private int m_RECN
        {
            // Kept as a long in the field store and narrowed to int on read.
            get { return (int)GetFieldLong(KEY_RECN); }
            set { SetFieldLong(KEY_RECN, value); }
        }

        private int m_PRCN
        {
            get { return (int)GetFieldLong(KEY_PRCN); }
            set { SetFieldLong(KEY_PRCN, value); }
        }

        internal AttributeValue(IObjectReference owner, IAttribute attribute)
        {
            // A null owner is rejected; an owner that is not an RObjectReference leaves m_Owner
            // null because of the as-cast.
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            m_Owner = owner as RObjectReference;
            m_Attribute = attribute;
            m_Flags = new System.Collections.BitArray(2);
        }

        public IObjectReference Owner { get { return m_Owner; } }

        public IAttribute Attribute { get { return m_Attribute; } }

        public override bool NeedToSave
        {
            get
            {
                bool result = false;
                // Values of read-only attributes never need saving; a value without an attribute
                // defers to the base rule.
                if ((Attribute == null) || !Attribute.IsReadOnly)
                {
                    result = base.NeedToSave;
                }
                return result;
            }
        }

        [RSavedProperty("B88RECN")]
        internal int RECN
        {
            get
            {
                // Reading RECN triggers a load first; setting it does not load, it only stores the
                // number and raises a notification.
                CheckLoad();
                return m_RECN;
            }
            set
            {
                m_RECN = value;
                this.NotifyPropertyChanged(() => RECN);
            }
        }

        [RSavedProperty("B88PRCN")]
        internal virtual int PRCN
        {
            get
            {
                CheckLoad();
                return m_PRCN;
            }
            set
            {
                m_PRCN = value;
                this.NotifyPropertyChanged(() => PRCN);
            }
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection result = new RErrorCollection();
            // Validation needs an attribute, user validation on both this value and its owner,
            // and, when the provider is internal, the provider's IsValidate flag.
            bool isValidate = (Attribute != null) && NeedUserValidate && ((Owner as RValidateableObject).NeedUserValidate);
            if (isValidate && provider is IRSaveProviderInternal)
            {
                isValidate = (provider as IRSaveProviderInternal).IsValidate;
            }
            // Only non-deleted values of attributes with a value restriction are checked; the
            // value is first turned into a list so single and multiple values go through the same
            // RField check.
            if (isValidate && !Deleted && Attribute.IsHasAnyValueRestriction)
            {
                System.Collections.IList values = RField.ConvertObjectToList(Value);
                result = (Attribute as RField).TryCheckValueBeforeSaving(Owner, this, values, provider);
            }
            return result;
        }

        protected override IErrorCollection VirtValidateAfterSaving(IRSaveProvider provider)
        {
            // Starts from the base result, which the restriction check replaces whenever it runs.
            IErrorCollection result = base.VirtValidateAfterSaving(provider);
            bool isValidate = (Attribute != null) && NeedUserValidate && ((Owner as RValidateableObject).NeedUserValidate);
            if (isValidate && provider is IRSaveProviderInternal)
            {
                isValidate = (provider as IRSaveProviderInternal).IsValidate;
            }
            if (isValidate && !Deleted && Attribute.IsHasAnyValueRestriction)
            {
                System.Collections.IList values = RField.ConvertObjectToList(Value);
                result = (Attribute as RField).TryCheckValueAfterSaving(Owner, this, values, provider);
            }
            return result;
        }

        internal IErrorCollection ValidateBeforeSaving_Internal(IRSaveProvider provider)
        {
            IErrorCollection result = null;
            IRSaveProviderInternal providerInternal = provider as IRSaveProviderInternal;
            bool isValidate = true;
            if (providerInternal != null)
            {
                // A non-empty ValidateableAttributes list on an internal provider limits
                // validation to the attribute IDs in that list; with no list, an empty list, or no
                // attribute, every value is validated. A skipped value returns null rather than an
                // empty collection.
                if (isValidate && providerInternal.ValidateableAttributes != null && providerInternal.ValidateableAttributes.Count > 0)
                {
                    IAttribute attr = this.Attribute;
                    if (attr != null)
                        isValidate = providerInternal.ValidateableAttributes.Contains((long)attr.ID);
                }
            }

            if (isValidate)
                result = VirtValidateBeforeSaving(provider);

            return result;
        }

        public bool IsUserChanged { get; internal set; }

        internal IErrorCollection ValidateAfterSaving_Internal(IRSaveProvider provider)
        {
            IErrorCollection result = null;
            IRSaveProviderInternal providerInternal = provider as IRSaveProviderInternal;
            bool isValidate = true;
            if (providerInternal != null)
            {
                if (isValidate && providerInternal.ValidateableAttributes != null && providerInternal.ValidateableAttributes.Count > 0)
                {
                    IAttribute attr = this.Attribute;
                    if (attr != null)
                        isValidate = providerInternal.ValidateableAttributes.Contains((long)attr.ID);
                }
            }

            if (isValidate)
                result = VirtValidateAfterSaving(provider);

            return result;
        }

        public string Name { get { return Attribute.ShortestName; } }

        internal virtual AttributeValueCollection AttributeValues { get { return null; } }

        public System.Collections.Generic.ICollection<INamedValue> Values { get { return AttributeValues; } }

        /// <summary>
        /// Sets the record numbers before saving, so the B88RECN and B88PRCN properties are written
        /// with these values.
        /// </summary>
        public virtual void Save(IRSaveProvider pConnection, int recn, int prcn)
        {
            RECN = recn;
            PRCN = prcn;
            Save(pConnection);
        }

        [RSavedProperty("B88INFO")]
        protected internal string SerializedValue { get { return GetSerializedValue(); } }

        /// <summary>
        /// Source of the B88INFO property; it is null here and subclasses supply the string.
        /// </summary>
        internal virtual string GetSerializedValue()
        {
            return null;
        }

        /// <summary>
        /// At this level recn and prcn are ignored and matching is by attribute only.
        /// </summary>
        internal virtual AttributeValue FindByAttribute(IAttribute attribute, int? recn, int? prcn)
        {
            if (!Attribute.Equals(attribute))
            {
                return null;
            }
            return this;
        }

        internal virtual AttributeValue FindByAttribute(IAttribute attribute)
        {
            return Attribute.Equals(attribute) ? this : null;
        }

        public virtual System.Collections.Generic.IList<IAttributeValue> FindValuesByAttribute(IAttribute attribute, bool ifLoaded)
        {
            System.Collections.Generic.List<IAttributeValue> result = null;
            if (Attribute != null && Attribute.Equals(attribute))
            {
                // The value is returned when the caller passes ifLoaded, or when it is already
                // loaded, belongs to a structure attribute, or is new; otherwise the result is
                // null, not an empty list.
                if (ifLoaded || IsLoaded || Attribute.IsStructure || New)
                {
                    result = new System.Collections.Generic.List<IAttributeValue>();
                    result.Add(this);
                }
            }
            return result;
        }

        internal IList<AttributeValue> GetParentAttributeValues(IAttributeValue stopOnValue)
        {
            List<AttributeValue> result = new List<AttributeValue>();
            if (ParentAttributeValue != null)
            {
                // Walks up the parent chain nearest first and stops before stopOnValue; for a
                // chain C→B→A with stopOnValue A, calling on C returns [B].
                if (stopOnValue == null || ParentAttributeValue != stopOnValue)
                {
                    result.Add(ParentAttributeValue);
                    result.AddRange(ParentAttributeValue.GetParentAttributeValues(stopOnValue));
                }
            }
            return result;
        }

        public virtual bool IsVisible
        {
            // Visible only when the attribute is visible, has no C# property realization and the
            // access right is granted.
            get { return Attribute.IsVisible && (!Attribute.IsHasCSharpPropertyRealization) && Attribute.IsHasRightOnAccessTag; }
            set { m_IsVisible = value; }
        }

        public bool IsEditable
        {
            get
            {
                bool result = false;
                // Editable only under a multi-value restriction that allows editing; any other
                // restriction, or none, gives false.
                IMultiValueRestriction multiValueRestriction = Attribute.Restriction as IMultiValueRestriction;
                if (multiValueRestriction != null)
                {
                    result = multiValueRestriction.IsEditable;
                }
                return result;
            }
        }

        public bool IsMultiSelection { get { return Attribute.IsMultiSelection; } }

        public bool IsReadOnly
        {
            // Read-only if flagged explicitly, if the attribute is read-only, or if the edit right
            // is missing; the setter changes only the explicit flag, so setting false cannot
            // override the other two.
            get { return m_Flags.Get(0) || Attribute.IsReadOnly || (!Attribute.IsHasRightOnEditTag); }
            set
            {
                m_Flags.Set(0, value);
                this.RaisePropertyChanged(() => IsReadOnly);
            }
        }

        internal bool IsCalculateLater
        {
            get { return m_Flags.Get(1); }
            set
            {
                m_Flags.Set(1, value);
                this.RaisePropertyChanged(() => IsCalculateLater);
            }
        }

        public virtual bool GetVisibleDynamic(object context)
        {
            // An explicit m_IsVisible of true wins outright; otherwise dynamic visibility is
            // computed once under SyncObject, with a second null check inside the lock so
            // concurrent callers compute it only once.
            bool result = m_IsVisible;
            if (!result)
            {
                if (m_IsDynamicVisible == null)
                {
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(SyncObject, ref lockTaken);
                        if (m_IsDynamicVisible == null)
                        {
                            m_IsDynamicVisible = Attribute.GetDynamicVisibility(Owner, context, this);
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(SyncObject);
                        }
                    }
                }
                result = m_IsDynamicVisible.Value; // если атрибут виден
            }
            // Even a visible value is hidden when any ancestor is hidden, which is checked
            // recursively up the parent chain.
            if (result)
            {
                AttributeValue parentValue = ParentAttributeValue;
                if (parentValue != null)
                {
                    result = parentValue.GetVisibleDynamic(context); // то проверяем родителя - если невидим родитель, то я невидим - этот я     
                }
            }
            return result;
        }

        public virtual bool IsEmpty { get { return false; } }

        protected override System.Xml.XmlNode VirtAppendToXML(System.Xml.XmlNode parent)
        {
            return null;
        }

        public bool HasAttributeValues
        {
            get
            {
                return ((AttributeValues != null) && (AttributeValues.Count > 0));
            }
        }

        System.Collections.Generic.ICollection<IAttributeValue> IDynamicTypeDescriptor.AttributeValues
        {
            get { return AttributeValues; }
        }

        IAttributeValue IDynamicTypeDescriptor.this[string attributeName]
        {
            get
            {
                // All descriptor lookups return null or false when there are no nested values,
                // which is always the case at this level.
                if (AttributeValues == null)
                {
                    return null;
                }
                return AttributeValues[attributeName];
            }
        }

        IAttributeValue IDynamicTypeDescriptor.this[IAttribute attribute]
        {
            get
            {
                if (AttributeValues == null)
                {
                    return null;
                }
                return AttributeValues[attribute];
            }
        }

        IAttributeValue IDynamicTypeDescriptor.this[AttributeSystemName systemName]
        {
            get
            {
                if (AttributeValues == null)
                {
                    return null;
                }
                return AttributeValues[systemName];
            }
        }

        bool IDynamicTypeDescriptor.TryGetValue(AttributeSystemName systemName, out IAttributeValue value)
        {
            bool result = false;
            value = null;
            if (AttributeValues != null)
            {
                result = AttributeValues.TryGetValue(systemName, out value);
            }
            return result;
        }

        bool IDynamicTypeDescriptor.TryGetValue(string[] attributesNamePath, out IAttributeValue value)
        {
            bool result = false;
            value = null;
            AttributeValueCollection avs = AttributeValues;
            if (avs != null)
            {
                result = avs.TryGetValue(attributesNamePath, out value);
            }
            return result;
        }

        bool IDynamicTypeDescriptor.TryGetValue(string attributeName, out IAttributeValue value)
        {
            bool result = false;
            value = null;
            // A dotted name such as "Address.City" is split and resolved through the path
            // overload; a name without dots is looked up directly in the nested collection.
            string[] attributesNamePath = attributeName.Split('.');
            if (attributesNamePath.Length == 1)
            {
                AttributeValueCollection avs = AttributeValues;
                if (avs != null)
                {
                    result = avs.TryGetValue(attributeName, out value);
                }
            }
            else if (attributesNamePath.Length > 1)
            {
                result = (this as IDynamicTypeDescriptor).TryGetValue(attributesNamePath, out value);
            }
            return result;
        }

        bool IDynamicTypeDescriptor.TryGetValue(IAttribute attribute, out IAttributeValue value)
        {
            bool result = false;
            value = null;
            AttributeValueCollection avs = AttributeValues;
            if (avs != null)
            {
                result = avs.TryGetValue(attribute, out value);
            }
            return result;
        }

        bool IDynamicTypeDescriptor.TryGetValueIfLoaded(IAttribute attribute, out IAttributeValue value)
        {
            bool result = false;
            value = null;
            if (AttributeValues != null)
            {
                result = AttributeValues.TryGetValueIfLoaded(attribute, out value);
            }
            return result;
        }

        public IAttributeValue GetAttributeValueByPath(string[] paths)
        {
            IAttributeValue result = null;
            (this as IDynamicTypeDescriptor).TryGetValue(paths, out result);
            return result;
        }

        public IAttributeValue GetAttributeValueByPath(string path, char separator)
        {
            IAttributeValue result = null;
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            // Empty segments are dropped, so doubled, leading or trailing separators give the same
            // path as single ones.
            string[] paths = path.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            result = GetAttributeValueByPath(paths);
            return result;

        }

        public IAttributeValue GetAttributeValueByPath(string path)
        {
            // The default separator for paths is a backslash.
            IAttributeValue result = GetAttributeValueByPath(path, '\\');
            return result;
        }

        internal virtual AttributeValue ParentAttributeValue { get { return null; } }

        protected override void OnDeletedChanged()
        {
            base.OnDeletedChanged();
            // Deleting or restoring a value can change the visibility of attributes that depend on
            // it.
            ResetVisibilityDependsOnValues();
        }

        /// <summary>
        /// Может вызываться вручную при изменении значения в коллекции
        /// </summary>
        internal void NotifyOnValueChanged()
        {
            this.NotifyPropertyChanged(() => Value);
        }

        /// <summary>
        /// Получить или установить значение экземпляра атрибута для редактирования
        /// </summary>
        public object ValueInternal
        {
            get
            {
                Object val = null;
                IAttribute attribute = Attribute;

                //?? Неявная роль атрибута без хранения
                if ((attribute != null) && (attribute.IsIdentifierRole))
                {
                    val = Owner.ID;
                }
                //?? Неявная роль атрибута без хранения
                else if ((attribute != null) && (attribute.IsTypeRole))
                {
                    val = Owner.TypeID;
                }
                //?? Неявная роль атрибута без хранения
                else if ((attribute != null) && (attribute.IsStateRole))
                {
                    // A business-object owner supplies the state from ApplicationStateID; any
                    // other owner falls back to GetValue.
                    RBusinessObject ro = Owner as RBusinessObject;
                    if (ro != null)
                    {
                        val = ro.ApplicationStateID;
                    }
                    else
                    {
                        //?? Пока идет загрузка, то AttributeValue.CheckLoad уже вызван, но еще не все загружено - вызываем базовый GetValue()                        
                        val = GetValue(); // ApplicationState контрола не может ждать пока грузятся остальные атрибуты
                    }
                }
                else
                {
                    val = GetValue();
                }
                return val;
            }
            set
            {
                SetValueInternal(value);
            }
        }

        /// <summary>
        /// Установить значение экземпляра атрибута.
        /// </summary>
        private void SetValueInternal(object value)
        {
            // The current value is captured before SetValue so the comparison below sees the old
            // value.
            Object currValue = CurrentValue;

            if (value == System.DBNull.Value)
            {
                value = null;
            }
            // A change counts only when exactly one side is null or Equals fails: null→null and
            // 5→5 do nothing, null→5 and 5→null both fire. DBNull has already become null.
            if ((value != null) && !value.Equals(currValue) || ((currValue != null) && !currValue.Equals(value)))
            {
                SetValue(value); // обязательно должен поменять CurrentValue
                NotifyOnValueChanged();
                this.NotifyPropertyChanged(() => IsEmpty);

                AttributeValue parentAttributeValue = this.ParentAttributeValue;
                if (parentAttributeValue != null)
                {
                    // The parent value is notified under the attribute's Name and also under its
                    // ShortName when one is set.
                    parentAttributeValue.NotifyPropertyChanged(Attribute.Name);
                    if (!String.IsNullOrWhiteSpace(Attribute.ShortName))
                    {
                        parentAttributeValue.NotifyPropertyChanged(Attribute.ShortName);
                    }
                }

                // Builds dotted paths from the root down; a parent Address with a child City gives
                // "Address.City", and the short path uses ShortName at each level where present,
                // otherwise Name.
                System.Text.StringBuilder sbLongName = new System.Text.StringBuilder();
                System.Text.StringBuilder sbShortName = new System.Text.StringBuilder();
                sbLongName.Append(Attribute.Name);
                if (!String.IsNullOrWhiteSpace(Attribute.ShortName))
                {
                    sbShortName.Append(Attribute.ShortName);
                }
                else
                {
                    sbShortName.Append(Attribute.Name);
                }
                while (parentAttributeValue != null)
                {
                    // Важно без пробелов
                    sbLongName.Insert(0, '.');
                    sbShortName.Insert(0, '.');

                    sbLongName.Insert(0, parentAttributeValue.Attribute.Name);
                    if (!String.IsNullOrWhiteSpace(parentAttributeValue.Attribute.ShortName))
                    {
                        sbShortName.Insert(0, parentAttributeValue.Attribute.ShortName);
                    }
                    else
                    {
                        sbShortName.Insert(0, parentAttributeValue.Attribute.Name);
                    }
                    parentAttributeValue = parentAttributeValue.ParentAttributeValue;
                }

                // The owner is always notified under the long path; the short path is raised too
                // only when it differs.
                m_Owner.NotifyPropertyChanged(sbLongName.ToString());
                if (sbLongName.ToString() != sbShortName.ToString())
                {
                    m_Owner.NotifyPropertyChanged(sbShortName.ToString());
                }

                // Dependent values are refreshed only after a real change, never when the new
                // value equals the old one.
                ResetVisibilityDependsOnValues();
                ResetDefaultValueDependsOnValues();
                ResetPossibleDependsOnValues();
                ResetManadatoryDependsOnValues();
            }
        }

        [RValidateProperty]
        public object Value
        {
            get
            {
                return ValueInternal;
            }
            set
            {
                // Setting through Value throws for read-only values; assigning ValueInternal skips
                // that check.
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Для атрибута установлен признак 'Только чтение'");
                }
                ValueInternal = value;
            }
        }

        protected void SetDinProp()
        {
            SavedPropColl.SetDinProp(this);
        }

        internal void ResetDefaultValueDependsOnValues()
        {
            IAttributeCollection attrs = Attribute.DependsOnAttributes_DefaultValue;
            if (attrs != null)
            {
                IList<IAttributeValue> values;
                foreach (IAttribute a in attrs)
                {
                    // For each dependent attribute, the nearest matching values relative to this
                    // owner and this value are reset; ResetDefaultValue in turn resets that
                    // value's own dependents, so the reset spreads along the chain.
                    values = RField.GetNearestAttributeValuesFor(Owner, this, a);
                    // сброс дефолтных значений
                    foreach (AttributeValue v in values)
                    {
                        v.ResetDefaultValue();
                    }
                }
            }
        }

        internal void ResetPossibleDependsOnValues()
        {
            IAttributeCollection attrs = Attribute.DependsOnAttributes_PossibleValues;
            if (attrs != null)
            {
                IList<IAttributeValue> values;
                foreach (IAttribute a in attrs)
                {
                    values = RField.GetNearestAttributeValuesFor(Owner, this, a);
                    foreach (AttributeValue v in values)
                    {
                        v.ResetPossibleValues();
                    }
                }
            }
        }

        internal void ResetManadatoryDependsOnValues()
        {
            IAttributeCollection attrs = Attribute.DependsOnAttributes_Mandatory;
            if (attrs != null)
            {
                IList<IAttributeValue> values;
                foreach (IAttribute a in attrs)
                {
                    values = RField.GetNearestAttributeValuesFor(Owner, this, a);
                    foreach (AttributeValue v in values)
                    {
                        // Mandatory dependents have no cached state here; they only receive a
                        // Value change notification.
                        v.NotifyOnValueChanged();
                    }
                }
            }
        }

        internal void ResetVisibilityDependsOnValues()
        {
            IAttributeCollection attrs = Attribute.DependsOnAttributes_Visibility;
            if (attrs != null)
            {
                IList<IAttributeValue> values;
                foreach (IAttribute a in attrs)
                {
                    values = RField.GetNearestAttributeValuesFor(Owner, this, a);
                    foreach (AttributeValue v in values)
                    {
                        v.ResetVisibility();
                    }
                }
            }
        }

        internal void ResetVisibility()
        {
            // Clearing the cache makes the next GetVisibleDynamic call recompute visibility.
            m_IsDynamicVisible = null;
            VirtResetVisibility();
        }

        protected virtual void VirtResetVisibility()
        {
            this.NotifyPropertyChanged(() => IsVisible);
        }

        internal virtual void ResetDefaultValue()
        {
            ResetDefaultValueDependsOnValues();
        }

        internal void ResetPossibleValues()
        {
            // Dropping the cache makes the next read of PossibleValues rebuild the list from the
            // current dependency values.
            m_PossibleValues = null;
            this.NotifyPropertyChanged(() => (this as IHavePossibleValues).PossibleValues); // !!! это потому что атрибут может меняться динамически
        }

        bool IHavePossibleValues.HasPossibleValues
        {
            get { return (Attribute as IHavePossibleValues).HasPossibleValues; }
        }

        public INamedValueCollection PossibleValues
        {
            get
            {
                INamedValueCollection result = m_PossibleValues;
                if (result == null)
                {
                    // Dependency values are gathered outside the lock; the list is then built once
                    // under SyncObject with a second null check, so concurrent readers share one
                    // result.
                    System.Collections.Generic.ICollection<INamedValue> parameters = GetValuesDependsFromAttributes_PossibleValues();
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(SyncObject, ref lockTaken);
                        result = m_PossibleValues;
                        if (result == null)
                        {
                            result = (Attribute as IHavePossibleValues).GetPossibleValues(parameters);
                            m_PossibleValues = result;
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(SyncObject);
                        }
                    }
                }
                return result;
            }
        }

        INamedValueCollection IHavePossibleValues.GetPossibleValues(System.Collections.Generic.ICollection<INamedValue> parameters)
        {
            // Skips the cache and asks the attribute directly with the given parameters.
            return (Attribute as IHavePossibleValues).GetPossibleValues(parameters);
        }

        private System.Collections.Generic.ICollection<INamedValue> GetValuesDependsFromAttributes_PossibleValues()
        {
            return Attribute.GetValuesDependsFromAttributes_PossibleValues(Owner, this);
        }

        /// <summary>
        /// Загрузка только текущего значения (для справочных атрибутов надо будет переопределить, чтобы загружался весь список AttributeValues)
        /// </summary>
        internal virtual void ForceLoad()
        {
            // Reading Value runs ValueInternal, which for ordinary attributes calls GetValue and
            // so performs whatever load the subclass does; identifier, type and state roles read
            // from the owner instead.
            object val = Value;
        }
    }
}
