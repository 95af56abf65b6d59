namespace QUARATOR.Core.Metadata.Internal.Service
{
	using QUARATOR.Common;

	/// <summary>
	/// Сервис загрузки перехода
	/// </summary>
	[RReadCollection("TYPE_MANAGER.Transition_Load", Method = RReadMethod.Procedure)]
	internal class RTransitionLoadService : RCollectionServiceAdapter
	{
		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="transitionID">Идентификатор перехода</param>
		/// <param name="coerceTypeDeclarationID">Идентификатор типа, к которому обязательно приведение</param>
		public RTransitionLoadService(decimal transitionID, decimal coerceTypeDeclarationID)
		{
			// Both IDs are fixed here and exposed read-only to the procedure call.
			m_TransitionID = transitionID;
			m_TypeDeclarationID = coerceTypeDeclarationID;
		}

		#region External sevice properties

		private decimal m_TransitionID;
		/// <summary>
		/// Параметр сервиса m_TransitionID
		/// </summary>
		[RServiceProperty("p_nTransitionID")]
		public decimal TransitionID
		{
			get { return m_TransitionID; }
		}

		private decimal m_TypeDeclarationID;
		/// <summary>
		/// Параметр сервиса m_TypeDeclarationID
		/// </summary>
		[RServiceProperty("p_nTypeID")]
		public decimal TypeDeclarationID
		{
			get { return m_TypeDeclarationID; }
		}

		#endregion
	}
}
