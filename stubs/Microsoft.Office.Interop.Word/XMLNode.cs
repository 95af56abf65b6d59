// Stand-in for Microsoft.Office.Interop.Word's XMLNode, an XML element of a Word document. The
// office program can't be had here; the type is only named as a result, and no member of it is
// called.
namespace Microsoft.Office.Interop.Word
{
    public class XMLNode
    {
    }
}
