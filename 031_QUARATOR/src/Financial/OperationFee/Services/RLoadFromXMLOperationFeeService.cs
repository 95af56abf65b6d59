/*
 * Parameter carrier for "RFEE.Fee_SaveFromCbXML". The XML text goes in as p_sCLOB with an NClob
 * type, and the MFGR, Error and ErrorParam properties are declared as output parameters.
 * ROperationFeeXML.SaveFromXML treats any non-empty Error as a failure and otherwise returns MFGR.
 */
namespace QUARATOR.Financial.OperationFee.Services
{
    using System;
    using System.Data;
    using QUARATOR.Common;
    
    [QUARATOR.Common.RServiceNameAttribute("RFEE.Fee_SaveFromCbXML", AutoAddErrorParam=false)]
    internal class RLoadFromXMLOperationFeeService : QUARATOR.Common.RExecServiceAdapter
    {
        
        public RLoadFromXMLOperationFeeService(string clobContent)
        {
            this.ClobContent = clobContent;
        }
        
        /// <summary>
        /// p_sCLOB
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("p_sCLOB", OutDbType=QUARATOR.Common.DbParameterType.NClob)]
        public string ClobContent
        {
            get;
            set;
        }
        
        /// <summary>
        /// p_nMFGR
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("p_nMFGR", Direction=ParameterDirection.Output, OutDbType=QUARATOR.Common.DbParameterType.Int64)]
        public decimal MFGR
        {
            // Declared as an Int64 output, so its value is only meaningful after the service has
            // run.
            get;
            set;
        }
        
        /// <summary>
        /// p_sError
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("p_sError", Size=32000, Direction=ParameterDirection.Output, OutDbType=QUARATOR.Common.DbParameterType.NVarChar2)]
        public string Error
        {
            // Error text of up to 32000 characters. AutoAddErrorParam is false, so this and
            // ErrorParam are the error outputs this class declares.
            get;
            set;
        }
        
        /// <summary>
        /// p_sErrorParam
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("p_sErrorParam", Size=32000, Direction=ParameterDirection.Output, OutDbType=QUARATOR.Common.DbParameterType.NVarChar2)]
        public string ErrorParam
        {
            get;
            set;
        }
    }
}
