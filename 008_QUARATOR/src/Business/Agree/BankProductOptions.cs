/*
 * Wraps the options attribute of a bank product. The constructor creates an object of the
 * product's metadata type, finds its BANKPRODUCT_OPTIONS attribute, indexes each child attribute
 * by short name, and fills the children from an XML fragment, bypassing read-only flags. Callers
 * then read or write options by short name through the indexer and the SetValue overloads, and
 * GetXMLOptionString serializes the options attribute back to an inner-XML string. _subOPtionObj
 * is the object type used for this, and XmlDocumentExtensions converts between XmlDocument and
 * XDocument for the serialization.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Common.ExceptionProcessing;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using System.Xml;
using QUARATOR.Business.TypeManager;
using System.Xml.Linq;

namespace QUARATOR.Business.Agree
{
    public class RProductOption
    {
        /// <summary>
        /// Для расширения XML парсинга - будем дополнять это относительно пользовательского интерфейса. Thats all ! 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isNew"></param>
        /// <param name="product"></param>
        /// <param name="XMLOptionString"></param>
        public RProductOption(decimal id, bool isNew, RProductBase product, QUARATOR.Common.ObjectUsingMode usingMode, string XMLOptionString)
        {
            //Для прогнозирования
            lObj = new _subOPtionObj(id,product.MetaDataID, usingMode){New = isNew};
            Product = product;

            XmlDocument xDoc = null;

            //Проверка на пустую строку или -1
            if (!string.IsNullOrEmpty(XMLOptionString) && XMLOptionString != "-1")
            {
                // The fragment may have several top-level elements, so it is wrapped in a single
                // root to be well-formed; for example "<A>1</A><B>2</B>" becomes
                // "<root><A>1</A><B>2</B></root>". LoadXml throws on malformed input, and nothing
                // here catches it.
                string xmlLoadString = "<root>" + XMLOptionString + "</root>";
                xDoc = new XmlDocument();
                // With no resolver, external resources such as DTDs referenced by the fragment are
                // not fetched.
                xDoc.XmlResolver = null;
                xDoc.LoadXml(xmlLoadString);
            }

            lBankProductOptions = null;
            if (lObj.TryGetValue(AttributeSystemName.BANKPRODUCT_OPTIONS, out lBankProductOptions))
            {
                IAttributeValue xmlOptionsStringAV;
                // The raw fragment is stored only when one was actually parsed, so an empty or
                // "-1" string leaves XmlOptionsString as it was.
                if (lObj.TryGetValue("XmlOptionsString", out xmlOptionsStringAV) && xDoc != null)
                {
                    string str = "<BANKPRODUCT_OPTIONS>" + XMLOptionString + "</BANKPRODUCT_OPTIONS>";
                    xmlOptionsStringAV.Value = str;
                }

                // Each child is registered under its short name, and Dictionary.Add throws on a
                // duplicate short name. A value comes from the root child element with the same
                // name and is written with ignoreReadOnly true, so read-only options are filled as
                // well.
                foreach (var ca in lBankProductOptions.Attribute.ChildrenAttributes)
                {
                    OptionAttributes.Add(ca.ShortName, lBankProductOptions[ca]);

                    if(xDoc != null)
                    {
                        object valueFromDoc = getOptionValueFromXmlDocument(xDoc, ca.ShortName);
                        if (valueFromDoc != null)
                            SetValue(lBankProductOptions[ca], valueFromDoc, true);
                    }
                }


                // The lookup goes through the indexer, so it is null when there is no BankProduct
                // option; only an existing empty one gets the product ID.
                IAttributeValue bankProductAV = this["BankProduct"];
                if (bankProductAV != null && bankProductAV.IsEmpty)
                {
                    SetValue(bankProductAV, product.ID, true);
                }
            }


             
        }
        /// <summary>
        /// Stays null when the object has no BANKPRODUCT_OPTIONS attribute, and then
        /// OptionAttributes stays empty.
        /// </summary>
        private IAttributeValue lBankProductOptions;
        //! Объект, отвечающий за хранение и расчет свойств
        private RObject lObj;

        /// <summary>
        /// Список атрибутов опций продукта (индекс = имя реквизита, значение = атрибут)
        /// </summary>
        private Dictionary<string, IAttributeValue> lOptionAttributes;

        public RProductBase Product { get; private set; }
        /// <summary>
        /// Основной атрибут - опции продукта  - у него типа AttributeSupport.BankProductOptions 
        /// </summary>
        public IAttributeValue BankProductOptions { get { return lBankProductOptions; } }

        /// <summary>
        /// Список атрибутов опций продукта (индекс = имя реквизита, значение = атрибут)
        /// </summary>
        public Dictionary<string, IAttributeValue> OptionAttributes { 
            get {
                // Created lazily, so callers never get null.
                if (lOptionAttributes == null) lOptionAttributes = new Dictionary<string, IAttributeValue>();
                return lOptionAttributes;
            } 
        }

        public IAttributeValue this[string shotName]
        {
            get
            {
                IAttributeValue av;
                // Unknown names give null rather than an exception.
                if (!OptionAttributes.TryGetValue(shotName, out av)) av = null;
                return av;
            }
        }

        /// <summary>
        /// Получить опции по имени атрибутов
        /// </summary>
        /// <param name="attributesNames">Список атрибутов, разделенный ","</param>
        /// <returns>Список значений атрибутов</returns>
        public List<IAttributeValue> GetAttributesByShortName(string attributesNames)
        {
            List<IAttributeValue> result = new List<IAttributeValue>();
            if (lBankProductOptions != null)
            {
                // The HashSet drops repeated names, so "A,B,A" looks up A and B once each. Names
                // are not trimmed, so "A, B" looks up " B", and names with no option are skipped.
                HashSet<string> hsFields = new HashSet<string>();
                string[] splitList = attributesNames.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < splitList.Length; i++)
                {
                    hsFields.Add(splitList[i]);
                }
                IAttributeValue av;
                foreach(string shortName in hsFields)
                {
                    av=this[shortName];
                    if (av != null) result.Add(av);
                }
            }

            return result;
        }

        /// <summary>
        /// When the attribute is read-only and ignoreReadOnly is true, the flag is cleared for the
        /// assignment and then restored. When ignoreReadOnly is false, a read-only attribute keeps
        /// its value and no error is raised.
        /// </summary>
        public void SetValue(IAttributeValue av, object value, bool ignoreReadOnly)
        {
            bool bReadOnly = false;
            if (av.IsReadOnly)
            {
                if (ignoreReadOnly)
                {
                    //Разрешаем обойти признак ReadOnly
                    bReadOnly = true;
                    av.IsReadOnly = false;
                }                
            }

            if (!av.IsReadOnly) {
                av.Value = value;
            }

            if (bReadOnly) av.IsReadOnly = true;
        }

        public void SetValue(string shortName, object value, bool ignoreReadOnly)
        {
            IAttributeValue av = this[shortName];

            // Unknown short names are ignored.
            if (av != null) SetValue(av, value, ignoreReadOnly);
        }

        public string GetXMLOptionString()
        {
            string strResult = string.Empty;

            XDocument xDoc = new XDocument(
                 new XElement("root")             
            );
            // Builds a document holding only an empty root element, which serves as the owner
            // document that AppendToXML receives. The result is an empty string when there is no
            // options attribute.
            XmlDocument doc = xDoc.ToXmlDocument();

            IAttributeValue av;
            if (lObj.TryGetValue(AttributeSystemName.BANKPRODUCT_OPTIONS, out av))
            {
                XmlNode node = ((IXmlSerialaze)av).AppendToXML(doc);
                strResult = node.InnerXml;
            }

            return strResult;
        }

        private object getOptionValueFromXmlDocument(XmlDocument xDoc, string optionShortName)
        {
            try
            {
                // Only direct children of the root are scanned, and the first element with a
                // matching name wins, returned as its text. Any exception, for example a document
                // with no child nodes, is swallowed and treated as not found, so the option keeps
                // its current value.
                foreach (XmlNode node in xDoc.ChildNodes[0].ChildNodes)
                {
                    if (node.Name == optionShortName)
                        return node.InnerText;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }
    }

    /// <summary>
    /// VirtLoad is overridden with an empty body, so loading through this type reads nothing from
    /// the provider.
    /// </summary>
    class _subOPtionObj : RObject
    {
        public _subOPtionObj(decimal id, long Tpid) : base(id, Tpid) { }
        public _subOPtionObj(decimal id, long Tpid, ObjectUsingMode usingMode) : base(id, Tpid, usingMode) 
        {
        }
        protected override void VirtLoad(IRSaveProvider pConnection) { }
    }

    public static class XmlDocumentExtensions
    {
        public static XDocument ToXDocument(this XmlDocument document)
        {
            return ToXDocument(document, LoadOptions.None);
        }

        public static XDocument ToXDocument(this XmlDocument document, LoadOptions options)
        {
            // The node reader is disposed once XDocument.Load has consumed it.
            using (XmlNodeReader nodeReader = new XmlNodeReader(document))
            {
                return XDocument.Load(nodeReader, options);
            }
        }

        public static XmlDocument ToXmlDocument(this XDocument xDocument)
        {
            var xmlDocument = new XmlDocument();
            // The reader is disposed after the XmlDocument has loaded its whole content.
            using (var xmlReader = xDocument.CreateReader())
            {
                xmlDocument.Load(xmlReader);
            }
            return xmlDocument;
        }


    }
}
