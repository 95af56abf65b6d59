namespace QUARATOR.Core.Metadata.Internal.Service
{
	using System;
	using QUARATOR.Common;
	using System.Data;

	/// <summary>
	/// Сервис удаления перехода
	/// </summary>
	[RServiceName("TYPE_MANAGER.Transition_Delete", AutoAddErrorParam = false)]
	internal class RTransitionDeleteService : RErrorExecBaseService
	{
		#region External sevice properties

		/// <summary>
		/// Параметр сервиса m_nP09TRID
		/// </summary>
		[RServiceProperty("p_nP09TRID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public decimal TransitionID { get; set; }

		#endregion
	}
}
