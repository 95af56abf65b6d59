/*
 * Adapter for the FILE_RECEIVE.Client_BackReceiveInit service. The context values it sends, OPID,
 * PHID, OFID, EMID, OWID and ODDT, are read from the script state given to the constructor at the
 * moment each property is read. The back-by-creation-operation flag is sent as a number.
 * TotalFiles and NextFileID go in and come back, and NextSeidID only comes back.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.Services
{
    [RServiceName("FILE_RECEIVE.Client_BackReceiveInit", AutoAddErrorParam = false)]
    class RClientBackReceiveFilesInitService : RExecServiceAdapter
    {
        public RClientBackReceiveFilesInitService(IScriptState ss, bool backByCreationOperation)
        {
            SS = ss;
            BackByCreationOperation = backByCreationOperation;
        }

        /// <summary>
        /// Kept out of the parameter list; the context getters dereference it, so it must be
        /// non-null when the parameters are read.
        /// </summary>
        [RNonServiceProperty]
        public IScriptState SS { get; set; }

        [RServiceProperty("p_nOPID")]
        decimal? OPID
        {
            get
            {
                return SS.OPID;
            }
        }

        [RServiceProperty("p_nPHID")]
        decimal? PHID
        {
            get
            {
                return SS.PHID;
            }
        }

        [RServiceProperty("p_nOFID")]
        decimal? OFID
        {
            get
            {
                return SS.OFID;
            }
        }

        [RServiceProperty("p_nEMID")]
        decimal? EMID
        {
            get
            {
                return SS.EMID;
            }
        }

        [RServiceProperty("p_nOWID")]
        decimal? OWID
        {
            get
            {
                return SS.OWID;
            }
        }

        [RServiceProperty("p_dtODDT")]
        DateTime? ODDT
        {
            get
            {
                return SS.ODDT;
            }
        }

        /// <summary>
        /// Input-output: the value set before the call is sent and then replaced by the one
        /// returned.
        /// </summary>
        [RServiceProperty("p_nTotalFiles", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal? TotalFiles { get; set; }

        [RServiceProperty("p_nNextFileID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal? NextFileID { get; set; }

        [RServiceProperty("p_nNextSeidID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal? NextSeidID { get; set; }

        [RNonServiceProperty]
        public bool BackByCreationOperation { get; set; }

        /// <summary>
        /// Converts the flag to a numeric parameter: true gives 1, false gives 0.
        /// </summary>
        [RServiceProperty("p_nBackByCreationOperation")]
        decimal? backByCreationOperation
        {
            get
            {
                return BackByCreationOperation ? 1 : 0;
            }
        }
    }
}
