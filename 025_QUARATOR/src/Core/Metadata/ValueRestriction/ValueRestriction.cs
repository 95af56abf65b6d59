/*
 * Models restrictions on a metadata attribute's values; each can check a list of values and save
 * and load its settings as XML. The base ValueRestriction accepts everything: TryCheckValue
 * returns null and CheckValue turns any non-empty error collection into RGeneralException. Its
 * VirtAppendToXML writes an element named after the runtime class, which subclasses extend with
 * child elements or XML attributes and read back in VirtLoadFromXML. Subclasses hold a constant
 * value, an input mask, a regular expression or editor settings. The mask and regex ones check
 * each value, and the mask one also validates its own InputMask setting. Setters raise
 * property-changed notifications.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.TypeManager;

namespace QUARATOR.Core.Metadata.ValueRestriction
{
    /// <summary>
    /// Вспомогательный класс, призванный описывать ограничения на значения атрибута в мете.
    /// </summary>
    internal class ValueRestriction : RBaseObject, IValueRestriction
    {
        /// <summary>
        /// The attribute this restriction applies to; null for the shared Empty instance.
        /// </summary>
        private IAttribute m_Attribute;
        /// <summary>
        /// Backing field for Empty, created on first access.
        /// </summary>
        static ValueRestriction m_Empty;

        /// <summary>
        /// Метод получения атрибутов, от которых данное ограничение зависит
        /// </summary>
        /// <returns>Коллекция атрибутов-зависимостей</returns>
        internal virtual IAttributeCollection GetDependsFromAttributes()
        {
            // The base reports no dependencies by returning null rather than an empty collection.
            return null;
        }

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlDocument doc;
            XmlElement element;

            doc = parent.OwnerDocument;

            // Naming the element after the runtime type means subclasses that call this base get
            // their own class name. A MaskedValueRestriction, for example, writes a
            // MaskedValueRestriction element.
            element = doc.CreateElement(this.GetType().Name);
            parent.AppendChild(element);

            return element;
        }

        internal ValueRestriction(IAttribute attribute)
        {
            m_Attribute = attribute;
        }

        /// <summary>
        /// Атрибут, к которому применяется данное ограничение
        /// </summary>
        public IAttribute Attribute
        {
            get { return m_Attribute; }
        }

        /// <summary>
        /// Пустые(ничего не означающие) ограничения на значения
        /// </summary>
        public static ValueRestriction Empty
        {
            get
            {
                // Built once with a null Attribute and then returned to every caller.
                if (m_Empty == null)
                    m_Empty = new ValueRestriction(null);
                return m_Empty;
            }
        }

        /// <summary>
        /// Метод выполняет проверку входного значения и возвращает список явных ошибок 
        /// (null - нет ошибок, есть хоть одна - уже плохо)
        /// (Важно: Одна из задач данного метода - установить ошибки на своих свойствах)
        /// (Важно: Ошибка в данном случае - плохое значение + уже установленные свойства = плохое значение +)
        /// </summary>
        /// <param name="value">Входящее значения на проверку</param>
        /// <returns>Обнаруженные ошибки или null, если ошибок нет</returns>
        public virtual IErrorCollection TryCheckValue(IObjectReference obj, ICollection<INamedValue> possibleValues, IList value, IAttributeValue attrVal)
        {
            // Null means no errors; possibleValues and the other arguments are unused at this
            // level.
            return null;
        }

        /// <summary>
        /// Проверить значение и ограничения на него, и в случае ошибки валидации
        /// бросить GeneralException
        /// </summary>
        /// <exception cref="QUARATOR.Common.RGeneralException">
        /// Исключение в случае ошибки
        /// </exception>
        public void CheckValue(IObjectReference obj, IList value, IAttributeValue attrVal)
        {
            // Passes null for possibleValues; none of the overrides in this file read that
            // argument. Both a null result and an empty collection count as success.
            IErrorCollection err = TryCheckValue(obj, null, value, attrVal);
            if (err != null && err.Count > 0)
                throw new RGeneralException(err);
        }
    }

    internal abstract class OneValueRestriction : ValueRestriction, IOneValueRestriction
    {
        internal OneValueRestriction(IAttribute attribute) : base(attribute) { }
    }
    
    internal class ConstantValueRestriction : OneValueRestriction, IConstantValueRestriction
    {
        /// <summary>
        /// Held as a string and saved only when not blank.
        /// </summary>
        private string m_Value;
        internal ConstantValueRestriction(IAttribute attribute) : base(attribute) { }

        public string Value
        {
            get { return m_Value; }
            set
            {
                m_Value = value;
                NotifyPropertyChanged(() => this.Value);
            }
        }

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlDocument doc;
            XmlElement element;
            XmlElement propElement;
            XmlText textNode;

            doc = parent.OwnerDocument;

            element = doc.CreateElement(this.GetType().Name);
            parent.AppendChild(element);

            // Blank values are not written, so loading such XML leaves Value untouched, null on a
            // fresh instance.
            if (!string.IsNullOrWhiteSpace(Value))
            {
                propElement = doc.CreateElement("Value");
                textNode = doc.CreateTextNode(Value);
                propElement.AppendChild(textNode);
                element.AppendChild(propElement);
            }

            return element;
        }


        protected override void VirtLoadFromXML(XmlNode node)
        {
            //Value
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(node.OwnerDocument.NameTable);

            // Only the first child of the Value element is read, and only when it is a text node;
            // a missing element leaves Value as it was.
            XmlNode paramsNodes = node.SelectSingleNode("Value", nsmgr);
            if (paramsNodes != null)
            {
                XmlText textNode = paramsNodes.FirstChild as XmlText;


                if (textNode != null)
                {
                    // Assigning through the property raises the change notification during load.
                    Value = textNode.Value;
                }
            }
        }
    }
    
    internal class MaskedValueRestriction : OneValueRestriction, IMaskedValueRestriction
    {
        /// <summary>
        /// Lazily built checker for InputMask; the setter resets it to null so the next check
        /// compiles the new mask.
        /// </summary>
        private string m_InputMask;
        private RBaseMask m_MaskChecker;
        internal MaskedValueRestriction(IAttribute attribute) : base(attribute) { }

        [RValidateProperty]
        public string InputMask
        {
            get { return m_InputMask; }
            set
            {
                m_InputMask = value;
                m_MaskChecker = null;
                NotifyPropertyChanged(() => this.InputMask);
            }
        }

        public override IErrorCollection TryCheckValue(IObjectReference contextObject, ICollection<INamedValue> possibleValues, IList value, IAttributeValue attrVal)
        {
            IErrorCollection result = null;
            // With no mask, or with a null or empty value list, the result is null, meaning no
            // errors.
            if(!string.IsNullOrEmpty(this.InputMask) && value != null && value.Count> 0)
            {
                // Double-checked creation: read the cached checker, and only if absent take
                // SyncObject and re-read before building. Concurrent checks then share a single
                // RBaseMask.
                RBaseMask mask = m_MaskChecker;
                if (mask == null)
                {
                    lock(SyncObject)
                    {
                        mask = m_MaskChecker;
                        if (mask == null)
                        {
                            mask = new RBaseMask(this.InputMask);
                            m_MaskChecker = mask;
                        }
                    }
                }
                    
                // An incorrect mask produces no value errors and leaves result null; the mask
                // itself is reported by VirtCheckValue instead. A correct mask always yields a
                // collection, possibly empty.
                if (mask.MaskIsCorrect)
                {
                    result = new RErrorCollection();
                    foreach (Object elem in value)
                    {
                        // Null elements and elements that convert to an empty string are skipped;
                        // each remaining one adds its own error.
                        if (elem != null)
                        {
                            string sElem = Convert.ToString(elem);
                            if ((!string.IsNullOrEmpty(sElem)) && (!mask.IsCorrectForMask(sElem)))
                                result.Add(new RError("TEXT", string.Format("Значение '{0}' не соответствует маске '{1}'", sElem, this.InputMask)));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds to the base errors a check of the InputMask property itself, matched by name
        /// ignoring case and skipped once the object is Deleted.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection coll = base.VirtCheckValue(propName, propValue);
            if (!Deleted && string.Compare(propName, this.GetPropertyName(() => this.InputMask), true) == 0)
            {
                string mask = Convert.ToString(propValue);
                if (!string.IsNullOrEmpty(mask))
                {
                    RBaseMask r = new RBaseMask(mask);
                    // A mask RBaseMask rejects is still accepted when it works as a DateTime
                    // format. The current time is formatted with it and the text must parse back
                    // with DateTime.TryParse. A FormatException from the formatting leaves
                    // bCorrect false, so the mask is reported as wrong.
                    if (!r.MaskIsCorrect)
                    {
                        bool bCorrect = false;
                        try
                        {
                            System.DateTime dt = System.DateTime.Now;
                            System.DateTime outDT;
                            string sText = dt.ToString(mask);
                            bCorrect = System.DateTime.TryParse(sText, out outDT);
                        }
                        catch (FormatException)
                        {
                        }
                        if (bCorrect == false)
                            coll.Add(new RError("TEXT", string.Format("Маска '{0}' неверна", mask)));
                    }
                }
            }
            return coll;
        }

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            // The base element named after the class is created first; InputMask is added as a
            // child only when not blank.
            XmlNode node = base.VirtAppendToXML(parent);
            if (!string.IsNullOrWhiteSpace(InputMask))
            {
                XmlDocument doc;
                XmlElement element;
                XmlText textNode;

                doc = parent.OwnerDocument;

                element = doc.CreateElement("InputMask");
                textNode = doc.CreateTextNode(InputMask);
                element.AppendChild(textNode);
                node.AppendChild(element);
            }

            return node;
        }

        protected override void VirtLoadFromXML(XmlNode node)
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(node.OwnerDocument.NameTable);

            XmlNode paramsNodes = node.SelectSingleNode("InputMask", nsmgr);
            if (paramsNodes != null)
            {
                XmlText textNode = (paramsNodes.FirstChild as XmlText);
                // Going through the setter resets the cached checker and raises the notification.
                this.InputMask = textNode.Value;
            }
        }
    }

    internal class RegexValueRestriction : OneValueRestriction
    {
        /// <summary>
        /// Pattern text, saved and loaded as a child element like InputMask.
        /// </summary>
        private string m_RegularExpression;
        internal RegexValueRestriction(IAttribute attribute) : base(attribute) { }

        public string RegularExpression
        {
            get { return m_RegularExpression; }
            set
            {
                m_RegularExpression = value;
                NotifyPropertyChanged(() => this.RegularExpression);
            }
        }

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlNode node = base.VirtAppendToXML(parent);
            if (!string.IsNullOrWhiteSpace(RegularExpression))
            {
                XmlDocument doc;
                XmlElement element;
                XmlText textNode;

                doc = parent.OwnerDocument;

                element = doc.CreateElement("RegularExpression");
                textNode = doc.CreateTextNode(RegularExpression);
                element.AppendChild(textNode);
                node.AppendChild(element);
            }

            return node;
        }

        protected override void VirtLoadFromXML(XmlNode node)
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(node.OwnerDocument.NameTable);

            XmlNode paramsNodes = node.SelectSingleNode("RegularExpression", nsmgr);
            if (paramsNodes != null)
            {
                XmlText textNode = (paramsNodes.FirstChild as XmlText);
                this.RegularExpression = textNode.Value;
            }
        }

        public override IErrorCollection TryCheckValue(IObjectReference contextObject, ICollection<INamedValue> possibleValues /* При работе с Un-Iterateable списком возможных значений это ограничение не поддерживает. Придется делать с IterateableValueRestriction */, IList value, IAttributeValue attrVal)
        {
            IErrorCollection result = null;
            // Null result when the list is empty or no pattern is set; otherwise every element is
            // tested.
            if (value != null && value.Count > 0 && !string.IsNullOrWhiteSpace(RegularExpression))
            {
                result = new RErrorCollection();
                // The Regex is built on each call, so a pattern change takes effect immediately.
                // An invalid pattern throws here, inside the check.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(RegularExpression);
                foreach (object elem in value)
                {
                    // Unlike the mask check, null elements are not skipped: Convert.ToString turns
                    // null into an empty string, which must then match the pattern.
                    string sElem = Convert.ToString(elem);
                    if (!regex.IsMatch(sElem))
                        result.Add(new RError("TEXT", string.Format("Значение '{0}' не соответствует регулярному выражению", sElem)));
                }
            }
            return result;
        }
    }

    internal class EditorValueRestriction : OneValueRestriction, IEditorValueRestriction
    {
        private string m_sCommandLine;
        private bool m_bIsExternal;
        private bool m_bIsOnlyOneInstance;

        internal EditorValueRestriction(IAttribute attribute) : base(attribute) { }

        public bool IsExternal
        {
            get { return m_bIsExternal; }
            set
            {
                m_bIsExternal = value;
                NotifyPropertyChanged(() => this.IsExternal);
            }
        }

        public bool IsOnlyOneInstance
        {
            get { return m_bIsOnlyOneInstance; }
            set
            {
                m_bIsOnlyOneInstance = value;
                NotifyPropertyChanged(() => this.IsOnlyOneInstance);
            }
        }

        public string CommandLine
        {
            get { return m_sCommandLine; }
            set
            {
                m_sCommandLine = value;
                NotifyPropertyChanged(() => this.CommandLine);
            }
        }

        /// <summary>
        /// Both flags are written as XML attributes only when true, and CommandLine only when
        /// IsExternal is true and the line is not blank. Absent attributes therefore mean false on
        /// a fresh instance.
        /// </summary>
        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlNode element = base.VirtAppendToXML(parent);
            XmlDocument doc = parent.OwnerDocument;
            XmlAttribute prop;
            //IsOnlyOneInstance
            if (IsOnlyOneInstance)
            {
                prop = doc.CreateAttribute("IsOnlyOneInstance");
                prop.Value = IsOnlyOneInstance.ToString();
                element.Attributes.Append(prop);
            }

            //IsExternal
            if (IsExternal)
            {
                prop = doc.CreateAttribute("IsExternal");
                prop.Value = IsExternal.ToString(); ;
                element.Attributes.Append(prop);

                //CommandLine
                if (!string.IsNullOrWhiteSpace(CommandLine))
                {
                    XmlElement commandElement = doc.CreateElement("CommandLine");
                    XmlText text = doc.CreateTextNode(CommandLine);
                    commandElement.AppendChild(text);
                    element.AppendChild(commandElement);
                }
            }

            return element;
        }

        protected override void VirtLoadFromXML(XmlNode node)
        {
            XmlAttribute prop = node.Attributes["IsOnlyOneInstance"];
            if (prop != null)
            {
                // bool.Parse accepts the "True" that ToString wrote, and throws FormatException on
                // any text other than true or false.
                IsOnlyOneInstance = bool.Parse(prop.Value);
            }

            prop = node.Attributes["IsExternal"];
            if (prop != null)
            {
                IsExternal = bool.Parse(prop.Value);
            }

            //IsExternal
            if (IsExternal)
            {
                //CommandLine
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(node.OwnerDocument.NameTable);

                XmlNode paramsNodes = node.SelectSingleNode("CommandLine", nsmgr);
                if (paramsNodes != null)
                {
                    XmlText textNode = (paramsNodes.FirstChild as XmlText);
                    this.CommandLine = textNode.Value;
                }
            }
        }
    }
}
