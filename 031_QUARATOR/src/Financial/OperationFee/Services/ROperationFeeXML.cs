/*
 * Moves an operation tariff to and from XML. GetXMLClobContent runs a SQL query that calls
 * RFEE.Fee_GetXML for the tariff's ID on a provider from the environment pool, and returns the
 * first row's VAL column as text. SaveFromXML passes a node's outer XML to
 * RLoadFromXMLOperationFeeService on the caller's provider and returns the id it reports.
 */
namespace QUARATOR.Financial.OperationFee.Services
{
    using System;
    using System.Data;
    using System.Xml;
    using QUARATOR.Common;
    
    internal class ROperationFeeXML
    {
        
        public ROperationFeeXML(QUARATOR.Financial.OperationFee.ROperationFee fee)
        {
            this.Fee = fee;
        }
        
        public QUARATOR.Financial.OperationFee.ROperationFee Fee
        {
            get;
            set;
        }
        
        public string GetXMLClobContent()
        {
            string result = string.Empty;
            string commandStr = "select RFEE.Fee_GetXML(:nMFGR).GetClobVal() AS VAL from DUAL";
            // The provider comes from the environment pool, unlike SaveFromXML, which uses the
            // provider passed in.
            IRSaveProvider connection = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider();
            RBaseCommand cmd = new RBaseCommand(commandStr);
            cmd.Parameters.Add("nMFGR", Fee.ID);
            using (IDataReader dr = connection.ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                // Only the first row is read. No row, or a database null in VAL, gives an empty
                // string.
                if (dr.Read())
                {
                    object tmp = dr["VAL"];
                    result = ((tmp != DBNull.Value) ? tmp.ToString() : string.Empty);
                }
            }
            return result;
        }
        
        public decimal SaveFromXML(XmlNode node, IRSaveProvider provider)
        {
            RLoadFromXMLOperationFeeService srv = new RLoadFromXMLOperationFeeService(node.OuterXml);
            srv.Execute(provider);
            // Server error text is thrown together with its parameter text. MFGR is returned only
            // when Error is null or empty.
            if (!string.IsNullOrEmpty(srv.Error))
            {
                throw new RGeneralException(srv.Error, srv.ErrorParam);
            }
            return srv.MFGR;
        }
    }
}
