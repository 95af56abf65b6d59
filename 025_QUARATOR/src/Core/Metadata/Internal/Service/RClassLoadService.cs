namespace QUARATOR.Core.Metadata.Internal.Service
{
    using System;
    using QUARATOR.Common;

    /// <summary>
    /// Сервис загрузки класса
    /// </summary>
    [RReadCollection("TYPE_MANAGER.LoadClass", Method = RReadMethod.Procedure) ]
    internal class RClassLoadService : RCollectionServiceAdapter
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="typeID"></param>
        public RClassLoadService(Int64 typeID)
        {
            // Unlike the other load services, TypeID has a public setter, so it can be changed
            // after construction and before the call.
            TypeID = typeID;
        }

        /// <summary>
        /// Параметр сервиса TypeID
        /// </summary>
        [RServiceProperty("p_nTypeID")]
        public Int64 TypeID { get; set; }
    }
    /// <summary>
    /// Runs a check procedure that takes no parameters and has no outputs declared here.
    /// </summary>
    [RServiceName("TYPE_MANAGER.VerifyD06", AutoAddErrorParam = false)]
    internal class RVerifyD06Service : RExecServiceAdapter
    {
        public RVerifyD06Service()
        {
        }
    }
    [RReadCollection("TYPE_MANAGER.LoadExternalSystems", Method = RReadMethod.Procedure)]
    internal class RTypeExternalSystemsLoadService : RCollectionServiceAdapter
    {
		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="typeID">Идентификатор класса</param>
		public RTypeExternalSystemsLoadService(Decimal typeID)
		{
			// Fixed at construction; the property is read-only and passed to the procedure as
			// p_nTypeID.
			m_TypeID = typeID;
		}
	
		#region External sevice properties
		
		private Decimal m_TypeID;
		/// <summary>
		/// Параметр сервиса m_TypeID
		/// </summary>
		[RServiceProperty("p_nTypeID")]
		public Decimal TypeID
		{
			get { return m_TypeID; }
		}
	
		#endregion
	}
}
