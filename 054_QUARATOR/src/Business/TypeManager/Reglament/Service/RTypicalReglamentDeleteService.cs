/*
 * Runs REGLAMENT.TypicalReglament_Delete for a typical reglament, with the automatic error
 * parameter turned on. The reglament's ID and type ID are copied at construction and sent as
 * p_nT16PFID and p_nT16OBTP, so later changes to the object do not reach the call. The insert and
 * update services derive from this class to reuse these two inputs.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Reglament.Service
{
	[RServiceName("REGLAMENT.TypicalReglament_Delete", AutoAddErrorParam=true)]
	internal class RTypicalReglamentDeleteService : RExecServiceAdapter
	{
		
		private Decimal m_TypicalReglamentID;
		private Decimal m_TypicalReglamentTypeID;

		public RTypicalReglamentDeleteService(RBaseTypicalReglament typicalReglament) : base()
		{
			m_TypicalReglamentID = typicalReglament.ID;
			m_TypicalReglamentTypeID = typicalReglament.TypeID;
		}
		
		[RServiceProperty("p_nT16PFID", Direction=ParameterDirection.Input, OutDbType=DbParameterType.Number)]
		public Decimal TypicalReglamentID
		{
			get {
				return m_TypicalReglamentID;
			}
		}
		[RServiceProperty("p_nT16OBTP", Direction=ParameterDirection.Input, OutDbType=DbParameterType.Number)]
		public Decimal TypicalReglamentTypeID
		{
			get {
				return m_TypicalReglamentTypeID;
			}
		}
	}
}
