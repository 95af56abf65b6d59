/*
 * Moves an agreement tree's XML to and from the database. GetXMLClobContent asks a database
 * function for the tree's XML as CLOB text, keyed by the tree's ID. SaveFromXML sends a node's
 * outer XML to the RFEE.AgreeTree_CbSave service through RLoadFromXMLAgreeTreeService. It returns
 * the id that the service writes back, or throws if the service reports an error.
 */
using System;
using System.Data;
using System.Xml;
using QUARATOR.Business.Legal;
using QUARATOR.Commissions;
using QUARATOR.Common;

namespace QUARATOR.Financial.Trees.Services
{
    internal class RAgreeTreeXML
    {
        public RAgreeTreeXML(RAgreeTree tree)
        {
            Tree = tree;
        }

        public RAgreeTree Tree { get; set; }

        public string GetXMLClobContent()
        {
            string result = string.Empty;

            // The tree's ID is bound to :nMAGR, and GetClobVal returns the XML as text in column
            // VAL.
            const string strQuery = @"select RFEE.AgreeTree_GetXML(:nMAGR).GetClobVal() AS VAL from DUAL";

            // The query runs on a provider from the shared pool, not on any connection the caller
            // holds.
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();

            RBaseCommand cmd = new RBaseCommand(strQuery);
            cmd.Parameters.Add("nMAGR", Tree.ID);

            using (IDataReader r = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                // No row, or a NULL value, gives an empty string.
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
            RLoadFromXMLAgreeTreeService loder = new RLoadFromXMLAgreeTreeService(node.OuterXml);
            loder.Execute(provider);

            // A non-empty error from the service becomes an RGeneralException that carries the
            // error parameter. In that case no id is returned.
            if (!string.IsNullOrEmpty(loder.Error))
                throw new RGeneralException(loder.Error, loder.ErrorParam);

            decimal id = loder.MAGR;

            return id;
        }
    }

    /// <summary>
    /// The property attributes map to the procedure's parameters. p_sCLOB carries the XML in, and
    /// MAGR, Error and ErrorParam are filled from output parameters after Execute.
    /// </summary>
    [RServiceName("RFEE.AgreeTree_CbSave", AutoAddErrorParam=false)]
    internal class RLoadFromXMLAgreeTreeService : RExecServiceAdapter
    {
        public RLoadFromXMLAgreeTreeService(string clobContent)
        {
            ClobContent = clobContent;
        }

        [RServiceProperty("p_sCLOB", OutDbType = DbParameterType.Clob)]
        public string ClobContent { get; set; }

        [RServiceProperty("p_nMAGR", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal MAGR { get; set; }

        [RServiceProperty("p_sError", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string Error{ get; set; }

        [RServiceProperty("p_sErrorParam", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 32000)]
        public string ErrorParam { get; set; }
    }
}
