namespace QUARATOR.Core.Metadata.Internal.Service
{
	using QUARATOR.Common;

	/// <summary>
	/// Сервис загрузки переходов
	/// </summary>
	[RReadCollection("TYPE_MANAGER.LoadTypeTransitions", Method = RReadMethod.Procedure)]
	internal class RTransitionsLoadService : RCollectionServiceAdapter
	{
		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="typeID">Идентификатор класса</param>
		public RTransitionsLoadService(decimal typeID)
		{
			// The type ID is fixed at construction; the property has no setter, so one instance
			// always loads the transitions of a single class.
			m_TypeID = typeID;
		}

		#region External sevice properties

		private decimal m_TypeID;
		/// <summary>
		/// Параметр сервиса m_TypeID
		/// </summary>
		[RServiceProperty("p_nTypeID")]
		public decimal TypeID
		{
			get { return m_TypeID; }
		}

		#endregion
	}
}
