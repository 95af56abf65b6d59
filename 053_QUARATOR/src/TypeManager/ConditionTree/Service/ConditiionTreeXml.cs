using System.Xml;

namespace QUARATOR.TypeManager.ConditionTree.Service
{
    /// <summary>
    /// XML of a stored condition tree, in the form LoadConditionTreeFromXml reads back
    /// </summary>
    public static class ConditiionTreeXml
    {
        public static string GetXmlString(decimal id)
        {
            string name;
            return GetXML(id, out name);
        }

        /// <summary>
        /// Loads the tree and returns its ConditionTree element; name receives the tree's name
        /// </summary>
        public static string GetXML(decimal id, out string name)
        {
            RConditionTree tree = new RConditionTree { ID = id, New = false };
            tree.Load();
            name = tree.Name;
            XmlDocument document = new XmlDocument();
            return tree.ToXml(document).OuterXml;
        }
    }
}
