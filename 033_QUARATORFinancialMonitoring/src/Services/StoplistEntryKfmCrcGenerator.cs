/*
 * Describes a call to TERROR_PCKG.GenerateCRCForKFMStoplist with an entry identifier and a state,
 * which is sent as Int16.
 */
using System;
using QUARATOR.Common; 
 
namespace QUARATOR.FinancialMonitoring.Services
{
	[RServiceName("TERROR_PCKG.GenerateCRCForKFMStoplist", AutoAddErrorParam= false)]
	public class StoplistEntryKfmCrcGenerator : RExecServiceAdapter
	{
		[RServiceProperty("p_nOBID")]
		public decimal StoplistEntryID { get; set; }
		[RServiceProperty("p_nSTAT")]
		private Int16 StoplistEntryStateID { get; set; }
		
		[RNonServiceProperty]
		public StoplistSubjectState StoplistEntryState 
		{ 
			get { return (StoplistSubjectState) StoplistEntryStateID; }
			// The state is exposed as StoplistSubjectState and cast to and from Int16.
			set { StoplistEntryStateID = (Int16) value; }
		}
	}
}
