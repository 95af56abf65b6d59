using System;
using System.Data;
using System.Xml;
using QUARATOR.Common;

namespace QUARATOR.Business.Client.Services
{
    /// <summary>
    /// XML документа вида удостоверения личности клиента
    /// </summary>
    internal class RClientIdentDocTypeXML
    {
        /// <summary>
        /// Конструктор XML
        /// </summary>
        /// <param name="documentType">Вид удостоверения личности клиента</param>
        public RClientIdentDocTypeXML(RClientIdentDocType documentType)
        {
            DocumentType = documentType;
        }

        /// <summary>
        /// Вид удостоверения личности клиента
        /// </summary>
        public RClientIdentDocType DocumentType { get; set; }

        /// <summary>
        /// Возвращает тело документа вида удостоверения личности клиента
        /// </summary>
        /// <returns></returns>
        public string GetXMLClobContent()
        {
            string clobContent = string.Empty;

            string query = "select IDENTDOC.DocumentType_GetXML(:nDCTP).GetClobVal() AS VAL from DUAL";

            // The provider comes from the shared pool and is not disposed here; only the reader is
            // closed by the using block.
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();

            RBaseCommand command = new RBaseCommand(query);

            // The name has no colon while the SQL text uses :nDCTP; this binds the type being
            // exported.
            command.Parameters.Add("nDCTP", DocumentType.ID);

            using (IDataReader oraReader = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                if (oraReader.Read())
                {
                    object val = oraReader["VAL"];
                    // A NULL value from the function gives an empty string, and so does a query
                    // that returns no row.
                    clobContent = (val != DBNull.Value) ? val.ToString() : string.Empty;
                }
            }

            return clobContent;
        }

        /// <summary>
        /// Сохраняет документ вида удостоверения личности клиента в БД из XML
        /// </summary>
        /// <param name="node">Узел XML, содержащий тело документа вида удостоверения личности клиента</param>
        /// <param name="provider">Провайдер сохранения</param>
        /// <returns></returns>
        public decimal SaveFromXML(XmlNode node, IRSaveProvider provider)
        {
            RLoadFromXMLIdentDocTypeService service = new RLoadFromXMLIdentDocTypeService(node.OuterXml);

            // The procedure reports failure through its output parameters instead of throwing, so
            // Error has to be checked after the call.
            service.Execute(provider);

            if (!string.IsNullOrEmpty(service.Error))
            {
                // A non-empty Error becomes an exception, and DCTP is returned only when the save
                // succeeded.
                throw new RGeneralException(service.Error, service.ErrorParam);
            }

            // DCTP is the identifier of the saved type, as returned by the procedure.
            return service.DCTP;
        }
    }
}
