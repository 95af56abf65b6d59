/*
 * Card-range counterpart of the design XML helper: it reads the range's XML by its ID and saves an
 * incoming XML node through RLoadFromXMLRangeService, returning the range key that service
 * reports.
 */
using System;
using System.Xml;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Card.Model.Implementation
{
    internal class RCardRangeXML
    {
        public RCardRangeXML(RCardRange range)
        {

            this.Range = range;
        }

        public RCardRange Range { get; set; }

        /// <summary>
        /// Uses a pooled provider, not the caller's. No row, or a DB null, gives an empty string.
        /// </summary>
        public string GetXMLClobContent()
        {
            string result = string.Empty;
            string sql = @"select RCARD_NET.CardRange_GetXML(:nIBRC).GetClobVal() AS VAL from DUAL";
            var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider();
            RBaseCommand cmd = new RBaseCommand(sql);
            cmd.Parameters.Add("nIBRC", this.Range.ID);
            using (IDataReader reader = saveProvider.ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                if (reader.Read())
                {
                    var obj = reader["VAL"];
                    result = obj != DBNull.Value ? obj.ToString() : string.Empty;
                }
            }
            return result;
        }

        /// <summary>
        /// Throws RGeneralException with the service's Error and ErrorParam when Error is
        /// non-empty; otherwise returns IBRC.
        /// </summary>
        public decimal SaveFromXML(XmlNode node, IRSaveProvider provider)
        {
            var serv = new RLoadFromXMLRangeService(node.OuterXml);
            serv.Execute(provider);
            if (!string.IsNullOrEmpty(serv.Error))
            {
                throw new RGeneralException(serv.Error, serv.ErrorParam);
            }

            return serv.IBRC;
        }

    }
}
