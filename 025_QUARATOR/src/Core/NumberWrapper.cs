using System;
using QUARATOR.Core;
using System.Globalization;

namespace QUARATOR.Core
{
    /// <summary>
    /// Класс-обертка для простого типа <b>number</b>.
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
    public class NumberWrapper : DataTypeWrapper
    {
        #region Private fields
        /// <summary>
        /// The original value is fixed by each constructor and never updated afterwards, so
        /// IsChanged compares against the value the object was built with.
        /// </summary>
        private decimal? m_nOriginalValue;
        private decimal? m_nValue;
        #endregion

        #region Ctor's
        /// <summary>
        /// Конструктор создает объект без значения (null).
        /// </summary>
        public NumberWrapper()
        {
            Value = null;
            m_nOriginalValue = m_nValue;
        }

        /// <summary>
        /// Конструктор создает объект с переданным значением.
        /// </summary>
        /// <param name="value">Значение типа <b>System.Decimal</b>.</param>
        public NumberWrapper(decimal? value)
        {
            Value = value;
            m_nOriginalValue = m_nValue;
        }

        /// <summary>
        /// Конструктор создает объект с переданным значением.
        /// </summary>
        /// <param name="value">Значение типа <b>NumberWrapper</b>.</param>
        public NumberWrapper(NumberWrapper value)
        {
            Value = value.Value;
            m_nOriginalValue = m_nValue;
        }

        /// <summary>
        /// Конструктор предназначен для создания объекта из строки.
        /// </summary>
        /// <param name="val">Строка для инициализации.</param>
        public NumberWrapper(string val)
        {
            // A null or empty string gives a null value; any other text goes to Convert.ToDecimal
            // with the current culture and throws FormatException if it does not parse.
            if (!string.IsNullOrEmpty(val))
                Value = Convert.ToDecimal(val);
            else
                Value = null;
            m_nOriginalValue = m_nValue;
        }

        /// <summary>
        /// Конструктор предназначен для создания объекта из числового значения.
        /// </summary>
        /// <param name="val">Числовое значение для инициализации.</param>
        public NumberWrapper(decimal val)
        {
            Value = val;
            m_nOriginalValue = m_nValue;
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
                // For nullable decimals, != already treats two nulls as equal, so the second test
                // never changes the result; a null/non-null pair counts as changed.
                return ((m_nOriginalValue != m_nValue) &&
                        !(m_nOriginalValue == null && m_nValue == null));
            }
        }

        /// <summary>
        /// Возвращает текущее значение объекта типа <b>System.Nullable&lt;decimal&gt;</b>.
        /// </summary>
        /// <value>Находящиеся в объекте значение.</value>
        public decimal? Value
        {
            get
            {
                return m_nValue;
            }
            set
            {
                m_nValue = value;
            }
        }

        /// <summary>
        /// Присвоение значения.
        /// </summary>
        /// <param name="val">Значение для присвоения. Может быть <b>System.String</b>, 
        /// <b>System.Int16</b>, <b>System.Int32</b>, <b>System.Int64</b>, <b>System.Decimal</b>
        /// </param>
        public override void Assign(object val)
        {
            object sourceObj = val;
            decimal? dValue = null;
            
            DataTypeWrapper wrapper = val as DataTypeWrapper;
            // A wrapper passed in is unwrapped first, so a NumberWrapper can be assigned from any
            // other wrapper through its GetValue result.
            if (wrapper != null) sourceObj = wrapper.GetValue();

            if (sourceObj != null)
            {
                if (sourceObj is string)
                {
                    string sNum = (string)sourceObj;
                    // An empty string assigns null rather than throwing; non-numeric text still
                    // throws from Convert.ToDecimal.
                    if (!string.IsNullOrEmpty(sNum))
                        dValue = Convert.ToDecimal(sNum);
                }
                else
                    dValue = Convert.ToDecimal(sourceObj);
            }

            Value = dValue;
            return;
        }

        public override object GetValue()
        {
            return Value;
        }

        /// <summary>
        /// Возвращает признак того, что данный объект содержит неопределенное значение.
        /// </summary>
        public override bool IsNull
        {
            get
            {
                return Value == null; 
            }
        }

        public override string Serialize()
        {
            // This format object is built but not passed to the conversion below; the text comes
            // from OracleToChar alone.
            System.Globalization.NumberFormatInfo numFmt = new System.Globalization.NumberFormatInfo();
            numFmt.NumberDecimalSeparator = ".";
            string result = string.Empty;
            if (!IsNull)
            {
                decimal val = (decimal)Value;
                result = val.OracleToChar();
            }
            // A null value serializes to an empty string, the same as the string-based constructor
            // reads back as null.
            return result;
        }

        public override bool IsNumber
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
                return TypeOfParameter.Number;
            }
        }

        public override bool Equals(object obj)
        {
            NumberWrapper numWrapper = obj as NumberWrapper;
            if (numWrapper != null)
            {
                // The lifted == gives true for two nulls, so two empty wrappers are equal.
                if (Value == numWrapper.Value)
                    return true;
            }
            return base.Equals(obj);
        }
    }
}
