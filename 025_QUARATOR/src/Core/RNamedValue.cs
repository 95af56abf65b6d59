using System;
using System.Linq;
using System.Text;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Core
{
    /// <summary>
    /// Базовый класс для именованного значения с поддержкой NULL
    /// </summary>

    public class RNamedNullableValue : INamedNullableValue, IXMLPresentation
    {
        /// <summary>
        /// Наименование параметра
        /// </summary>
        private string m_sName;

        /// <summary>
        /// Значение параметра
        /// </summary>
        private IDataWrapper m_Value;

        /// <summary>
        /// Snapshot of the wrapper taken at construction; IsChanged compares against it.
        /// </summary>
        private IDataWrapper m_OriginalValue = null;

        /// <summary>
        /// Создать экземпляр класса.
        /// </summary>
        public RNamedNullableValue(String name)
            : this(name, new StringWrapper()) { }


        /// <summary>
        /// Создать экземпляр класса.
        /// </summary>
        public RNamedNullableValue(string name, object value)
            : this(name)
        {
            // Null input keeps an empty string wrapper; only Int32, Decimal and Double become
            // numbers, and all other types are stored as their string form.
            IDataWrapper wrapper = new StringWrapper();
            if (value != null)
            {
                Type t = value.GetType();

                // A boxed DateTime? holds either a DateTime or null, and null was excluded above,
                // so the first branch covers both cases.
                if (value is DateTime)
                {
                    wrapper = new DateWrapper((DateTime?)value);
                }
                else if (value is DateTime?)
                {
                    wrapper = new DateWrapper((DateTime?)value);
                }
                else if (t == typeof(Int32) || t == typeof(Decimal) || t == typeof(Double))
                {
                    wrapper = new NumberWrapper(Convert.ToDecimal(value));
                }
                else
                {
                    wrapper = new StringWrapper(Convert.ToString(value));
                }
            }
            // Value is assigned after the chained constructor has taken its snapshot, so IsChanged
            // is true right after construction.
            this.Value = wrapper;
        }

        /// <summary>
        /// Создать экземпляр класса.
        /// </summary>
        public RNamedNullableValue(string sName, IDataWrapper value)
        {
            this.m_sName = sName;
            this.m_Value = value;
            // A null wrapper is replaced with an empty string wrapper so IsNull and XMLString
            // never meet a null Value.
            if (this.m_Value == null)
                this.m_Value = new StringWrapper();

            // Stores the same reference as Value; IsChanged depends on how the wrapper implements
            // Equals.
            this.m_OriginalValue = this.Value; // проверяется на изменение
        }

        /// <summary>
        /// Имя параметра
        /// </summary>
        public string Name
        {
            get
            {
                return this.m_sName;
            }
        }

        /// <summary>
        /// Признак того, что значение отсутствует (NULL)
        /// </summary>
        public bool IsNull
        {
            get
            {
                return (this.Value.IsNull);
            }
        }

        /// <summary>
        /// Значение параметра. Если нет, то null.
        /// </summary>
        public IDataWrapper Value
        {
            get
            {
                return this.m_Value;
            }
            set
            {
                this.m_Value = (IDataWrapper)value;
            }
        }

        public bool IsChanged
        {
            get
            {
                // Replacing Value with a wrapper that compares equal still counts as unchanged.
                return !this.m_OriginalValue.Equals(this.m_Value);
            }
        }

        public string XMLString
        {
            get { return GetXMLString(); }
        }

        private string GetXMLString()
        {
            // Name and value are escaped so quotes, ampersands or angle brackets in them
            // do not alter the XML text.
            return String.Format("<Parameter name=\"{0}\" value=\"{1}\"/>", System.Security.SecurityElement.Escape(this.Name), System.Security.SecurityElement.Escape(this.Value.ToString()));
        }
    }


    /// <summary>
    /// Базовый класс для списка именованых значений
    /// </summary>
    public class RNamedNullableValueList : RNamedNullableValueListBase, IXMLPresentation
    {
        /// <summary>
        /// Получить строку с параметрами в xml формате.
        /// </summary>
        private string GetXMLString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<Parameters>");
            IXMLPresentation xmlp;
            // Items that do not implement IXMLPresentation are skipped silently.
            foreach (INamedNullableValue NV in this)
            {
                xmlp = NV as IXMLPresentation;
                if (xmlp != null)
                    sb.AppendLine(xmlp.XMLString);
            }
            sb.Append("</Parameters>");

            return sb.ToString();
        }

        public string XMLString
        {
            get { return GetXMLString(); }
        }

        /// <summary>
        /// Сериализует список именованых значений в строку и разделяет имя и значение параметра указанным разделителем.
        /// </summary>
        /// <param name="separator">Разделитель.</param>
        public string GetAsTokenizeString(string separator)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < Count; i++)
            {
                INamedNullableValue namedValue = this[i];
                string value = string.Empty;
                // Null values appear as an empty string after the separator, so the name is still
                // written.
                if (!namedValue.IsNull)
                    if (namedValue.Value.IsDate)
                    {
                        // Dates use a fixed MMddyyyy form, for example 03152021, regardless of the
                        // current culture.
                        value = (namedValue.Value as DateWrapper).Value.Value.ToString("MMddyyyy");
                    }
                    else
                    {
                        value = namedValue.Value.ToString();
                    }

                // Name and value, as well as pairs, share one separator: with ";" the output is
                // a;1;b;2, with no separator after the last pair.
                sb.Append(string.Format("{0}{1}{2}", namedValue.Name, separator, value));
                if (i < Count - 1)
                    sb.Append(separator);
            }
            return sb.ToString();
        }
    }
}
