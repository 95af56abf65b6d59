/*
 * Parameter binding for RFEE.RequestTree_CbSave: the credit request tree XML goes in as the CLOB
 * p_sCLOB, and the procedure returns the tree id in p_nTRGR plus an error text and error
 * parameter. Automatic error parameters are off; both error outputs are declared here instead,
 * each with a 32000-character buffer.
 */
using System;
 

using QUARATOR.Apps.RSA.Financial;
using QUARATOR.Common;
 
using QUARATOR.Financial;

namespace QUARATOR.Financial.Trees.Services
{
    [RServiceName("RFEE.RequestTree_CbSave", AutoAddErrorParam = false)]
	class RLoadFromXMLRCreditRequestTreeService : RExecServiceAdapter
    {
        public RLoadFromXMLRCreditRequestTreeService(string clobContent)
        {
            ClobContent = clobContent;
        }

        [RServiceProperty("p_sCLOB", OutDbType = DbParameterType.Clob)]
        public string ClobContent { get; set; }

        [RServiceProperty("p_nTRGR", Direction = System.Data.ParameterDirection.Output, OutDbType=DbParameterType.Integer)]
        public decimal TRGR { get; set; }

        [RServiceProperty("p_sError",  Direction = System.Data.ParameterDirection.Output, OutDbType=DbParameterType.String, Size=32000)]
		public string Error { get; set; }

        [RServiceProperty("p_sErrorParam", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 32000)]
        public string ErrorParam { get; set; }
    }
}
