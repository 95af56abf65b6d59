using System.Collections.Generic;
using System.Linq;
using System.Security;
using QUARATOR.Common;
using System.Xml;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Provides an Xquery validator for validate payment factors.
    /// </summary>
    internal class XQueryPaymentFactorsValidator : XQueryValidator
    {
        #region .Ctor
        /// <summary>
        /// Initializes a new instance of the XQueryPaymentFactorsValidator.
        /// </summary>
        public XQueryPaymentFactorsValidator() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the XQueryPaymentFactorsValidator.
        /// </summary>
        /// <param name="xQueryValidationRule">A XQuery validation rule to be use.</param>
        public XQueryPaymentFactorsValidator(string xQueryValidationRule) : base(xQueryValidationRule)
        {
        }
        #endregion

        /// <summary>
        /// Gets an list of the hidden legal payment parameters.
        /// </summary>
        /// <param name="parameters">An RProviderLegalPaymentParameterCollection contains reference of the legal payment's parameters.</param>
        /// <returns>A generic list where each item contains the reference of the legal payment's parameter that was hidden.</returns>
        public List<RProviderLegalPaymentParameter> GetHiddenParameters(RProviderLegalPaymentParameterCollection parameters)
        {
            // This list is replaced by the ParseFromXML result and is never returned itself.
            List<RProviderLegalPaymentParameter> hiddenParameters = new List<RProviderLegalPaymentParameter>();
            
            //Construye el xml a partir de los parámetros
            XmlDocument xmlValidationData = null;
            
            // With no parameters the validation document stays null and GetValidationXML receives
            // null instead of an empty PaymentFactors element.
            if (parameters.Count > 0)
            {
                xmlValidationData = new XmlDocument();
                xmlValidationData.LoadXml("<PaymentFactors></PaymentFactors>");

                // One scratch document is reused for every parameter; each LoadXml replaces its
                // content, and ImportNode copies the factor into the result document, as a node
                // cannot be appended to a document other than its owner.
                XmlDocument xmlFactor = new XmlDocument();
                XmlNode xmlNodeQueryData;

                foreach (RProviderLegalPaymentParameter param in parameters)
                {
                    // SecurityElement.Escape turns <, >, &, quotes and apostrophes into entities,
                    // so a name or value holding them cannot break the attribute or element and
                    // make LoadXml throw.
                    xmlFactor.LoadXml("<Factor><Name internal_name=\"" + SecurityElement.Escape(param.Name) + "\"/><Value>" + SecurityElement.Escape(param.Value) + "</Value></Factor>");
                    xmlNodeQueryData = xmlValidationData.ImportNode(xmlFactor.DocumentElement, true);
                    xmlValidationData.DocumentElement.AppendChild(xmlNodeQueryData);
                }
            }

            //Obtiene la lista de parámetros que deben quedar ocultos
            var xmlReinstated = GetValidationXML(xmlValidationData);

            //Transforma el XmlDocument en una lista de parámetros
            hiddenParameters = ParseFromXML(parameters, xmlReinstated);

            return hiddenParameters;
        }

        /// <summary>
        /// Parses from XML the properties of the payment that was reinstated.
        /// </summary>
        /// <param name="parameters">An RProviderLegalPaymentParameterCollection contains reference of the legal payment's parameters to parse.</param>
        /// <param name="xml">A string contains the XML to be use.</param>
        /// <returns>A generic list where each item contains the reference of the legal payment's parameter that was hidden.</returns>
        private List<RProviderLegalPaymentParameter> ParseFromXML(RProviderLegalPaymentParameterCollection parameters, string xml)
        {
            var items = new List<RProviderLegalPaymentParameter>();
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);
            var root = xmlDoc.DocumentElement;

            // The absolute XPath only matches when the returned root element is PaymentFactors;
            // any other root yields an empty list.
            XmlNodeList nodeList = root.SelectNodes("/PaymentFactors/Factor");
            foreach (XmlNode node in nodeList)
            {
                string name = node.SelectSingleNode("Name/@internal_name").InnerText;
                // bool.Parse accepts only "True" or "False" (any case, surrounding spaces
                // allowed); a missing Visibility node throws NullReferenceException, and any other
                // text throws FormatException.
                bool visibility = bool.Parse(node.SelectSingleNode("Visibility/text()").InnerText);

                //Se copian sólo aquellos parámetros que deben quedar ocultos
                if (!visibility)
                {
                    // The name taken from the XML is looked up through FindByCode; factors whose
                    // name matches no parameter are skipped without error.
                    RProviderLegalPaymentParameter param = parameters.FindByCode(name);
                    if (param != null)
                    {
                        items.Add(param); 
                    }
                }
            }

            return items;
        }
    }
}
