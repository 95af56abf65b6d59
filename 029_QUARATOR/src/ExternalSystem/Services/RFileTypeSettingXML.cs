/*
 * Moves one exchange file-type setting to and from XML through database code. GetXMLClobContent
 * runs a query that returns the setting's XML as a CLOB string for the FileFormatID and FileType
 * of FTS. SaveFromXML sends an XML node's outer markup to the save procedure through
 * RLoadFromXMLFileTypeSettingService. That service's output parameters carry the resulting ID and
 * any error text, which SaveFromXML turns into its return value or an RGeneralException.
 */
using System;
using System.Xml;
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.Services
{
    internal class RFileTypeSettingXML
    {
        public RFileTypeSettingXML(RExchangeFileTypeSetting fts)
        {
            FTS = fts;
        }

        public RExchangeFileTypeSetting FTS { get; set; }

        public string GetXMLClobContent()
        {
            string clobValue = string.Empty;
            const string sql = "select FILE_RECEIVE.FileTypeSetting_GetXML(:nEFTP, :sFLTP).GetClobVal() AS VAL from DUAL";

            // Takes a provider from the environment's pool instead of accepting one from the
            // caller, as SaveFromXML does.
            var connection = REnvironment.Current.SaveProviderPool.GetProvider();
            var cmd = new RBaseCommand(sql);
            cmd.Parameters.Add("nEFTP", FTS.FileFormatID);
            cmd.Parameters.Add("sFLTP", FTS.FileType);

            // Only the first row is read. A DBNull value, or no row at all, leaves the result as
            // an empty string.
            using (var reader = connection.ExecuteReader(cmd.SQL, cmd.Parameters))
                if (reader.Read())
                {
                    var val = reader["VAL"];
                    clobValue = val != DBNull.Value ? val.ToString() : string.Empty;
                }

            return clobValue;
        }

        public decimal SaveFromXML(XmlNode node, IRSaveProvider provider)
        {
            // The whole node, including its own tag, is sent as p_sCLOB. A non-empty p_sError
            // after execution becomes an RGeneralException carrying p_sErrorParam; otherwise the
            // output p_nID is returned.
            var service = new RLoadFromXMLFileTypeSettingService(node.OuterXml);
            service.Execute(provider);
            if (!String.IsNullOrEmpty(service.Error))
                throw new RGeneralException(service.Error, service.ErrorParam);
            return service.ID;
        }
    }

    [RServiceName("FILE_RECEIVE.FileTypeSetting_SaveFromCbXML", AutoAddErrorParam = false)]
    class RLoadFromXMLFileTypeSettingService : RExecServiceAdapter
    {
        public RLoadFromXMLFileTypeSettingService(string clobContent)
        {
            ClobContent = clobContent;
        }

        [RServiceProperty("p_sCLOB")]
        public string ClobContent { get; set; }

        [RServiceProperty("p_nID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public decimal ID { get; set; }

        [RServiceProperty("p_sError", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.NVarchar, Size = 32000)] 
        public string Error { get; set; }

        [RServiceProperty("p_sErrorParam", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.NVarchar, Size = 32000)] 
        public string ErrorParam { get; set; }
    }
}
