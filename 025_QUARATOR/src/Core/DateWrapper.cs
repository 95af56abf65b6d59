using System;
using QUARATOR.Core;

namespace QUARATOR.Core
{
    /// <summary>
    /// Класс-обертка для простого типа <b>date</b>.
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
    public class DateWrapper : DataTypeWrapper
    {
        #region Private fields
        private DateTime? m_dtValue;
        private DateTime? m_dtOriginalValue;
        #endregion

        #region Ctor's

        /// <summary>
        /// Конструктор создает объект без значения (null).
        /// </summary>
        public DateWrapper()
        {
            Value = null;
            m_dtOriginalValue = m_dtValue;
        }

        /// <summary>
        /// Конструктор создает объект с переданным значением.
        /// </summary>
        /// <param name="value">Значение типа <b>System.Nullable&lt;System.DateTime&gt;</b>.</param>
        public DateWrapper(DateTime? value)
        {
            Value = value;
            m_dtOriginalValue = m_dtValue;
        }

        /// <summary>
        /// Strings are trimmed and tried first with culture-sensitive TryParse, then with the
        /// compact yyyyMMddHHmmss form, which is the form Serialize writes; for example
        /// "20240131235959" is read by the second attempt.
        /// </summary>
        public DateWrapper(object val)
        {
            string dateStr = null;
            bool parsed = true;
            DateTime? dt = null;
            if (val != null)
            {
                if (val is string)
                {
                    dateStr = (string)val;
                    dateStr = dateStr.Trim();
                    // An empty or whitespace-only string leaves parsed as true and dt as null, so
                    // it gives a null date and does not throw.
                    if (!string.IsNullOrWhiteSpace(dateStr))
                    {
                        DateTime parsedDt;
                        parsed = DateTime.TryParse(dateStr, out parsedDt);
                        if (parsed)
                            dt = parsedDt;
                        else
                        {
                            // The null format provider means the current culture is used here,
                            // unlike Assign, which uses the invariant culture.
                            parsed = DateTime.TryParseExact(dateStr, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out parsedDt);
                            if (parsed)
                                dt = parsedDt;
                        }
                    }
                }
                else
                    dt = Convert.ToDateTime(val);
            }

            // Only a string that fails both parse attempts reaches this throw.
            if (!parsed)
                throw new ArgumentException($"Невозможно преобразовать в дату значение: {dateStr}");

            Value = dt;
            m_dtOriginalValue = m_dtValue;
        }

        /// <summary>
        /// Конструктор предназначен для создания объекта из строки.
        /// </summary>
        /// <param name="val">Строка в формате <b>dd.MM.yyyy [HH:mm:ss]</b>, которая будет преобразована в дату.</param>
        public DateWrapper(string val)
        {
            // DateTime.Parse throws FormatException on text it cannot read; the compact
            // yyyyMMddHHmmss form has no fallback here.
            if (!string.IsNullOrEmpty(val))
                Value = DateTime.Parse(val);
            else
                Value = null;
            m_dtOriginalValue = m_dtValue;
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
                // Lifted == on nullable DateTime treats two nulls as equal, so null to null is not
                // reported as a change.
                return !(m_dtOriginalValue == m_dtValue);
            }
        }

        /// <summary>
        /// Присвоение значения.
        /// </summary>
        /// <value>
        /// <list type="table">
        /// <item>
        /// <term>null</term>
        /// <description>Если передается значение null, то объект, в который передается значение также 
        /// получает значение null.</description>
        /// </item>
        /// <item>
        /// <term><see cref="DateTime"/></term>
        /// <description>Если передается <see cref="DateTime"/>, то объект, в который передается значение также 
        /// получает это значение.</description>
        /// </item>
        /// <item>
        /// <term>string</term>
        /// <description>Если же в параметре <b>val</b> передается строка в формате <b>dd.MM.yyyy [HH:mm:ss]</b>, 
        /// то она преобразуется в дату.</description>
        /// </item>
        /// <item>
        /// <term>другой конкретный тип</term>
        /// <description>В противном случае генерируется исключение.</description>
        /// </item>
        /// </list>
        /// </value>
        public override void Assign(object val)
        {
            object sourceObj = val;
            DateTime? dtNewValue = null;

            DataTypeWrapper wrapper = val as DataTypeWrapper;
            if (wrapper != null) sourceObj = wrapper.GetValue();

            if (sourceObj != null)
            {
                if (sourceObj is DateTime)
                    dtNewValue = (DateTime)sourceObj;
                else
                    if (sourceObj is DateTime?)
                        dtNewValue = (DateTime?)sourceObj;
                    else
                        if (sourceObj is string)
                        {
                            string value = (string)sourceObj;
                            DateTime parsedDt;
                            // Whitespace-only text leaves the value null; any other text that
                            // fails both parse attempts throws, so the current value is not
                            // overwritten.
                            if (!string.IsNullOrWhiteSpace(value))
                                if (!DateTime.TryParse(value, out parsedDt) && !DateTime.TryParseExact(value, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsedDt))
                                    throw new InvalidOperationException(string.Format("Невозможно получить объект DateTime из строки '{0}'", value));
                                else
                                    dtNewValue = parsedDt;
                        }
                        else
                            throw new InvalidOperationException("Невозможно присвоить объект типа " + sourceObj.GetType());
            }

            Value = dtNewValue;
            return;
        }

        /// <summary>
        /// Возвращает текущее значение объекта типа <b>System.Nullable&lt;System.DateTime&gt;</b>.
        /// </summary>
        /// <value>Находящиеся в объекте значение.</value>
        public DateTime? Value
        {
            get
            {
                return m_dtValue;
            }
            set
            {
                m_dtValue = value;
            }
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
            if (!IsNull)
                return Value.Value.ToString("yyyyMMddHHmmss");
            else
                return string.Empty;
        }

        public override bool IsDate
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
                return TypeOfParameter.DateTime;
            }
        }

        public override bool Equals(object obj)
        {
            DateWrapper dateObj = obj as DateWrapper;
            if (dateObj != null)
            {
                if (Value == dateObj.Value)
                    return true;
            }
            return base.Equals(obj);
        }
    }
}
