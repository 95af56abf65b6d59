/*
 * Wraps the database function OBJECT_SCHEDULE.GetConditionString: the constructor fills the two
 * input parameters, and after the service is executed Result holds the function's return value.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Schedule
{
	[RServiceName("OBJECT_SCHEDULE.GetConditionString", AutoAddErrorParam = false)]
	internal class RGetObjectConditionScheduleNameService : RExecServiceAdapter
	{
		public RGetObjectConditionScheduleNameService(String template, String value)
		{
			Template = template;
			Value = value;
		}

		[RServiceProperty("p_Template")]
		public String Template { get; set; }

		[RServiceProperty("p_Value")]
		public String Value { get; set; }

		/// <summary>
		/// The return value is read as VarChar with a size of 4000, so Result can hold at most that
		/// many characters.
		/// </summary>
		[RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.VarChar, Size = 4000)]
		public String Result { get; set; }
	}
}
