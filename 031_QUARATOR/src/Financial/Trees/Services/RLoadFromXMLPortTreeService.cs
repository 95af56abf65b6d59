/*
 * Parameter binding for RFEE.PortTree_CbSave: the port tree XML goes in as the CLOB p_sCLOB, and
 * the procedure returns the tree's SBCD key plus an error text and error parameter. Automatic
 * error parameters are off; both error outputs are declared here instead, each with a
 * 32000-character buffer.
 */
using System;

using QUARATOR.Apps.RSA.Financial;
using QUARATOR.Common;
 
using QUARATOR.Financial;

namespace QUARATOR.Financial.Trees.Services
{
    [RServiceName("RFEE.PortTree_CbSave", AutoAddErrorParam = false)]
	class RLoadFromXMLPortTreeService : RExecServiceAdapter
    {
        public RLoadFromXMLPortTreeService(string clobContent)
        {
            ClobContent = clobContent;
        }

        [RServiceProperty("p_sCLOB", OutDbType = DbParameterType.Clob)]
        public string ClobContent { get; set; }

        [RServiceProperty("p_nSBCD", Direction = System.Data.ParameterDirection.Output, OutDbType=DbParameterType.Integer)]
        public decimal SBCD { get; set; }

        [RServiceProperty("p_sError",  Direction = System.Data.ParameterDirection.Output, OutDbType=DbParameterType.String, Size=32000)]
		public string Error { get; set; }

        [RServiceProperty("p_sErrorParam", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 32000)]
        public string ErrorParam { get; set; }

    }
}
