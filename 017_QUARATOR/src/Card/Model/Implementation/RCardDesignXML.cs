/*
 * Moves a card design to and from XML through database routines. GetXMLClobContent reads the
 * design's XML as text by its ID, and SaveFromXML hands an XML node to RLoadFromXMLDesignService
 * and returns the key that service reports.
 */
using System;
using System.Data;
using System.Xml;
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    internal class RCardDesignXML
    {
        public RCardDesignXML(RCardDising design)
        {
            this.Design = design;
        }

        public RCardDising Design { get; set; }

        /// <summary>
        /// Takes a provider from the shared pool rather than one from the caller. Returns an empty
        /// string when no row comes back or the value is DB null.
        /// </summary>
        public string GetXMLClobContent()
        {
            string content = string.Empty;
            string query = @"select RCARD_NET.Design_GetXML(:nDECO).GetClobVal() AS VAL from DUAL";
            var provider = REnvironment.Current.SaveProviderPool.GetProvider();
            RBaseCommand command = new RBaseCommand(query);
            command.Parameters.Add("nDECO", this.Design.ID);
            using (IDataReader dataReader = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                if (dataReader.Read())
                {
                    var value = dataReader["VAL"];
                    content = value != DBNull.Value ? value.ToString() : string.Empty;
                }
            }
            return content;
        }

        /// <summary>
        /// A non-empty Error from the service becomes an RGeneralException, so a returned key
        /// always comes from a call that reported no error.
        /// </summary>
        public decimal SaveFromXML(XmlNode node, IRSaveProvider provider)
        {
            var service = new RLoadFromXMLDesignService(node.OuterXml);
            service.Execute(provider);
            if (!string.IsNullOrEmpty(service.Error))
            {
                throw new RGeneralException(service.Error, service.ErrorParam);
            }

            return service.DECO;
        }
    }
}
