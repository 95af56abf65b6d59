// Stand-in for ICSharpCode.AvalonEdit.Highlighting and .Highlighting.Xshd (the AvalonEdit text editor
// library): a syntax definition is read from its XSHD text; nothing is painted with it.
using System.Xml;
using System.Xml.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
    }

    public interface IHighlightingDefinitionReferenceResolver
    {
    }

    /// <summary>The editor's built-in definitions; this stand-in has none.</summary>
    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        private static readonly HighlightingManager _instance = new HighlightingManager();

        public static HighlightingManager Instance { get { return _instance; } }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        /// <summary>Reads an XSHD syntax definition; text that is not one throws.</summary>
        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            XElement root = XDocument.Load(reader).Root;
            if (root == null || root.Name.LocalName != "SyntaxDefinition")
                throw new XmlException("The text is not a syntax definition.");
            return new XshdDefinition();
        }

        private class XshdDefinition : IHighlightingDefinition
        {
        }
    }
}
