using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Windows.Forms;

namespace AddInfo
{
    /// <summary>
    /// Класс разбора и проверки XML-файлов.
    /// </summary>
    public class XmlValidator
    {
        public string Errors = "";
        private Boolean hasValidXML = false;
        /// <summary>
        ///  Свойство типа Boolean - результат проверки. 
        ///  Возвращает true, если документ соответствует validate-схеме.
        /// </summary>
        public Boolean HasValidXML
        {
            get { return hasValidXML; } set { hasValidXML = value; }
        }

        /// <summary>
        /// Метод для проверки документа.
        /// </summary>
        public Boolean Validate(XmlDocument xmlDoc)
        {
            // Errors and the flag are reset first, so each call reports only its own problems.
            // Because a handler is passed, schema violations are collected instead of thrown.
            ValidationEventHandler eventHandler = new ValidationEventHandler(ValidationEventHandler);
            Errors = "";
            HasValidXML = true;
            xmlDoc.Validate(eventHandler);
            return HasValidXML;
        }

        /// <summary>
        /// Same rules as the document overload, limited to the given node.
        /// </summary>
        public Boolean Validate(XmlDocument xmlDoc, XmlNode node)
        {
            ValidationEventHandler eventHandler = new ValidationEventHandler(ValidationEventHandler);
            Errors = "";
            HasValidXML = true;
            //  validate the Nodes   This can not be used with Document nodes.
            xmlDoc.Validate(eventHandler, node);
            return HasValidXML;
        }
        /// <summary>
        ///  Отработка проверки документа, отвечает за установку свойства класса .
        /// </summary>
        private void ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            // Each message ends with a newline, so Errors lists every problem of the last call,
            // not only the first.
            HasValidXML = false;
            Errors += e.Message + "\n";
        }

        /// <summary>
        ///  Метод для разбора XSD-документа.
        /// </summary>
        public XmlSchema GetSchema(string xsd)
        {
            // Stays null when the text is not well-formed XML, and the message is shown instead.
            XmlSchema schema = null;
            TextReader tr = new StringReader(xsd);
             XmlTextReader r=new XmlTextReader(tr);
            // External entities referenced by the schema text are not fetched.
            r.XmlResolver = null;
            try
            {
                // Schema errors go to SchemaReadError and are only shown, so reading continues
                // past them.
                schema = XmlSchema.Read(r, new ValidationEventHandler(SchemaReadError));
            }
            catch (XmlException ex)
            {
                MessageBox.Show(ex.Message + " in " + Environment.NewLine, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                // Closing in finally releases the reader on both paths.
                r.Close();
            }
            
            return schema;
        }
        private void SchemaReadError(object sender, ValidationEventArgs arguments)
        {
            MessageBox.Show(arguments.Message);
        }
    }
}
