namespace QUARATOR.Business.BankTopology.Service
{
    using QUARATOR.Common;
    using QUARATOR.BusinessFactory;

    /// <summary>
    /// Получает агента по коду точки обслуживания и имени системы
    /// </summary>
    // The procedure's name is not given by the code; it follows the point-by-code procedure's.
    [RServiceName("PROVIDER_SERVICES.Topology_GetAgentByPointCode", AutoAddErrorParam = false)]
    internal class RGetAgentPointOfServiceByCodeAndSystemNameService : RExecServiceAdapter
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
        /// Создает экземпляр объекта <see cref="RGetAgentPointOfServiceByCodeAndSystemNameService"/>
        /// </summary>
        /// <param name="p_sCODE">код подразделения</param>
        /// <param name="p_objSystemName">стандарт-значение системы от которой ищем подразделение</param>
        public RGetAgentPointOfServiceByCodeAndSystemNameService(string p_sCODE, QUARATOR.Collection.RStandardCollectionItem p_objSystemName)
        {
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
                return SystemName.StringID; 
            }
        }

        /// <summary>
        /// Идентификатор агента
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
        /// Получает агента (точку обслуживания верхнего уровня)
        /// </summary>
        [RNonServiceProperty]
        public RPointOfService Agent
        {
            get
            {
                if (this.PointId == null)
                {
                    return null;
                }

                return (RBusinessObjectFactory.Current.GetObject(this.PointId.Value,
                    typeof(RPointOfService)) as RPointOfService);
            }
        }
    }
}
