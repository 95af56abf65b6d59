/*
 * Calls SERV.LOCAL_DATE_ABS with a date and an offset, both fixed in the constructor and sent as
 * SERVDATE and OFFGMT. The routine's Date return value is exposed as LocalDate.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Reglament.Service
{
	[RServiceName("SERV.LOCAL_DATE_ABS", AutoAddErrorParam=false)]
	internal class GetLocalDateTimeService : RExecServiceAdapter
	{
		int m_nTimeZone = 0;
		DateTime m_dtOrigin;
		DateTime m_dtLocalDate;
		
		public GetLocalDateTimeService(DateTime dtOrigin, int timeZone)
		{
			m_dtOrigin = dtOrigin;
			m_nTimeZone = timeZone;
		}
		
		[RServiceProperty("SERVDATE")]
		public DateTime OriginDate {
			get{
				return m_dtOrigin;
			}
		}
		
		[RServiceProperty("OFFGMT")]
		public int TimeZone {
			get{
				return m_nTimeZone;
			}
		}
		
		/// <summary>
		/// Only the private setter assigns LocalDate; before the call it holds default(DateTime).
		/// </summary>
		[RServiceProperty(Direction=ParameterDirection.ReturnValue, OutDbType=DbParameterType.Date)]
		public DateTime LocalDate {
			get {
				return m_dtLocalDate;
			}
			private set {
				m_dtLocalDate = value;
			}
		}
	}
}
