/*
 * Moves a sluice setting to and from XML through FILE_SLUICE database routines. Reading selects
 * the XML for SluiceSetting.ID as a CLOB. Saving passes an XML node to
 * RLoadFromXMLSluiceSettingService and returns the ID the database reports.
 */
using System;
using System.Data;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.ExternalSystem.Services;
using System.Xml;

namespace QUARATOR.ExternalSystem
{
    internal class RSluiceSettingXML
    {
        public RSluiceSettingXML(RFileSluiceSetting sluiceSetting)
        {
            SluiceSetting = sluiceSetting;
        }

        public RFileSluiceSetting SluiceSetting { get; set; }

        public string GetXMLClobContent()
        {
            string tmpStr = string.Empty;

            // GetClobVal turns the XML value into text, and selecting from DUAL yields a single
            // row with a VAL column.
            string tmpSQL = "select FILE_SLUICE.SluiceSetting_GetXML(:nSTFL).GetClobVal() AS VAL from DUAL";

            IRSaveProvider tmpProv = REnvironment.Current.SaveProviderPool.GetProvider();

            RBaseCommand tmpCmd = new RBaseCommand(tmpSQL);
            tmpCmd.Parameters.Add("nSTFL", SluiceSetting.ID);

            using (IDataReader tmpdr = tmpProv.ExecuteReader(tmpCmd.SQL, tmpCmd.Parameters))
            {
                if (tmpdr.Read())
                {
                    object tmpVal = tmpdr["VAL"];
                    // Both a missing row and a database null give an empty string.
                    tmpStr = tmpVal != DBNull.Value ? tmpVal.ToString() : string.Empty;
                }
            }

            return tmpStr;
        }

        public decimal SaveFromXML(XmlNode node, IRSaveProvider provider)
        {
            RLoadFromXMLSluiceSettingService tmpLoadService = new RLoadFromXMLSluiceSettingService(node.OuterXml);

            tmpLoadService.Execute(provider);

            // Errors come back as output parameters rather than exceptions, so a non-empty Error
            // is rethrown together with its parameter.
            if (!string.IsNullOrEmpty(tmpLoadService.Error))
            {
                throw new RGeneralException(tmpLoadService.Error, tmpLoadService.ErrorParam);
            }

            decimal tmpIdentificator = tmpLoadService.STFL;

            return tmpIdentificator;

        }

    }
}
