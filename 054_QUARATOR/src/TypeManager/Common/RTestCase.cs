using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// Набор проверочных значений переменных условия: по значению на каждую переменную.
    /// В файле тестов хранится узлом &lt;RTest&gt;&lt;Var Name=""&gt;значение&lt;/Var&gt;...&lt;/RTest&gt;.
    /// </summary>
    public class RTestCase : ObservableCollection<NamedValue>
    {
        public RTestCase(ICollection<IVariableDescription> variables)
        {
            if (variables != null)
            {
                foreach (IVariableDescription variable in variables)
                    Add(new NamedValue(null, variable.Name));
            }
        }

        /// <summary>
        /// Значения из сохраненного теста; переменные, которых нет в описаниях, тоже читаются.
        /// </summary>
        public RTestCase(XmlNode node, ICollection<IVariableDescription> variables)
            : this(variables)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                XmlElement element = child as XmlElement;
                if (element == null || element.Name != "Var")
                    continue;
                string name = element.GetAttribute("Name");
                NamedValue value = this.FirstOrDefault(v => v.Name == name);
                if (value == null)
                {
                    value = new NamedValue(null, name);
                    Add(value);
                }
                value.Value = element.InnerText;
            }
        }

        /// <summary>
        /// Значение переменной или null
        /// </summary>
        public object this[string name]
        {
            get
            {
                NamedValue value = this.FirstOrDefault(v => v.Name == name);
                return value == null ? null : value.Value;
            }
        }

        /// <summary>
        /// Узел теста для файла тестов
        /// </summary>
        public string XMLSerialaze()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("RTest");
            document.AppendChild(root);
            foreach (NamedValue value in this)
            {
                XmlElement element = document.CreateElement("Var");
                element.SetAttribute("Name", value.Name);
                element.InnerText = Convert.ToString(value.Value);
                root.AppendChild(element);
            }
            return root.OuterXml;
        }

        /// <summary>
        /// Значения используемых условием переменных строкой "имя=значение;..." для проверки на
        /// сервере; в notFilled - через запятую имена переменных без значения (тогда строка
        /// неполна). Для PL/SQL имена пишутся с двоеточием, как переменные привязки.
        /// </summary>
        public string Serialaze(ICollection<IVariableDescription> usingVariables, out string notFilled, LanguagesOfScript language)
        {
            StringBuilder result = new StringBuilder();
            List<string> empty = new List<string>();
            foreach (IVariableDescription variable in usingVariables)
            {
                object value = this[variable.Name];
                string text = Convert.ToString(value);
                if (string.IsNullOrEmpty(text))
                {
                    empty.Add(variable.Name);
                    continue;
                }
                if (language == LanguagesOfScript.PLSQL)
                    result.Append(':');
                result.Append(variable.Name).Append('=').Append(text).Append(';');
            }
            notFilled = string.Join(", ", empty);
            return result.ToString();
        }
    }
}
