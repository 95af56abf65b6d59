/*
 * Moves a port tree's XML between the object and the database, following the credit request tree
 * helper but keyed by settlement bank. GetXMLClobContent passes Tree.ID as nSBCD to
 * RFEE.PortTree_GetXML and returns the CLOB text. It returns an empty string when no row or a NULL
 * value comes back. SaveFromXML sends the node's outer XML to RFEE.PortTree_CbSave.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml;
 
using QUARATOR.Common;
using QUARATOR.Financial.Trees;
 

namespace QUARATOR.Financial.Trees.Services
{
    class RPortTreeXML
    {
        public RPortTreeXML(RPortTree tree)
        {
            Tree = tree;
        }

        public RPortTree Tree { get; set; }

        public string GetXMLClobContent()
        {
            string clobContent = string.Empty;
            string profileSQL =
            "select RFEE.PortTree_GetXML(:nSBCD).GetClobVal() AS VAL from DUAL";
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            RBaseCommand profileCommand = new RBaseCommand(profileSQL);
            profileCommand.Parameters.Add("nSBCD", Tree.ID);

            using (IDataReader reader = provider.ExecuteReader(profileCommand.SQL, profileCommand.Parameters))
            {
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
            RLoadFromXMLPortTreeService service = new RLoadFromXMLPortTreeService(node.OuterXml);
            service.Execute(provider);

            // Procedure errors become an RGeneralException; otherwise the returned SBCD is the
            // tree's key.
            if (!string.IsNullOrEmpty(service.Error))
            {
                throw new RGeneralException(service.Error, service.ErrorParam);
            }
            decimal treeSBCD = service.SBCD;

            return treeSBCD;
        }
    }
}
