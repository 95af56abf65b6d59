using System;
using QUARATOR.Core;

namespace QUARATOR.Core
{
    /// <summary>
    /// Класс-обертка для простого типа <b>string</b>.
    /// </summary>
    /// <remarks>
    /// <para><b>История изменений</b></para>
    /// <list type="table">
    /// <listheader>
    /// <term>№</term>
    /// <description>Описание изменения</description>
    /// </listheader>
    /// <item>
    /// <term>83089</term>
    /// <description>Создание. Введение понятия простые типы данных.</description>
    /// </item>
    /// </list>
    /// </remarks>
    public class StringWrapper : DataTypeWrapper
    {
        #region Private fields
        /// <summary>
        /// As in the other wrappers, the original value is set only in the constructors.
        /// </summary>
        private string m_sOriginalValue;
        private string m_sValue;
        #endregion

        #region Ctor's
        /// <summary>
        /// Конструктор создает объект без значения (null).
        /// </summary>
        public StringWrapper()
        {
            Value = null;
            m_sOriginalValue = m_sValue;
        }

        /// <summary>
        /// Конструктор создает объект с переданным значением.
        /// </summary>
        /// <param name="val">Значение типа <b>string</b>.</param>
        public StringWrapper(string val)
        {
            Value = val;
            m_sOriginalValue = m_sValue;
        }

        #endregion

        /// <summary>
        /// Возвращает признак измененности значения. 
        /// </summary>
        /// <value>
        /// <list type="table">
        /// <item>
        /// <term>true</term>
        /// <description>Значение изменено по сравнению с первоначальным.</description>
        /// </item>
        /// <item>
        /// <term>false</term>
        /// <description>Значение не изменялось.</description>
        /// </item>
        /// </list>
        /// </value>
        public override bool IsChanged
        {
            get
            {
                // This compares the raw fields, so null and an empty string count as different
                // here even though Value returns an empty string for both.
                return (m_sOriginalValue != m_sValue);
            }
        }

        /// <summary>
        /// Присвоение значения.
        /// </summary>
        /// <value>Значение типа <b>string</b>.</value>
        public override void Assign(object val)
        {
            object sourceObj = val;
            string sValue = null;
            
            DataTypeWrapper wrapper = val as DataTypeWrapper;
            if (wrapper != null) sourceObj = wrapper.GetValue();

            if (sourceObj != null)
                sValue = Convert.ToString(sourceObj);

            Value = sValue;
            return;
        }

        public string Value
        {
            get
            {
                // The getter never returns null, so GetValue and Serialize give an empty string
                // for an unset value.
                if (m_sValue != null)
                    return m_sValue;
                else
                    return string.Empty;
            }
            set
            {
                m_sValue = value;
            }
        }

        public override object GetValue()
        {
            return Value;
        }

        public override bool IsNull
        {
            get
            {
                // An empty string counts as null, the same as an unset value.
                return string.IsNullOrEmpty(m_sValue);
            }
        }

        public override string Serialize()
        {
            return Value;
        }

        public override bool IsString
        {
            get
            {
                return true;
            }
        }

        public override TypeOfParameter DataType
        {
            get
            {
                return TypeOfParameter.String;
            }
        }

        public override bool Equals(object obj)
        {
            StringWrapper stringWrapper = obj as StringWrapper;
            if (stringWrapper != null)
            {
                if (Value == stringWrapper.Value)
                    return true;
                else
                    if (string.IsNullOrEmpty(Value) && string.IsNullOrEmpty(stringWrapper.Value))
                        return true;
            }
            return base.Equals(obj);
        }
    }
}
