// Stand-in for ICSharpCode.AvalonEdit.Highlighting and .Highlighting.Xshd (the AvalonEdit text editor
// library): a syntax definition read from its XSHD text keeps its name; nothing is painted with it.
using System;
using System.Xml;
using System.Xml.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    public interface IHighlightingDefinitionReferenceResolver
    {
        IHighlightingDefinition GetDefinition(string name);
    }

    /// <summary>The editor's built-in definitions; this stand-in has none.</summary>
    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        private static readonly HighlightingManager _instance = new HighlightingManager();

        public static HighlightingManager Instance { get { return _instance; } }

        public IHighlightingDefinition GetDefinition(string name)
        {
            return null;
        }
    }

    public class HighlightingDefinitionInvalidException : Exception
    {
        public HighlightingDefinitionInvalidException(string message) : base(message)
        {
        }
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
                throw new HighlightingDefinitionInvalidException("The text is not a syntax definition.");
            return new XshdDefinition((string)root.Attribute("name"));
        }

        private class XshdDefinition : IHighlightingDefinition
        {
            public XshdDefinition(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }
        }
    }
}
