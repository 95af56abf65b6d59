/*
 * Holds points of service read by the topology procedure and keyed by the J07OBID column. Its
 * filters come in two layers. Public properties marked as non-service hold whole objects: provider
 * service, country, region, area, city, settlement and currency. Private properties marked as
 * service parameters reduce each of those objects to a plain value, using 0 or an empty string
 * when the object is not set, so the public filters must be set before the parameters are read.
 * FindPointByCode searches the items already held. GetProviderAgentsCollectionBySystemName builds
 * a collection that reads through an agents service adapter instead.
 */
namespace QUARATOR.Business.BankTopology
{
    using System.Collections.Generic;
    using System.Linq;
    using QUARATOR.Common;
    using QUARATOR.External_System;

    /// <summary>
    /// Коллекция объектов типа RPointOfService.
    /// </summary>
    [RReadCollection("PROVIDER_SERVICES.Topology_GetTopology", ColID = "J07OBID", AutoAddErrorParam = false, Method = RReadMethod.Execute)]
    public class RPointOfServiceCollection : RObjectCollection<RPointOfService>
    {
        /// <summary>
        /// Значение свойства <see cref="SystemName" />.
        /// </summary>
        private string sSystemName;

        /// <summary>
        /// Значение свойства <see cref="NetworkType" />.
        /// </summary>
        private EnumTopologyType enumNetworkType = EnumTopologyType.Undefined;

        /// <summary>
        /// Значение свойства <see cref="ProviderService" />.
        /// </summary>
        private RAnyService objProviderService;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RPointOfServiceCollection" />.
        /// </summary>
        public RPointOfServiceCollection()
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RPointOfServiceCollection" />.
        /// </summary>
        /// <param name="coll">Содержимое коллекции.</param>
        public RPointOfServiceCollection(IEnumerable<RPointOfService> coll)
            :base(coll)
        {
        }

        /// <summary>
        /// Имя внешней системы.
        /// </summary>
        [RServiceProperty("p_sSYSN")]
        public string SystemName
        {
            // Returns null until it is set; unlike the derived parameters below, no default is put
            // in its place.
            get
            {
                return sSystemName;
            }

            set
            {
                sSystemName = value;
            }
        }

        /// <summary>
        /// Тип топологии.
        /// </summary>
        [RServiceProperty("p_nTopologyType")]
        private int TopologyType
        {
            // Turns the enum into the integer parameter; with nothing set it sends the integer of
            // EnumTopologyType.Undefined.
            get
            {
                return (int)NetworkType;
            }

            // The cast has no range check, so an integer with no matching member is stored as it
            // is.
            set
            {
                NetworkType = (EnumTopologyType)value;
            }
        }

        /// <summary>
        /// Тип топологии.
        /// </summary>
        [RNonServiceProperty]
        public EnumTopologyType NetworkType
        {
            get
            {
                return enumNetworkType;
            }

            set
            {
                enumNetworkType = value;
            }
        }

        /// <summary>
        /// Kept as an object and left out of the parameter list; ServiceID below turns it into the
        /// parameter value.
        /// </summary>
        [RNonServiceProperty]
        public RAnyService ProviderService
        {
            get
            {
                return objProviderService;
            }

            set
            {
                objProviderService = value;
            }
        }

        /// <summary>
        /// Read-only, so it only feeds the procedure; 0 stands for no provider service.
        /// </summary>
        [RServiceProperty("p_nServiceID")]
        private decimal ServiceID
        {
            get
            {
                if (ProviderService != null)
                {
                    return ProviderService.ID;
                }

                return 0;
            }
        }

        /// <summary>
        /// Sends the country's RefValue, not its ID; 0 means no country filter.
        /// </summary>
        [RServiceProperty("p_nCNTR")]
        private decimal CNTR
        {
            get
            {
                if (Country != null)
                {
                    return Country.RefValue.Value;
                }

                return 0;
            }
        }

        [RNonServiceProperty]
        public RProviderAnaliticalIndicationValue Country { get; set; }

        /// <summary>
        /// Region, Area, City and PopulationAggregate share one type, and each is reduced to its
        /// Name; a filter that is not set sends an empty string, not null.
        /// </summary>
        [RServiceProperty("p_sRGNM")]
        private string RGNM
        {
            get
            {
                if (Region != null)
                {
                    return Region.Name;
                }

                return string.Empty;
            }
        }

        [RNonServiceProperty]
        public RPopulationAggregate Region { get; set; }

        [RServiceProperty("p_sAREA")]
        private string AREA
        {
            get
            {
                if (Area != null)
                {
                    return Area.Name;
                }

                return string.Empty;
            }
        }

        [RNonServiceProperty]
        public RPopulationAggregate Area { get; set; }

        [RServiceProperty("p_sSITY")]
        private string CITY
        {
            get
            {
                if (City != null)
                {
                    return City.Name;
                }

                return string.Empty;
            }
        }

        [RNonServiceProperty]
        public RPopulationAggregate City { get; set; }

        [RServiceProperty("p_sPNNM")]
        private string PNNM
        {
            get
            {
                if (PopulationAggregate != null)
                {
                    return PopulationAggregate.Name;
                }

                return string.Empty;
            }
        }

        [RNonServiceProperty]
        public RPopulationAggregate PopulationAggregate { get; set; }

        /// <summary>
        /// Both indicator parameters come from Currency: this one from the name of its analytical
        /// indication, the next from its value. With no currency, both send empty strings.
        /// </summary>
        [RServiceProperty("p_ServiceIndicatorName")]
        private string ServiceIndicatorName
        {
            get
            {
                if (Currency != null)
                {
                    return Currency.ProviderAnaliticalIndication.Name;
                }

                return string.Empty;
            }
        }

        [RServiceProperty("p_ServiceIndicatorValue")]
        private string ServiceIndicatorValue
        {
            get
            {
                if (Currency != null)
                {
                    return Currency.Value;
                }

                return string.Empty;
            }
        }

        [RNonServiceProperty]
        public RProviderAnaliticalIndicationValue Currency { get; set; }

        /// <summary>
        /// Возвращает объект по коду
        /// </summary>
        /// <param name="p_sCode">код</param>
        /// <returns>объект</returns>
        public RPointOfService FindPointByCode(string p_sCode)
        {
            // The == on strings is ordinal and case-sensitive, so "ab" does not match "AB". Among
            // duplicate codes the first one held wins, and null is returned when none match.
            // Reading Code goes through CheckLoad on each point it visits.
            return this.FirstOrDefault(p => p.Code == p_sCode);
           
        }

        /// <summary>
        /// Загружает коллекцию точек обслуживания системы p_systemName, которые обслуживают маршруты pipe line по видам платежа 
        /// </summary>
        /// <param name="p_systemName">система</param>
        /// <param name="agentFalg">вид загрузки агентов</param>
        /// <returns>коллекция точек обслуживания</returns>
        public static RPointOfServiceCollection GetProviderAgentsCollectionBySystemName(string p_systemName, Service.KindOfLoadAgentType agentFalg)
        {
            Service.RGetProviderAgentsBySystemNameService lc_objService;
            RPointOfServiceCollection lc_objCollection = null;

            using (IRSaveProvider lc_objSP = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // The service carries both the system name and the kind of agent loading that
                // select the rows.
                lc_objService = new BankTopology.Service.RGetProviderAgentsBySystemNameService(p_systemName, agentFalg);
                lc_objCollection = new RPointOfServiceCollection();
                // Setting Adapter before Load makes this collection read through the agents
                // service rather than the procedure named on the class.
                lc_objCollection.Adapter = lc_objService;
                lc_objCollection.Load();
            }

            // A new collection is built on every call; nothing is cached between calls.
            return lc_objCollection;
        }
    }
}
