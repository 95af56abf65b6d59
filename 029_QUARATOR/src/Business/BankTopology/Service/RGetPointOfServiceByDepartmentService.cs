/*
 * Looks up the point of service for a department and a provider service. The constructor keeps
 * both objects. The private service properties send the department's ID, its status as a decimal
 * and the service ID as inputs, and Execute fills the output point ID. PointOfService then turns
 * that ID into an object through the business object factory, or returns null when no ID came
 * back.
 */
namespace QUARATOR.Business.BankTopology.Service
{
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Utility;
    using QUARATOR.BusinessFactory;

    /// <summary>
    /// Сервис получения точки обслуживания по отделению
    /// </summary>
    [RServiceName("PROVIDER_SERVICES.Topology_GetPoint")]
    internal class RGetPointOfServiceByDepartmentService : RExecServiceAdapter
    {
        private IDepartment objDepartment;
        private QUARATOR.External_System.RAnyService objService;
        private decimal? nPointId;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RGetPointOfServiceByDepartmentService"/>
        /// </summary>
        /// <param name="p_objDepartment">Объект отделения</param>
        /// <param name="p_objProviderService">Услуга провайдера</param>
        public RGetPointOfServiceByDepartmentService(IDepartment p_objDepartment, QUARATOR.External_System.RAnyService p_objProviderService)
        {
            // Neither argument is checked here; a null one fails only when its parameter is read.
            objDepartment = p_objDepartment;
            objService = p_objProviderService;
        }

        /// <summary>
        /// Идентификатор отделения
        /// </summary>
        [RServiceProperty("p_nOWID")]
        private decimal OWID
        {
            get { return objDepartment.ID; }
        }

        /// <summary>
        /// Тип отделения
        /// </summary>
        [RServiceProperty("p_nOWST")]
        private decimal OWST
        {
            // The department's Status enum is cast to decimal and sent as the owner type.
            get { return (decimal)objDepartment.Status; }
        }

        [RServiceProperty("p_nServiceId")]
        private decimal ProviderServiceId
        {
            get { return objService.ID; }
        }

        /// <summary>
        /// Filled by Execute; it stays null before the call.
        /// </summary>
        [RServiceProperty("p_nPointId", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.ntfLongInt)]
        private decimal? PointId
        {
            get { return this.nPointId; }
            set { this.nPointId = value; }
        }

        /// <summary>
        /// Получает объект точки обслуживания
        /// </summary>
        [RNonServiceProperty]
        public RPointOfService PointOfService
        {
            get
            {
                // Null means the call has not run or found no point, so no object is fetched.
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
