namespace QUARATOR.Business.BankTopology.Service
{
    using QUARATOR.Common;
    using QUARATOR.BusinessFactory;

    /// <summary>
    /// Получает точку обслуживания по коду и имени системы
    /// </summary>
    [RServiceName("PROVIDER_SERVICES.Topology_GetPointByCode", AutoAddErrorParam = false)]
    internal class RGetPointOfServiceByCodeAndSystemNameService : RExecServiceAdapter
    {
        /// <summary>
        /// Значение свойства <see cref="SystemName" />.
        /// </summary>
        private QUARATOR.Collection.RStandardCollectionItem objSystemName;

        /// <summary>
        /// Значение свойства <see cref="PointCode" />.
        /// </summary>
        private string sCode;

        /// <summary>
        /// Значение свойства <see cref="PointId" />.
        /// </summary>
        private decimal? nPointId;

        /// <summary>
        /// Создает экземпляр объекта <see cref="RGetPointOfServiceByCodeAndSystemNameService"/>
        /// </summary>
        /// <param name="p_sCODE">код подразделения</param>
        /// <param name="p_objSystemName">стандарт-значение системы от которой ищем подразделение</param>
        public RGetPointOfServiceByCodeAndSystemNameService(string p_sCODE, QUARATOR.Collection.RStandardCollectionItem p_objSystemName)
        {
            // Neither argument is checked; a null system value makes SYSN throw when the
            // parameters are read.
            SystemName = p_objSystemName;
            PointCode = p_sCODE;
        }

        /// <summary>
        /// Стандарт-значение системы
        /// </summary>
        [RNonServiceProperty]
        public QUARATOR.Collection.RStandardCollectionItem SystemName
        {
            get
            {
                return objSystemName;
            }

            private set
            {
                objSystemName = value;
            }
        }

        /// <summary>
        /// Код точки обслуживания
        /// </summary>
        [RServiceProperty("p_sCODE")]
        public string PointCode
        {
            get
            {
                return sCode;
            }

            private set
            {
                sCode = value;
            }
        }

        /// <summary>
        /// Идентификатор системы, из которой приходит отделение
        /// </summary>
        [RServiceProperty("p_sSYSN")]
        private string SYSN
        {
            get 
            { 
                // The system is sent to the procedure by its StringID, not by its numeric ID.
                return SystemName.StringID; 
            }
        }

        /// <summary>
        /// Идентификатор точки обслуживания
        /// </summary>
        [RServiceProperty("p_nOBID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.ntfLongInt)]
        private decimal? PointId
        {
            get
            {
                return this.nPointId;
            }

            set
            {
                this.nPointId = value;
            }
        }

        /// <summary>
        /// Получает объект точки обслуживания
        /// </summary>
        [RNonServiceProperty]
        public RPointOfService PointOfService
        {
            get
            {
                if (this.PointId == null)
                {
                    return null;
                }

                // The point is built through the factory from the returned ID and typed as
                // RPointOfService; the result is null if the factory returns another type.
                return (RBusinessObjectFactory.Current.GetObject(this.PointId.Value,
                    typeof(RPointOfService)) as RPointOfService);
            }
        }
    }
}
