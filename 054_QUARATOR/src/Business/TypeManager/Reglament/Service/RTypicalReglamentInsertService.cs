/*
 * Inserts a typical reglament through REGLAMENT.TypicalReglament_Insert. The ID and type ID inputs
 * come from the delete service, whose constructor copies them from the reglament. The remaining
 * columns are settable inputs that the caller fills before running the service. The error
 * parameter is added automatically.
 */
using System;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Reglament.Service
{
	[RServiceName("REGLAMENT.TypicalReglament_Insert", AutoAddErrorParam=true)]
	internal class RTypicalReglamentInsertService : RTypicalReglamentDeleteService
	{
		public RTypicalReglamentInsertService(RBaseTypicalReglament typicalReglament) : base(typicalReglament)
		{
		}
		
		/// <summary>
		/// Properties the caller leaves unset keep their defaults: 0 for numbers and null for
		/// strings.
		/// </summary>
		[RServiceProperty("p_nT16OPTP", Direction=ParameterDirection.Input, OutDbType=DbParameterType.Number)]
		public Decimal TypicalOperationID { get; set; }		
		[RServiceProperty("p_nT16FLAG", Direction=ParameterDirection.Input, OutDbType=DbParameterType.Integer)]
		public Int32 Flags { get; set; }
		[RServiceProperty("p_nT16REPT", Direction=ParameterDirection.Input, OutDbType=DbParameterType.Integer)]
		public Int32 RepeatPeriod { get; set; }
		[RServiceProperty("p_nT16SCDE", Direction=ParameterDirection.Input, OutDbType=DbParameterType.Integer)]
		public Int32 ApplicationStateID { get; set; }
		[RServiceProperty("p_nT16TYPE", Direction=ParameterDirection.Input, OutDbType=DbParameterType.Integer)]
		public Int32 ReglamentType { get; set; }
		[RServiceProperty("p_sT16NAME", Direction=ParameterDirection.Input, OutDbType=DbParameterType.VarChar)]
		public String Name { get; set; }
		[RServiceProperty("p_sT16SQLQ", Direction=ParameterDirection.Input, OutDbType=DbParameterType.VarChar)]
		public String SerializedParameters { get; set; }
		/// <summary>
		/// Condition names only its parameter and leaves direction and type to the attribute
		/// defaults, unlike the other inputs here.
		/// </summary>
		[RServiceProperty("p_sT16COND")]
		public String Condition { get; set; }
		[RServiceProperty("p_sT16EVEN", Direction=ParameterDirection.Input, OutDbType=DbParameterType.VarChar)]
		public String EventDescription { get; set; }
	}
}
