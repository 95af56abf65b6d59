/*
 * Wraps JOBUTILS.BackgroundWorker_Interrupt with one background process id as its only input;
 * error text and parameters come back through the outputs inherited from LongProcedureBase.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Activity.Core.LongProcedure.Internal.Service
{
    [RServiceName("JOBUTILS.BackgroundWorker_Interrupt", AutoAddErrorParam = false)]
    class LongProcedureInterrupt: LongProcedureBase
    {
        decimal m_Stidd;
        [RServiceProperty("p_nBackgroundProcId", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Int64)]
        public decimal Stidd
        {
            get { return m_Stidd; }
            set { m_Stidd = value; }
        }

        public LongProcedureInterrupt(decimal stidd)
            : base()
        {
            Stidd = stidd;
        }
    }
}
