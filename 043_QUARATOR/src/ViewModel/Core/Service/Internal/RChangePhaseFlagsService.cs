/*
 * Describes a call to RMON.SetPhaseFlag, which sets a single bit of a phase's flag value for the
 * phase identified by operation id and PHID. The constructor sets all four inputs. The resulting
 * flag value is declared as a Decimal output in NewN04FlagValue.
 */
using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.ViewModel.Core.Service.Internal
{
    [RServiceName("RMON.SetPhaseFlag", AutoAddErrorParam = false)]
    internal class RChangePhaseFlagsService : RExecServiceAdapter
    {
        public RChangePhaseFlagsService(long opid, int phid, int bitNumber, bool bitValue) : base ()
        {
            OperationID = opid;
            PHID = phid;
            BitNumber = bitNumber;
            // The bit value is sent as an Int32, so true becomes 1 and false becomes 0.
            BitValue = bitValue ? 1 : 0;
        }
        
        /// <summary>
        /// Here the operation id is a long sent as Int64, while the other services in this
        /// namespace pass it as Decimal.
        /// </summary>
        [RServiceProperty("p_nOPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int64)]
        public long OperationID 
        {
            get;
            set;
        }

        [RServiceProperty("p_nPHID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int32)]
        public int PHID 
        {
            get; 
            set; 
        }

        [RServiceProperty("p_nBitNumber", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int32)]
        public int BitNumber
        {
            get;
            set;
        }

        [RServiceProperty("p_nValue", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int32)]
        public int BitValue
        {
            get;
            set;
        }

        [RServiceProperty("p_nNewFLAG", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public decimal NewN04FlagValue
        {
            get;
            set;
        }
    }
}
