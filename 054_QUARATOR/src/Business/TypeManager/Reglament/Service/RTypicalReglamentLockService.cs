/*
 * Tries to lock a typical reglament through REGLAMENT.TypicalReglament_Lock, sending its ID as
 * p_nT16PFID. The routine's integer return value lands in the private InternalResult, and IsLocked
 * turns it into a flag.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Reglament.Service
{
	[RServiceName("REGLAMENT.TypicalReglament_Lock", AutoAddErrorParam=false)]
	internal class RTypicalReglamentLockService : RExecServiceAdapter
	{
		private Decimal m_TypicalReglamentID;
		private Int32 m_Result;

		public RTypicalReglamentLockService(RBaseTypicalReglament typicalReglament) : base()
		{
			m_TypicalReglamentID = typicalReglament.ID;
		}
		
		[RServiceProperty("p_nT16PFID", Direction=ParameterDirection.Input, OutDbType=DbParameterType.Number)]
		public Decimal TypicalReglamentID
		{
			get {
				return m_TypicalReglamentID;
			}
		}
		[RServiceProperty(Direction=ParameterDirection.ReturnValue, OutDbType=DbParameterType.Integer)]
		Int32 InternalResult
		{
			get {
				return m_Result;
			}
			set {
				m_Result = value;
			}
		}
		
		/// <summary>
		/// Excluded from parameter binding. Any non-zero result, such as 1 or -1, reads as true,
		/// and 0 reads as false.
		/// </summary>
		[RNonServiceProperty]
		public Boolean IsLocked
		{
			get {
				return (InternalResult != 0);
			}
		}
	}
}
