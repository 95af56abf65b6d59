/*
 * Range counterpart of the design XML save call. It sends the XML as p_sCLOB to
 * RCARD_NET.CardRange_SaveFromClobXML and gets back the range key as p_nIBRC, with error text in
 * two output strings. It also declares three context parameters, p_nEMID, p_nPHID and p_nOPID,
 * which the design call does not.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    [RServiceName("RCARD_NET.CardRange_SaveFromClobXML", AutoAddErrorParam = false)]
    [RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    internal class RLoadFromXMLRangeService : RExecServiceAdapter
    {
        public RLoadFromXMLRangeService(string clobContent) : base()
        {
            this.ClobContent = clobContent;
        }

        [RServiceProperty("p_sCLOB")]
        public string ClobContent { get; set; }

        [RServiceProperty("p_nIBRC", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal IBRC { get; set; }

        /// <summary>
        /// Checked by RCardRangeXML.SaveFromXML after Execute.
        /// </summary>
        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Char, Size = 32000)]
        public string Error { get; set; }

        [RServiceProperty("p_sErrorParam", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Char, Size = 32000)]
        public string ErrorParam { get; set; }
    }
}
