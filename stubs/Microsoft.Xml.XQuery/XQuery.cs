// Stand-in for Microsoft.Xml.XQuery, an XQuery processor over XPathNavigator documents. No XQuery
// processor is served; the query is handed to the XPath2 package, which runs the XPath 2.0 part of
// XQuery (paths, for/return, if, quantifiers, functions) against the first document of the
// collection. XQuery-only syntax, such as element constructors, fails to compile.
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Wmhelp.XPath2;

namespace Microsoft.Xml.XQuery
{
    /// <summary>The documents a query runs on, each under a name.</summary>
    public class XQueryNavigatorCollection
    {
        internal readonly List<XPathNavigator> Navigators = new List<XPathNavigator>();

        public void AddNavigator(XPathNavigator navigator, string name)
        {
            Navigators.Add(navigator);
        }
    }

    public class XQueryExpression
    {
        private readonly XPath2Expression _expression;

        /// <summary>Compiles the query; a query that is not valid throws.</summary>
        public XQueryExpression(string query)
        {
            _expression = XPath2Expression.Compile(query);
        }

        /// <summary>Runs the query with the first document as its context item.</summary>
        public XQueryNavigator Execute(XQueryNavigatorCollection documents)
        {
            XPathNavigator context = documents.Navigators.Count > 0
                ? documents.Navigators[0]
                : new XmlDocument().CreateNavigator();

            StringBuilder result = new StringBuilder();
            foreach (XPathItem item in context.XPath2Select(_expression, null))
                result.Append(item.IsNode ? ((XPathNavigator)item).OuterXml : item.Value);
            return new XQueryNavigator(result.ToString());
        }
    }

    /// <summary>The result of a query.</summary>
    public class XQueryNavigator
    {
        private readonly string _xml;

        internal XQueryNavigator(string xml)
        {
            _xml = xml;
        }

        /// <summary>The result items serialized one after another: nodes as XML, values as text.</summary>
        public string ToXml()
        {
            return _xml;
        }
    }
}
