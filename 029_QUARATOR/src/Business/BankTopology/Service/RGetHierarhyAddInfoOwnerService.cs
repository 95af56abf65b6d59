namespace QUARATOR.Business.BankTopology.Service
{
    using QUARATOR.Common;
    using QUARATOR.BusinessFactory;

    /// <summary>
    /// Сервис поиска точки обслуживания вверх по иерархии, у которой задан дополнительный атрибут
    /// </summary>
    // The procedure's name is not given by the code; it follows the other topology procedures'.
    [RServiceName("PROVIDER_SERVICES.Topology_GetAddInfoOwner", AutoAddErrorParam = false)]
    internal class RGetHierarhyAddInfoOwnerService : RExecServiceAdapter
    {
        private RPointOfService objPoint;
        private string sCategorySystemName;
        private decimal? nCategoryId;
        private decimal? nResultOwnerID;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RGetHierarhyAddInfoOwnerService"/> по системному имени атрибута
        /// </summary>
        /// <param name="p_objPoint">Точка обслуживания, с которой начинается поиск</param>
        /// <param name="p_sCategorySystemName">Системное имя категории атрибута</param>
        public RGetHierarhyAddInfoOwnerService(RPointOfService p_objPoint, string p_sCategorySystemName)
        {
            objPoint = p_objPoint;
            sCategorySystemName = p_sCategorySystemName;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RGetHierarhyAddInfoOwnerService"/> по идентификатору атрибута
        /// </summary>
        /// <param name="p_objPoint">Точка обслуживания, с которой начинается поиск</param>
        /// <param name="p_nCategoryId">Идентификатор категории атрибута</param>
        public RGetHierarhyAddInfoOwnerService(RPointOfService p_objPoint, decimal p_nCategoryId)
        {
            objPoint = p_objPoint;
            nCategoryId = p_nCategoryId;
        }

        /// <summary>
        /// Идентификатор точки обслуживания
        /// </summary>
        [RServiceProperty("p_nOBID")]
        private decimal OBID
        {
            get { return objPoint.ID; }
        }

        /// <summary>
        /// Идентификатор категории атрибута
        /// </summary>
        [RServiceProperty("p_nCategoryId")]
        private decimal? CategoryId
        {
            get { return nCategoryId; }
        }

        /// <summary>
        /// Системное имя категории атрибута
        /// </summary>
        [RServiceProperty("p_sCategorySysName")]
        private string CategorySystemName
        {
            get { return sCategorySystemName; }
        }

        /// <summary>
        /// Идентификатор точки обслуживания, у которой атрибут задан
        /// </summary>
        [RServiceProperty("p_nOwnerId", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.ntfLongInt)]
        public decimal? ResultOwnerID
        {
            get { return nResultOwnerID; }
            private set { nResultOwnerID = value; }
        }
    }
}
