/*
 * Keeps an observable list of test cases that all share one collection of variable descriptions,
 * and converts the list to and from XML. Each case is built with that shared collection, whether
 * it is created empty or read from an XML node. Serialization wraps each case's own XML in an
 * RTestCollection element, one case per line.
 */
using System.Text;
using System.Xml;
using QUARATOR.Business.TypeManager;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace QUARATOR.TypeManager.Common
{
    public class RTestCaseCollection: ObservableCollection<RTestCase>
    {
        private ICollection<IVariableDescription> _variableDescriptioncollection;
        public ICollection<IVariableDescription> VariableDescriptioncollection
        {
            get { return _variableDescriptioncollection; }
        }
        public RTestCaseCollection(ICollection<IVariableDescription> variableDescriptioncollection)
        {
            _variableDescriptioncollection = variableDescriptioncollection;
        }
        /// <summary>
        /// The new case gets the shared variable descriptions, so its variables match those of the
        /// other cases.
        /// </summary>
        public void AddEmpty()
        {
            Add(new RTestCase(VariableDescriptioncollection));
        }
        public string Serialaze()
        {
            StringBuilder stb = new StringBuilder();
            stb.AppendLine("<RTestCollection>");            
            foreach (RTestCase ts in this)
            {
                stb.AppendLine(ts.XMLSerialaze());
            }
            stb.AppendLine("</RTestCollection>");
            return stb.ToString();
        }
        /// <summary>
        /// Cases are appended after any already in the list. Every child node of the root becomes
        /// one RTestCase, and the root element's name is not checked.
        /// </summary>
        public void Load(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlNode root = doc.DocumentElement;
            XmlNodeList children = root.ChildNodes;
            
            RTestCase rts;
            foreach (XmlNode ch in children)
            {
                rts = new RTestCase(ch, VariableDescriptioncollection);            
                Add(rts);
            }
        }
    }
}
