/*
 * Call description for RCARD_NET.Design_SaveFromClobXML. The XML text goes in as p_sCLOB; the
 * resulting design key, error text and error parameters come back as output parameters.
 */
using System;
using QUARATOR.Common;
using System.Data;


namespace QUARATOR.Card.Model.Implementation
{
    [RServiceName("RCARD_NET.Design_SaveFromClobXML", AutoAddErrorParam = false)]
    internal class RLoadFromXMLDesignService : RExecServiceAdapter
    {
        public RLoadFromXMLDesignService(string clobContent) : base()
        {
            this.ClobContent = clobContent;
        }

        [RServiceProperty("p_sCLOB")]
        public string ClobContent { get; set; }

        [RServiceProperty("p_nDECO", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal DECO { get; set; }

        /// <summary>
        /// Read by RCardDesignXML.SaveFromXML after Execute, where a non-empty value is turned into
        /// an exception.
        /// </summary>
        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Char, Size = 32000)]
        public string Error { get; set; }

        [RServiceProperty("p_sErrorParam", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Char, Size = 32000)]
        public string ErrorParam { get; set; }
    }
}
