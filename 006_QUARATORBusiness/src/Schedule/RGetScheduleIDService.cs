/*
 * Wraps the parameterless database function OBJECT_SCHEDULE.GetScheduleId, whose value is
 * available in Result once the service is executed.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Schedule
{
	[RServiceName("OBJECT_SCHEDULE.GetScheduleId", AutoAddErrorParam = false)]
	internal class RGetScheduleIDService : RExecServiceAdapter
	{
		public RGetScheduleIDService()
		{
		}

		/// <summary>
		/// The database returns Int32, which is stored in a Decimal property.
		/// </summary>
		[RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Int32)]
		public Decimal Result { get; set; }
	}
}
