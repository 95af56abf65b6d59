// Stand-in for the UNO types of the OpenOffice/LibreOffice office program (namespaces unoidl.com.sun.star.*
// and uno): the interfaces through which a text document's fields are read and filled. The office
// program that implements them can't be had here.
namespace uno
{
    /// <summary>A value of any UNO type.</summary>
    public struct Any
    {
        private readonly object _value;

        public Any(object value)
        {
            _value = value;
        }

        public object Value { get { return _value; } }
    }
}

namespace unoidl.com.sun.star.lang
{
    public interface XComponent
    {
    }
}

namespace unoidl.com.sun.star.container
{
    public interface XEnumeration
    {
        bool hasMoreElements();
        global::uno.Any nextElement();
    }

    public interface XEnumerationAccess
    {
        XEnumeration createEnumeration();
    }
}

namespace unoidl.com.sun.star.text
{
    public interface XTextRange
    {
        void setString(string text);
    }

    public interface XTextField
    {
        string getPresentation(bool showCommand);
        XTextRange getAnchor();
    }

    public interface XTextFieldsSupplier
    {
        container.XEnumerationAccess getTextFields();
    }
}
