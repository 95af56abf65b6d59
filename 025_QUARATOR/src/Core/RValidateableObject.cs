using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Core
{
    [DataContract]
    public abstract class RValidateableObject : MultiThreadCompatibleObject
        , IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo
    {
        private static IDictionary<Type, PropertyDescriptorCollection> g_CustomTypeDescriptorCache;
        //The doubley object used, instead of normal Hashtable to optimize memory
        //because the original implementaton of Hashtable is very dump, it just use a prime number list
        private FieldValuesDictionary m_Fields;
        private RValidateableObjectFlags m_Flags;

        /// <summary>
        /// Only value-type entries are copied, so reference values are left out of the clone. This
        /// includes the DataErrorInfoWrapper, so the clone gets its own wrapper on first use. Boxed
        /// value types can be shared because a boxed value is never changed in place.
        /// </summary>
        public override object Clone()
        {
            RValidateableObject NewObject = base.Clone() as RValidateableObject;
            //The doubley object used, instead of normal Hashtable, to optimize memory
            //because the original implementaton of Hashtable is very dump, it just use a prime number list
            NewObject.m_Fields = new FieldValuesDictionary();

            // This locks the source object's SyncObject, so the source's table cannot change while
            // it is being enumerated.
            lock (SyncObject)
            {
                if (m_Fields != null)
                {
                    foreach (DictionaryEntry field in m_Fields)
                    {
                        if (field.Value.GetType().IsValueType)
                        {
                            NewObject.m_Fields.Add(field.Key, field.Value);
                        }
                    }
                }
            }

            return NewObject;
        }

        /// <summary>
        /// False is stored as absence, and GetFieldBool turns a missing entry back into false, so
        /// the table only holds true values.
        /// </summary>
        protected void SetFieldBool(object key, bool val)
        {
            if (val == false)
            {
                this.SetField(key, null);
                return;
            }
            this.SetField(key, val);
        }
        /// <summary>
        /// Zero is stored as absence. For example, SetFieldLong(k, 0) removes k, and
        /// GetFieldLong(k) then returns 0.
        /// </summary>
        protected void SetFieldLong(object key, long val)
        {
            if (val == 0)
            {
                this.SetField(key, null);
                return;
            }
            this.SetField(key, val);
        }
        /// <summary>
        /// Null and empty strings are both stored as absence, so reading the value back yields
        /// null, not an empty string.
        /// </summary>
        protected void SetFieldString(object key, string val)
        {
            this.SetField(key, string.IsNullOrEmpty(val) ? null : val);
        }
        /// <summary>
        /// A null value is never stored. A missing key and a default value are the same state, and
        /// this is what lets TryGetValue treat null as "not found".
        /// </summary>
        protected void SetField(object key, object field)
        {
            if (key == null) throw new ArgumentNullException("key");
            lock (SyncObject)
            {
                if (field == null)
                {
                    //Cause setting a key to null means marking it to default
                    // so the field should be remove

                    //determine that the hashtable has an item with this key
                    if (m_Fields != null)
                    {
                        m_Fields.Remove(key);
                    }
                }
                else
                {
                    //Add the key if it's not set
                    if (m_Fields == null) m_Fields = new FieldValuesDictionary();

                    //trying to add the key
                    //in the case the key has been added before, the older value will be overwritten
                    // then it will be update. If it's not, a new item will be added to the Hashtable
                    m_Fields[key] = field;
                }
            }
        }

        /// <summary>
        /// This returns false when the key is missing. The cast throws if the key holds something
        /// other than a bool.
        /// </summary>
        protected bool GetFieldBool(object key)
        {
            bool defaultVal = false;

            object val = this.GetField(key);
            if (val != null) defaultVal = (bool)val;

            return defaultVal;
        }
        /// <summary>
        /// This returns 0 when the key is missing. The cast needs a boxed long exactly, so a boxed
        /// int under the same key throws.
        /// </summary>
        protected long GetFieldLong(object key)
        {
            long defaultVal = 0;

            object val = this.GetField(key);
            if (val != null) defaultVal = (long) val;

            return defaultVal;
        }
        protected object GetField(object key)
        {
            object val = null;

            //determine if the val was setted before
            if (m_Fields != null)
            {
                lock (SyncObject)
                {
                    if (m_Fields != null)
                    {
                        m_Fields.TryGetValue(key, out val);
                    }
                }
            }

            return val;
        }
        /// <summary>
        /// This returns null both when the key is missing and when the stored value is not a T.
        /// </summary>
        protected T GetField<T>(object key) where T : class
        {
            object objValue = this.GetField(key);
            return objValue as T;
        }

        /// <summary>
        /// Determine whether the current object is performing validation.
        /// </summary>
        [XmlIgnore]
        internal bool IsValidating
        {
            get { return BitUtility.BitGet(m_Flags, RValidateableObjectFlags.IsValidating); }
            private set { m_Flags = BitUtility.SetFlag(m_Flags, RValidateableObjectFlags.IsValidating, value); }
        }

        /// <summary>
        /// The flags are reset before NeedUserValidate is set, so an object always starts with
        /// NeedUserValidate on and IsValidating off.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            m_Flags = RValidateableObjectFlags.None;
            NeedUserValidate = true;
        }

        /// <summary>
        /// Add an error to the validation errors collection
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="error"></param>
#pragma warning disable 612, 618
        [Obsolete]
        protected void AddError(string propertyName, IError error)
        {
            this.AddError(propertyName, error.Text);
        }
#pragma warning restore 612, 618
        /// <summary>
        /// Any earlier error is cleared first, so each property holds at most one error. The change
        /// notification makes bound screens read the indexer again.
        /// </summary>
        [Obsolete]
        protected void AddError(string propertyName, string text)
        {
            this.DataErrorInfoWrapper.ClearError(propertyName);
            this.DataErrorInfoWrapper.PutError(propertyName, text);

            this.RaisePropertyChanged(propertyName);
        }

        [Obsolete]
        protected void RemoveError(string propertyName)
        {
            this.DataErrorInfoWrapper.ClearError(propertyName);

            this.RaisePropertyChanged(propertyName);
        }

        [Obsolete("")]
        protected void ClearErrors()
        {
            foreach (string key in this.DataErrorInfoWrapper.Keys)
                this.RemoveError(key);
        }

        protected IErrorCollection GetTemporaryErrors
        {
            get
            {
                return this.DataErrorInfoWrapper.ErrorCollection;
            }
        }

        //It's used to ensure that the method validate on server side is executed only once
        [DataMember]
        [XmlIgnore]
        public bool NeedUserValidate
        {
            get { return BitUtility.BitGet(m_Flags, RValidateableObjectFlags.NeedUserValidate); }
            set { m_Flags = BitUtility.SetFlag(m_Flags, RValidateableObjectFlags.NeedUserValidate, value); }
        }

        /// <summary>
        /// Validate this object with the default ISaveProvider component from the current REnvironment
        /// </summary>
        /// <returns></returns>
        public IErrorCollection Validate()
        {
            //get a provider pool from the current Environment
            //Use a connection from this provider pool
            //Get the current connection as a provider
            //Pass it to the entity
            IErrorCollection errors = null;
            // The provider is disposed when validation ends, including when Validate throws.
            using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                errors = this.Validate(provider);
            }

            return errors;
        }
        /// <summary>
        /// Validate this object with a custom ISaveProvider
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        public virtual IErrorCollection Validate(IRSaveProvider provider)
        {
            IErrorCollection errorCollection = null;

            errorCollection = this.VirtValidateBeforeSaving(provider);

            return errorCollection;
        }

        /// <summary>
        /// Every marked property, including non-public and inherited ones, is read and passed
        /// through CheckValue. The results are merged into one collection.
        /// </summary>
        protected virtual IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            var errors = new RErrorCollection();
            var validateableProperties = GetValidateableProperties(this.GetType());
            foreach (var prop in validateableProperties)
            {
                var propValue = prop.GetValue(this, null);
                errors.AddRange(this.CheckValue(prop.Name, propValue));
            }

            return errors;
        }

        /// <summary>
        /// Each level is scanned with DeclaredOnly, then the method recurses into the base type.
        /// The derived type's properties come first. The recursion stops at the first base that
        /// does not derive from RValidateableObject, so properties declared on RValidateableObject
        /// itself are never scanned.
        /// </summary>
        public static ICollection<System.Reflection.PropertyInfo> GetValidateableProperties(Type type)
        {
            if (type == null) throw new ArgumentNullException("type");

            //Master validation
            var errors = new List<System.Reflection.PropertyInfo>();
            var objecType = typeof(RValidateableObject);

            var properties = type.GetProperties(
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly);
            for (int i = 0; i < properties.Length; i++)
            {
                var attrs = properties[i].GetCustomAttributes(typeof(RValidatePropertyAttribute), false);
                if (attrs.Length > 0) errors.Add(properties[i]);
            }

            // IsSubclassOf is false for RValidateableObject itself, which is what ends the
            // recursion.
            if (type.BaseType != null && type.BaseType.IsSubclassOf(objecType))
                errors.AddRange(GetValidateableProperties(type.BaseType));

            return errors;
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// A private object instance is used as the key, so no string or other key stored by a
        /// subclass can collide with it.
        /// </summary>
        private static readonly object KEY_DATAERRORINFOWRAPPER = new object();
        
        /// <summary>
        /// This method provides the needed interface implementation of this object.
        /// The underlying DataErrorInfo object is the class DataErrorInfoWrapper that is the wrapper of the class DataErrorInfo 
        /// </summary>
        internal DataErrorInfoWrapper DataErrorInfoWrapper
        {
            // This uses double-checked creation: the fast path reads without a lock, and the read
            // is repeated under the lock so only one wrapper is ever stored per object.
            get
            {
                DataErrorInfoWrapper dataErrorInfoWrapper = this.m_DataErrorInfoWrapper;
                if (dataErrorInfoWrapper == null)
                {
                    lock (this.SyncObject)
                    {
                        dataErrorInfoWrapper = this.m_DataErrorInfoWrapper;
                        if (dataErrorInfoWrapper == null)
                        {
                            dataErrorInfoWrapper = new DataErrorInfoWrapper(this);
                            this.m_DataErrorInfoWrapper = dataErrorInfoWrapper;
                        }
                    }
                }

                return dataErrorInfoWrapper;
            }
        }
        
        string IDataErrorInfo.Error
        {
            get { return ((IDataErrorInfo)this.DataErrorInfoWrapper).Error; }
        }

        string IDataErrorInfo.this[string name]
        {
            get { return ((IDataErrorInfo)this.DataErrorInfoWrapper)[name]; }
        }


        private DataErrorInfoWrapper m_DataErrorInfoWrapper
        {
            //A DataErrorInfoWrapper must be stored, because it's necessary to hold its complex data like the current errors index
            get { return this.GetField<DataErrorInfoWrapper>(KEY_DATAERRORINFOWRAPPER); }
            set { this.SetField(KEY_DATAERRORINFOWRAPPER, value); }
        }

        /// <summary>
        /// It will check a particular property
        /// and apply all tests contained within it
        /// </summary>
        /// <param name="propName"></param>
        /// <returns></returns>
        public IErrorCollection CheckValue(string propName)
        {
            IErrorCollection errors = new RErrorCollection();

            var validateableProperties = GetValidateableProperties(this.GetType());
            foreach (var prop in validateableProperties)
            {
                if (prop.Name == propName)
                {
                    var propValue = prop.GetValue(this, null);
                    errors.AddRange(this.CheckValue(prop.Name, propValue));
                }
            }

            return errors;
        }

        internal IErrorCollection CheckValue(string propName, object propValue)
        {
            IErrorCollection errors = this.VirtCheckValue(propName, propValue);

            return errors;
        }

        /// <summary>
        /// By default there are no errors. Subclasses override this to apply the checks for each
        /// property.
        /// </summary>
        protected virtual IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            return new RErrorCollection();
        }

        #endregion

        #region ICustomTypeDescriptor Members

        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            return AttributeCollection.Empty;
        }

        string ICustomTypeDescriptor.GetClassName()
        {
            //can be null
            return null;
        }

        string ICustomTypeDescriptor.GetComponentName()
        {
            //can be null
            return null;
        }

        /// <summary>
        /// A new plain TypeConverter is returned on each call.
        /// </summary>
        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            return new TypeConverter();
        }

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            //can be null
            return null;
        }

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            //can be null
            return null;
        }

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            //can be null
            return null;
        }

        EventDescriptorCollection ICustomTypeDescriptor
            .GetEvents(Attribute[] attributes)
        {
            return EventDescriptorCollection.Empty;
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return EventDescriptorCollection.Empty;
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return ((ICustomTypeDescriptor)this).GetProperties(null);
        }

        PropertyDescriptorCollection ICustomTypeDescriptor
            .GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection rt = null;
            var objType = this.GetType();

            rt = VirtGetProperties(attributes);

            return rt;
        }

        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            return this.VirtGetPropertyOwner(pd);
        }

        #endregion

        private static IDictionary<Type, PropertyDescriptorCollection> m_CustomTypeDescriptorCache = new Dictionary<Type, PropertyDescriptorCollection>();
        /// <summary>
        /// Perform a cleanup of the static cached metadata
        /// </summary>
        protected internal void ResetCustomTypeDescriptorCache()
        {
            lock (m_CustomTypeDescriptorCache)
            {
                m_CustomTypeDescriptorCache.Clear();
            }
        }

        protected virtual object VirtGetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        /// <summary>
        /// The attribute filter passed in is replaced by RValidatePropertyAttribute, so only marked
        /// properties are described. The cache is keyed by the runtime type, so the filter is
        /// evaluated once per type.
        /// </summary>
        protected internal virtual PropertyDescriptorCollection VirtGetProperties(
            Attribute[] attributes)
        {
            PropertyDescriptorCollection staticCollection = null;
            PropertyDescriptorCollection rt = new PropertyDescriptorCollection(null);

            PropertyDescriptorCollection currentCollection;

            // The static cache is shared by all instances and threads, so both lookup and insert
            // happen under the one lock.
            lock (m_CustomTypeDescriptorCache)
            {
                if (!m_CustomTypeDescriptorCache.TryGetValue(this.GetType(), out staticCollection))
                {
                    attributes = new Attribute[] { new RValidatePropertyAttribute() };
                    staticCollection = new PropertyDescriptorCollection(null);
                    currentCollection = TypeDescriptor.GetProperties(this.GetType(), attributes);
                    if (currentCollection != null)
                    {
                        for (int i = 0; i < currentCollection.Count; i++)
                        {
                            // Each descriptor is wrapped in ViewModelPropertyDescriptor once, when
                            // it is cached, not on every call.
                            staticCollection.Add(new ViewModelPropertyDescriptor(currentCollection[i]));
                        }
                    }

                    //所有对应某个特定的Type类型的PropertyDescriptorCollection集合都是可以在此Type的所有实例之间被共享
                    m_CustomTypeDescriptorCache.Add(this.GetType(), staticCollection);
                }
            }

            // A new collection is returned each time, so a caller that edits the result does not
            // change the cached collection.
            rt.AddRange(staticCollection);

            return rt;
        }


        /// <summary>
        /// The doubley object used, instead of normal Hashtable to optimize memory
        /// because the original implementaton of Hashtable is very dump, it just use a prime number list
        /// </summary>
        private class FieldValuesDictionary : Hashtable
        {
            /// <summary>
            /// An initial capacity of 1 with load factor 1 keeps the table small for objects that
            /// store only a few fields.
            /// </summary>
            public FieldValuesDictionary() : base(1, 1f) { }

            /// <summary>
            /// This reports false for a missing key because Hashtable's indexer returns null for a
            /// missing key. SetField never stores null, so no stored value is misread as missing.
            /// </summary>
            public bool TryGetValue(object key, out object val)
            {
                val = this[key];
                return val != null;
            }
        }

        /// <summary>
        /// The flags are packed into one int. IsValidating and NeedUserValidate must keep distinct
        /// bits.
        /// </summary>
        [Flags]
        enum RValidateableObjectFlags : int
        {
            None = 0,
            IsValidating = 0x1,
            NeedUserValidate = 0x2,
        }
    }
}
