using System;
using System.Linq;
using System.Xml.XPath;
using System.Xml;
using QUARATOR.Common;
using QUARATOR.Core.Metadata;
using QUARATOR.Core;


namespace QUARATOR.Common {
		/// <summary>
		/// Holds one XQuery text and runs it against a single context document; derived classes
		/// supply the meaning of the result.
		/// </summary>
		public abstract class XQueryValidator {
				private string validationRule = null;

				public XQueryValidator() {
				}
				/// <summary>
				/// Chains to the parameterless constructor so any setup added there also runs here.
				/// </summary>
				public XQueryValidator(string xQueryValidationRule)
						: this() {
						XQueryValidationRule = xQueryValidationRule;
				}

				public string XQueryValidationRule
				{
						get { return validationRule; }
						set { validationRule = value; }
				}
		
				/// <summary>
				/// Runs the stored rule and returns its result serialized as XML; the rule text
				/// must be set before calling.
				/// </summary>
				public string GetValidationXML(XmlDocument contextXML) {
						// Set up the context; in this case, load an XML document, and then add that document to context (an XQueryNavigatorCollection).
						// XQuery doesn't really have the notion of a default document since it can compute on multiple sources, so in this case the context only contains one document.
						// If you add multiple documents to the context, then you should use the fn:collection function of XQuery to create a sequence from context.
						// If you only use fn:doc() or $variable, then you will only be accessing the first document in your context collection.
						Microsoft.Xml.XQuery.XQueryNavigatorCollection navColl = new Microsoft.Xml.XQuery.XQueryNavigatorCollection();

						XPathNavigator nav;
						// With a null document the collection stays empty, so the query runs with
						// no context and only works if it needs no input document.
						if(contextXML != null) {
								nav = contextXML.CreateNavigator();
								navColl.AddNavigator(nav, "Context.xml");
						}
						// Load the XQuery expression.
						Microsoft.Xml.XQuery.XQueryExpression expr = new Microsoft.Xml.XQuery.XQueryExpression(XQueryValidationRule);

						// Execute the query.
						Microsoft.Xml.XQuery.XQueryNavigator result = expr.Execute(navColl);

						// Return the results as XML.
						return result.ToXml();
				}
		}
}
