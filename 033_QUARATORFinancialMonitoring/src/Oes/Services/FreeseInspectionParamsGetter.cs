/*
 * Describes a call to OES.FreezeInspectionParams_Get: the constructor supplies the current
 * inspection date as the only input, and the other three properties are declared as Output
 * parameters for the previous inspection date and the two integer values KOL11 and KOL12.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Oes.Services
{
	[RServiceName("OES.FreezeInspectionParams_Get", AutoAddErrorParam = false)]
	public class FreeseInspectionParamsGetter: RExecServiceAdapter
	{
		/// <summary>
		/// A null date is kept as is, because the property is nullable.
		/// </summary>
		public FreeseInspectionParamsGetter(DateTime? dtCurrentInspectionDate)
		{
			CurrentInspectionDate = dtCurrentInspectionDate;
		}

		[RServiceProperty("p_dtCurrentDate")]
		private DateTime? CurrentInspectionDate { get; set; }

		[RServiceProperty("p_dtPreviousDate", Direction = System.Data.ParameterDirection.Output, 
				OutDbType = DbParameterType.DateTime)
		]
		public DateTime? PreviousInspectionDate { get; set; }

		[RServiceProperty("p_nKOL11", Direction = System.Data.ParameterDirection.Output,
				OutDbType = DbParameterType.Int32)
		]
		public int KOL11 { get; set; }

		[RServiceProperty("p_nKOL12", Direction = System.Data.ParameterDirection.Output,
				OutDbType = DbParameterType.Int32)
		]
		public int KOL12 { get; set; }
	}
}
