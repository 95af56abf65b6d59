/*
 * Wraps the database routine JOBUTILS.BackgroundWorker_End for a single background process id and
 * takes the error outputs from LongProcedureBase.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Activity.Core.LongProcedure.Internal.Service
{
    [RServiceName("JOBUTILS.BackgroundWorker_End", AutoAddErrorParam = false)]
    class LongProcedureEnd : LongProcedureBase
    {
        /// <summary>
        /// The id is held as decimal in C# but bound as an Int64 input.
        /// </summary>
        [RServiceProperty("p_nBackgroundProcId", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Int64)]
        public decimal Stidd { get; set; }

        public LongProcedureEnd(decimal stidd)
        {
            this.Stidd = stidd;
        }
    }
}
