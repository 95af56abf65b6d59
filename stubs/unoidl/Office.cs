// Stand-in for the UNO types through which the office program (OpenOffice/LibreOffice) is started and
// its documents are loaded, joined, stored, printed and closed (uno.util.Bootstrap and the
// unoidl.com.sun.star interfaces). The office program can't be had here: starting it fails, as it does
// on a computer where it is not installed.
namespace uno.util
{
    public static class Bootstrap
    {
        /// <summary>Starts the office program and connects to it; there is none here.</summary>
        public static unoidl.com.sun.star.uno.XComponentContext bootstrap()
        {
            throw new System.InvalidOperationException("The office program is not installed on this computer.");
        }
    }
}

namespace unoidl.com.sun.star.uno
{
    public interface XComponentContext
    {
        lang.XMultiComponentFactory getServiceManager();
    }
}

namespace unoidl.com.sun.star.lang
{
    public interface XMultiComponentFactory
    {
        object createInstanceWithContext(string serviceName, uno.XComponentContext context);
    }
}

namespace unoidl.com.sun.star.beans
{
    public class PropertyValue
    {
        public string Name;
        public global::uno.Any Value;
    }
}

namespace unoidl.com.sun.star.frame
{
    public interface XComponentLoader
    {
        lang.XComponent loadComponentFromURL(string url, string targetFrameName, int searchFlags, beans.PropertyValue[] arguments);
    }

    public interface XStorable
    {
        void storeToURL(string url, beans.PropertyValue[] arguments);
    }
}

namespace unoidl.com.sun.star.view
{
    public interface XPrintable
    {
        void print(beans.PropertyValue[] options);
    }
}

namespace unoidl.com.sun.star.util
{
    public interface XCloseable
    {
        void close(bool deliverOwnership);
    }
}

namespace unoidl.com.sun.star.document
{
    public interface XDocumentInsertable
    {
        void insertDocumentFromURL(string url, beans.PropertyValue[] options);
    }
}

namespace unoidl.com.sun.star.text
{
    public interface XTextDocument
    {
        XText getText();
    }

    public interface XText : XTextRange
    {
        XTextCursor createTextCursor();
    }

    public interface XTextCursor : XTextRange
    {
        void gotoEnd(bool expand);
    }
}
