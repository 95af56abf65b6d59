/*
 * Converts between XmlDocument and XDocument in both directions, as extension methods that stream
 * one tree through a reader into a newly built other tree.
 */
using System.Xml.Linq;
using System.Xml;

namespace QUARATOR.Legal
{
    /// <summary>
    /// Рсзширяющие XML методы
    /// </summary>
    public static class XmlDocumentExtensions
    {
        public static XDocument ToXDocument(this XmlDocument document)
        {
            // Passes LoadOptions.None, so whitespace and line information are not preserved.
            return ToXDocument(document, LoadOptions.None);
        }

        public static XDocument ToXDocument(this XmlDocument document, LoadOptions options)
        {
            // The reader is disposed as soon as XDocument.Load has finished reading it.
            using (XmlNodeReader nodeReader = new XmlNodeReader(document))
            {
                return XDocument.Load(nodeReader, options);
            }
        }

        public static XmlDocument ToXmlDocument(this XDocument xDocument)
        {
            XmlDocument xml = new XmlDocument();
            using (XmlReader xmlReader = xDocument.CreateReader())
            {
                xml.Load(xmlReader);
            }
            return xml;
        }
    }
}
