/*
 * Moves a consolidated account tree's XML to and from the database. GetXMLClobContent calls
 * RFEE.SvodAccountTree_GetXML with the tree's ID and returns the CLOB as text. SaveFromXML passes
 * a node's outer XML to the RFEE.SvodAccountTree_CbSave service through
 * RLoadFromXMLConsolidatedAccountTreeService. It returns the id that the service writes back, or
 * throws if the service reports an error.
 */
using System;
using System.Data;
using System.Xml;
using QUARATOR.Common;

namespace QUARATOR.Financial.Trees.Services
{
   internal class RConsolidatedAccountTreeXML
    {
        public RConsolidatedAccountTreeXML(RConsolidatedAccountTree tree)
        {
            Tree = tree;
        }

        public RConsolidatedAccountTree Tree { get; set; }

        public string GetXMLClobContent()
        {
            string result = string.Empty;

            // The tree's ID is bound to :nACGR, and the XML comes back as text in column VAL.
            const string strQuery = @"select RFEE.SvodAccountTree_GetXML(:nACGR).GetClobVal() AS VAL from DUAL";

            // The reader runs on a provider taken from the shared pool, separate from the provider
            // passed to SaveFromXML.
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();

            RBaseCommand cmd = new RBaseCommand(strQuery);
            cmd.Parameters.Add("nACGR", Tree.ID);

            using (IDataReader r = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                // No row, or a NULL CLOB, gives an empty string, not an exception.
                if (r.Read())
                {
                    object val = r["VAL"];
                    result = val != DBNull.Value ? val.ToString() : string.Empty;
                }
            }

            return result;
        }

        public decimal SaveFromXML(XmlNode node, IRSaveProvider provider)
        {
            RLoadFromXMLConsolidatedAccountTreeService loder = new RLoadFromXMLConsolidatedAccountTreeService(node.OuterXml);
            loder.Execute(provider);

            // Any error text from the service is thrown as an RGeneralException together with its
            // parameter. The id is only read after this check.
            if (!string.IsNullOrEmpty(loder.Error))
                throw new RGeneralException(loder.Error, loder.ErrorParam);

            decimal id = loder.ACGR;

            return id;
        }
    }

    /// <summary>
    /// Each attributed property maps to a procedure parameter. The XML goes in as p_sCLOB, and
    /// ACGR, Error and ErrorParam are filled from output parameters when Execute returns.
    /// </summary>
    [RServiceName("RFEE.SvodAccountTree_CbSave", AutoAddErrorParam=false)]
    internal class RLoadFromXMLConsolidatedAccountTreeService : RExecServiceAdapter
    {
        public RLoadFromXMLConsolidatedAccountTreeService(string clobContent)
        {
            ClobContent = clobContent;
        }

        [RServiceProperty("p_sCLOB", OutDbType = DbParameterType.Clob)]
        public string ClobContent { get; set; }

        [RServiceProperty("p_nACGR", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal ACGR { get; set; }

        [RServiceProperty("p_sError", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string Error { get; set; }

        [RServiceProperty("p_sErrorParam", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string ErrorParam { get; set; }
    }
}
