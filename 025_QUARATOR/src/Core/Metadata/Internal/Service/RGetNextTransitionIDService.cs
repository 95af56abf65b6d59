namespace QUARATOR.Core.Metadata.Internal.Service
{
	using System;
	using QUARATOR.Common;
	using System.Data;

	/// <summary>
	/// Сервис получения нового идентификатора перехода
	/// </summary>
	[RServiceName("TYPE_MANAGER.Transition_GetNextID", AutoAddErrorParam = false)]
	internal class RGetNextTransitionIDService : RExecServiceAdapter
	{
		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="standard">Признак стандартного перехода</param>
		public RGetNextTransitionIDService(Boolean standard)
		{
			// The procedure takes the flag as an integer, so true is sent as 1 and false as 0.
			m_nStandard = standard ? 1 : 0;
		}

		#region External sevice properties

		private int m_nStandard;
		/// <summary>
		/// Параметр сервиса m_nStandard
		/// </summary>
		[RServiceProperty("p_nStandard")]
		public int Standard
		{
			get { return m_nStandard; }
		}

		/// <summary>
		/// Параметр сервиса m_nP09TRID
		/// </summary>
		[RServiceProperty("p_nP09TRID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
		public decimal TransitionID { get; set; }

		#endregion
	}
}
