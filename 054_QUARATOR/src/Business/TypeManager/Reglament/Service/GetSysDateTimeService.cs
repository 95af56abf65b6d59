/*
 * Binds REGLAMENT.GetSysdate, which takes no inputs, and exposes the routine's Date return value
 * as ServerDate.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Reglament.Service
{
	[RServiceName("REGLAMENT.GetSysdate", AutoAddErrorParam=false)]
	internal class GetSysDateTimeService : RExecServiceAdapter
	{
		DateTime m_dtServerDate;

		[RServiceProperty(Direction=ParameterDirection.ReturnValue, OutDbType=DbParameterType.Date)]
		public DateTime ServerDate {
			get {
				return m_dtServerDate;
			}
			private set {
				m_dtServerDate = value;
			}
		}
	}
}
