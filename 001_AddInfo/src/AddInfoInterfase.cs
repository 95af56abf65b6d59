/*
 * Declares an interface with two entry points that take XML and XSD strings, two Int32 handles and
 * a DoNotEdit flag, plus two getters returning a string and an Int32.
 */
using System;
using System.Windows.Forms;


namespace AddInfo
{
    public interface AddInfoInterfase
    {
        void WordInt(string shablon_name, string Rezult_File_name, string xml, string xsd, Int32 Handl, Int32 parHandl, bool DoNotEdit);
        void WindInt(string xml, string xsd, Int32 Handl, Int32 parHandl, bool DoNotEdit);
        string GetXML();
        Int32 GetXmlLength();
    }
}
