/*
 * Moves a credit request tree's XML between the object and the database. GetXMLClobContent selects
 * the tree XML for Tree.ID as a CLOB through RFEE.RequestTree_GetXML. SaveFromXML hands an XML
 * node to the RFEE.RequestTree_CbSave service and returns the tree id that the service reports.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml;

 

using QUARATOR.Common;
using QUARATOR.Financial.Trees;
 
namespace QUARATOR.Financial.Trees.Services
{
    class RCreditRequestTreeXML
    {
        public RCreditRequestTreeXML(RCreditRequestTree tree)
        {
            Tree = tree;
        }

        public RCreditRequestTree Tree { get; set; }

        public string GetXMLClobContent()
        {
            string clobContent = string.Empty;
            // выбрать древовидное описание вида заявки в xml-формате
            string profileSQL =
            "select RFEE.RequestTree_GetXML(:nTRGR).GetClobVal() AS VAL from DUAL";
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            RBaseCommand profileCommand = new RBaseCommand(profileSQL);
            profileCommand.Parameters.Add("nTRGR", Tree.ID);

            using (IDataReader reader = provider.ExecuteReader(profileCommand.SQL, profileCommand.Parameters))
            {
                // No row and a NULL value both produce an empty string rather than null.
                if (reader.Read())
                {
                    object val = reader["VAL"];
                    clobContent = (val != DBNull.Value) ? val.ToString() : string.Empty;
                }
            }

            return clobContent;
        }

        public decimal SaveFromXML(XmlNode node, IRSaveProvider provider)
        {
            RLoadFromXMLRCreditRequestTreeService service = new RLoadFromXMLRCreditRequestTreeService(node.OuterXml);
            service.Execute(provider);

            // A non-empty error from the procedure is raised as an RGeneralException carrying its
            // parameter text, so TRGR is returned only on success.
            if (!string.IsNullOrEmpty(service.Error))
            {
                throw new RGeneralException(service.Error, service.ErrorParam);
            }
            decimal treeID = service.TRGR;

            return treeID;
        }
    }
}
