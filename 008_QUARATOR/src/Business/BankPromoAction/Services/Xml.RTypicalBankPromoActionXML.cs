/*
 * Moves a promo action to and from XML through the database. GetXMLClobContent calls the
 * PROMO_GetXML function for the promo's ID and returns the XML as text. SaveFromXML passes a
 * node's XML to a saving procedure through an exec adapter. It then either throws the procedure's
 * error or returns the id from the RDID output.
 */
using System;
using System.Linq;

using QUARATOR.Common;
using System.Xml;
using System.Data;
using System.Xml.Serialization;

namespace QUARATOR.Business.BankPromoAction.Services
{
    internal class RTypicalBankPromoActionXML
    {
        public RTypicalBankPromoActionXML(RTypicalBankPromoAction promo)
        {
            Promo = promo;
        }

        public RTypicalBankPromoAction Promo { get; set; }

        public string GetXMLClobContent()
        {
            string result = string.Empty;
            // GetClobVal turns the XMLType result into a CLOB so the reader can return it as plain
            // text.
            string commandText = @"select PROMO.PROMO_GetXML(:nRDID).GetClobVal() AS VAL from DUAL";
            var provider = REnvironment.Current.SaveProviderPool.GetProvider();
            RBaseCommand command = new RBaseCommand(commandText);
            command.Parameters.Add("nRDID", Promo.ID);
            // The using block disposes of the reader even if reading throws.
            using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                // Only the first row is read. With no row or a DBNull value, the result is an
                // empty string.
                if (reader.Read())
                {
                    object value;
                    value = reader["VAL"];
                    result = (value != DBNull.Value) ? value.ToString() : string.Empty;
                }
            }
            return result;
        }

        public decimal SaveFromXML(XmlNode node, IRSaveProvider provider)
        {
            // OuterXml includes the node's own element as well as its children.
            RLoadFromXMLTypicalBankPromoActionService service = new RLoadFromXMLTypicalBankPromoActionService(node.OuterXml);
            service.Execute(provider);
            // A non-empty error throws an exception built from the error text and its parameters,
            // so no id is returned in that case.
            if (!string.IsNullOrEmpty(service.Error))
                throw new RGeneralException(service.Error, service.ErrorParam);
            return service.RDID;
        }

    }

    /// <summary>
    /// Процедура создания объекта из Xml.
    /// </summary>
    [RServiceName("PROMO.PROMO_SaveFromCbXML", AutoAddErrorParam = false)]
    internal class RLoadFromXMLTypicalBankPromoActionService : RExecServiceAdapter
    {
        public RLoadFromXMLTypicalBankPromoActionService(string clobContent)
        {
            ClobContent = clobContent;
        }

        [RServiceProperty("p_sCLOB")]
        public string ClobContent { get; set; }

        /// <summary>
        /// Holds the id reported by the procedure, which SaveFromXML returns.
        /// </summary>
        [RServiceProperty("p_nRDID", OutDbType = DbParameterType.Int32, Direction = ParameterDirection.Output)]
        public decimal RDID { get; set; }

        [RServiceProperty("p_sError", OutDbType = DbParameterType.Char, Size = 32000, Direction = ParameterDirection.Output)]
        public string Error { get; set; }

        [RServiceProperty("p_sErrorParam", OutDbType = DbParameterType.Char, Size = 32000, Direction = ParameterDirection.Output)]
        public string ErrorParam { get; set; }
    }
}
