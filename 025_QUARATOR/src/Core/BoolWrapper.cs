using System;
using QUARATOR.Core;

namespace QUARATOR.Core
{
    /// <summary>
    /// Класс-обертка для простого типа <b>boolean</b>.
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
    public class BoolWrapper : DataTypeWrapper
    {
        #region Private fields
        /// <summary>
        /// The original value is set only by the constructors and is the baseline for IsChanged.
        /// </summary>
        private bool? m_bOriginalValue;
        private bool? m_bValue;
        #endregion

        #region Ctor's
        /// <summary>
        /// Конструктор создает объект без значения (null).
        /// </summary>
        public BoolWrapper()
        {
            Value = null;
            m_bOriginalValue = m_bValue;
        }

        /// <summary>
        /// Конструктор создает объект с переданным значением.
        /// </summary>
        /// <param name="value">Значение типа <b>System.Nullable&lt;System.Boolean&gt;</b>.</param>
        public BoolWrapper(bool? value)
        {
            Value = value;
            m_bOriginalValue = m_bValue;
        }

        /// <summary>
        /// Конструктор предназначен для создания объекта из строки.
        /// </summary>
        /// <param name="val">Строка для инициализации.</param>
        public BoolWrapper(string val)
        {
            // Only "0" after trimming gives false; every other non-empty text, including "false",
            // gives true.
            if (!string.IsNullOrEmpty(val))
                Value = val.Trim() == "0" ? false : true;
            else
                Value = null;
            m_bOriginalValue = m_bValue;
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
                // Two nulls compare equal with lifted !=, so the null test after it adds nothing.
                return ((m_bOriginalValue != m_bValue) &&
                        !(m_bOriginalValue == null && m_bValue == null));
            }
        }

        /// <summary>
        /// Присвоение значения.
        /// </summary>
        /// <value>Значение типа <b>string</b>.</value>
        public override void Assign(object val)
        {
            object sourceObj = val;
            bool? bValue = null;
            
            DataTypeWrapper wrapper = val as DataTypeWrapper;
            if (wrapper != null) sourceObj = wrapper.GetValue();

            if (sourceObj != null)
            {
                // Convert.ToBoolean parses only "True" or "False" in any letter case, so the "1",
                // "0" and empty text that Serialize writes are handled before it; a number is true
                // when it is non-zero.
                string sValue = sourceObj as string;
                if (sValue != null && (sValue.Trim() == "1" || sValue.Trim() == "0"))
                    bValue = sValue.Trim() == "1";
                else if (sValue == null || sValue.Length > 0)
                    bValue = Convert.ToBoolean(sourceObj);
            }

            Value = bValue;
            return;
        }

        public bool? Value
        {
            get
            {
                return m_bValue;
            }
            set
            {
                m_bValue = value;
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
                return Value == null;
            }
        }

        public override string Serialize()
        {
            if(IsNull)
                return string.Empty;
            else
                return Value.Value ? "1" : "0";
        }

        public override bool IsBoolean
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
                return TypeOfParameter.Boolean;
            }
        }
    }
}
