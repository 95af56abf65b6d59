/*
 * Shows an editable XML tree inside a window supplied by the COM caller, and signals Handl through
 * Win32API.Send: 1 after a saved edit, and 0 after closing unsaved or after any setup failure.
 * WindInt parses the XSD and XML strings into the shared documents, has X convert them into the
 * item array xml_A, and opens an XmlTreeView over it as a child of parHandl. GetXML and
 * GetXmlLength read XML, which TreeVieverClosing rebuilds from the edited array only on save.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;
using my;



namespace AddInfo
{ [Guid("19642006-1000-0000-0000-111111111111")]
    [ComDefaultInterface(typeof(AddInfoInterfase))]
    public partial class AddInfo: AddInfoInterfase
    {
        XmlTreeView t;
        IntPtr Handl;
        XML_Arr xml_A;

        public void  WindInt( String xml, String xsd, int Handl,int parHandl,bool DoNotEdit)
        {
            try
            {

                this.xsd = xsd;
                this.xml = xml;
                this.Handl = (IntPtr)Handl;
                IntPtr pHandl = (IntPtr)parHandl;
                XSD.XmlResolver = null;
                XML.XmlResolver = null;
                // A parse failure only raises an alert; setup goes on, and X.Read still runs on
                // whatever the document holds.
                try { XSD.LoadXml(xsd); } catch { TextTools.Alert("Ошибка чтения схемы"); }
                try { XML.LoadXml(xml); }catch { TextTools.Alert("Ошибка чтения документа"); }
                xml_A = X.Read(XML, XSD, DoNotEdit);
                

                t = new XmlTreeView(xml_A);
                t.FormClosing += new System.Windows.Forms.FormClosingEventHandler(TreeVieverClosing);
                Win32API.SetParent(t.Handle, pHandl);
                t.Show();

            }
            catch (System.Exception ex)
            {
                TextTools.Alert("Global ERROR\n " + ex.Message);
                Win32API.Send(this.Handl, 0, 0);
            }
          
        }

        public int GetXmlLength()
        {
            return XML.InnerXml.Length;
        }
        public string  GetXML()
        {
            return XML.InnerXml;
        }
        public   void TreeVieverClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            
            int k = 0;
            if (t.SaveChange)
              {k = 1; 
                 // XML is replaced before Handl is signalled, so the host can call GetXML as soon
                 // as it sees 1.
                 XML = X.made_Output_XML(XML, XSD, t.xml_A); }
            Win32API.Send(Handl, k, 0);
        }
        
        public void WordInt(string shablon_name, string Rezult_File_name, String xml, String xsd, int Handl, int parHandl, bool DoNotEdit)
        {
        }
        #region ReadXML

        XML_ X = new XML_();
        XmlDocument XML=new XmlDocument();
        XmlDocument XSD = new XmlDocument();
        String xml = "";
        String xsd = "";
        #endregion
    }
}
