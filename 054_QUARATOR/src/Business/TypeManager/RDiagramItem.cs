/*
 * Keeps a diagram element's free-form settings in a key/value dictionary and turns them into one
 * delimited string and back for storage. Setting a value through SetPropertyValue drops the cached
 * string, and GetSerializedPropertyValues rebuilds it lazily on the next read.
 * SetSerializedPropertyValues replaces the whole dictionary and keeps the given string as the
 * cache. The element's diagram is the inherited owned object, and the class attributes pair the
 * owner storage columns with the inherited owner properties.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QUARATOR.ViewModel.Diagram;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager.TypicalActivity;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Базовый класс для элементов диаграммы
    /// </summary>
    [RSavedClassPropertyAttribute("P06MBID", "OwnedObjectID")]
    [RSavedClassPropertyAttribute("P06MBST", "OwnedObjectTypeID")]
    public abstract class RDiagramItem : ROwnedObject, IDiagramItem
    {
        /// <summary>
        /// Cached serialized form of PropertyValues; null means it is stale and must be rebuilt
        /// from the dictionary.
        /// </summary>
        private string m_SerializedPropertyValues;
        private Dictionary<object, object> m_PropertyValues = null;

        protected override void Initialize()
        {
            base.Initialize();
            // Assigned after base.Initialize has run, so this value is the one left in place
            // whatever the base step sets.
            _IsLoad = true;
        }

        #region Properties

        /// <summary>
        /// Типовая операция, в состав которой входит элемент диаграммы
        /// </summary>
        public QUARATOR.Business.Core.IObject Diagram
        {
            get { return OwnedObject; }
            set
            {
                OwnedObject = value;
                NotifyPropertyChanged(() => Diagram);
            }
        }

        /// <summary>
        /// ViewModel, связанный с данным объектом
        /// </summary>
        public IViewModel ViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Полный список настроек
        /// </summary>
        protected Dictionary<object, object> PropertyValues
        {
            get
            {
                // Created on first access, so derived classes never see a null dictionary.
                if (m_PropertyValues == null)
                {
                    m_PropertyValues = new Dictionary<object, object>();                    
                }
                return m_PropertyValues;
            }
        }

        string IDiagramItem.Name
        {
            get { return base.Name; }
        }

        #endregion

        #region Methods

        protected object GetPropertyValue(object key, object defaultValue)
        {
            object retval;
            // A missing key yields defaultValue, while a key present with a null value returns
            // null.
            if (!PropertyValues.TryGetValue(key, out retval))
            {
                retval = defaultValue;
            }
            return retval;
        }

        protected void SetPropertyValue(object key, object value)
        {
            PropertyValues[key] = value;
            // Any change makes the cached string stale, and the next GetSerializedPropertyValues
            // call rebuilds it.
            InvalidateSerializedPropertyValues();
        }

        protected string GetSerializedPropertyValues()
        {
            string retval = m_SerializedPropertyValues;
            if (retval == null)
            {
                StringBuilder builder = new StringBuilder();
                object value;
                Type valueType;
                foreach (KeyValuePair<object, object> pair in PropertyValues)
                {
                    // Null values are left out of the string entirely, so after a reload those
                    // keys are absent and GetPropertyValue falls back to the default.
                    if (pair.Value != null)
                    {
                        // Each entry becomes key, separator, value, separator; for example Left=10
                        // and Top=20 give "Left¤10¤Top¤20¤".
                        builder.Append(pair.Key.ToString());
                        builder.Append('¤');
                        value = pair.Value;
                        valueType = value.GetType();
                        // Double and decimal values are stored as whole numbers: Convert.ToInt64
                        // rounds to nearest with ties to even, so 12.6 is written as 13 and 12.5
                        // as 12.
                        if (valueType == typeof(double) || valueType == typeof(decimal))
                        {
                            value = Convert.ToInt64(value);
                        }
                        builder.Append(value.ToString());
                        builder.Append('¤');
                    }
                }
                retval = builder.ToString();
                m_SerializedPropertyValues = retval;
            }
            return retval;
        }

        protected void SetSerializedPropertyValues(string serializedPropertyValues)
        {
            // Clearing first means a null or empty string leaves no settings at all.
            PropertyValues.Clear();
            if (!string.IsNullOrEmpty(serializedPropertyValues))
            {
                // The trailing separator yields a final empty item, which the empty-key check
                // below skips; "Left¤10¤" splits into Left, 10 and an empty string.
                string[] items = serializedPropertyValues.Split('¤');
                string key;
                string value;
                for (int i = 0; i < items.Length; i = i + 2)
                {
                    key = items[i];
                    if (!string.IsNullOrEmpty(key))
                    {
                        value = items[i + 1];
                        PropertyValues.Add(key, value);
                    }
                }
            }
            // The input string itself becomes the cache, so reading it back returns exactly what
            // was loaded until a setting changes.
            m_SerializedPropertyValues = serializedPropertyValues;
        }

        private void InvalidateSerializedPropertyValues()
        {
            m_SerializedPropertyValues = null;
        }

        #endregion
    }
}
