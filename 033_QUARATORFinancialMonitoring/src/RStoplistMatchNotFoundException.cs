/*
 * Exception built on RGeneralException with the kind "TEXT". One constructor reports that the
 * record with a given ID was not found. The other reports that no record matched the given
 * parameters.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.DB.Metadata;

namespace QUARATOR.FinancialMonitoring
{
	public class RStoplistMatchNotFoundException : RGeneralException
    {
        public RStoplistMatchNotFoundException(decimal nID) : base("TEXT", String.Format("Запись c ИД={0} не найдена", nID))
        { }

        public RStoplistMatchNotFoundException() : base("TEXT", "По указанным параметрам запись не найдена")
        { }
    }
}
