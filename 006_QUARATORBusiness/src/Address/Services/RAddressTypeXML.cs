/*
 * Moves address types to and from XML text. Export runs a select on ADRESS.AddressType_GetXML for
 * the wrapped address type's ID and returns the text as a string. Import passes a node's XML to
 * the service class below, whose properties are bound to the parameters of the save procedure. The
 * procedure hands back the saved ID or an error text with its parameter, and an error becomes an
 * RGeneralException.
 */
namespace QUARATOR.Business.Address.Services
{
    using System;
    using System.Linq;
    using System.Xml;
    using QUARATOR.Common;
    using QUARATOR.Core;

    class RAddressTypeXML
    {
        public RAddressTypeXML(RAddressType addressType)
        {
            AddressType = addressType;
        }

        public RAddressType AddressType
        { get; set; }

        public string GetXMLClobContent()
        {
            string result = string.Empty;
            string runQuery = "select ADRESS.AddressType_GetXML(:nOBID).GetClobVal() AS VAL from DUAL";

            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();

            RBaseCommand command = new RBaseCommand(runQuery);
            command.Parameters.Add("nOBID", AddressType.ID);
            
            using (System.Data.IDataReader rdr = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                // Only the first row is read; no row, or a database null in VAL, yields an empty
                // string.
                if (rdr.Read())
                {
                    object val = rdr["VAL"];
                    result = (val != DBNull.Value) ? val.ToString() : string.Empty;
                }
            }

            return result;
        }

        public decimal SaveFromXML(XmlNode node, IRSaveProvider provider)
        {          
            // Unlike the export, this runs on the caller's provider rather than one from the pool,
            // and OuterXml passes the node including its own tag.
            RLoadFromXMLAddressTypeService ser = new RLoadFromXMLAddressTypeService(node.OuterXml);
            ser.Execute(provider);

            // A non-empty Error output means the save failed; it is raised together with
            // ErrorParam, so OBID is returned only on success.
            if (!string.IsNullOrEmpty(ser.Error))
            {
                throw new RGeneralException(ser.Error, ser.ErrorParam);
            }

            decimal curID = ser.OBID;

            return curID;
        }

    }

    /// <summary>
    /// Each property is bound to a parameter of the named procedure: the XML text goes in, and the
    /// saved ID, the error text and its parameter come back as outputs.
    /// </summary>
    [RServiceName("ADRESS.AddressType_SaveFromCbXML", AutoAddErrorParam = false)]
    class RLoadFromXMLAddressTypeService : RExecServiceAdapter
    {
        public RLoadFromXMLAddressTypeService(string clobContent)
        {
            ClobContent = clobContent;
        }

        [RServiceProperty("p_sCLOB")]
        public string ClobContent
    	{ get; set; }

        [RServiceProperty("p_nOBID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VDECIMAL)]
        public decimal OBID
    	{ get; set; }

        [RServiceProperty("p_sError", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VCHAR, Size=32000)]
        public string Error
    	{ get; set; }

        [RServiceProperty("p_sErrorParam", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VCHAR, Size=32000)]
        public string ErrorParam
    	{ get; set; }
    }
}
