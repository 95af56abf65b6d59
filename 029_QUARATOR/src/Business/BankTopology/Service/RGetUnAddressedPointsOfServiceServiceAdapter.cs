using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.External_System;
using QUARATOR.Base;
using QUARATOR.Business.External_System.Service;

namespace QUARATOR.Business.BankTopology.Service
{
    /// <summary>
    /// Adaptador abstracto extendido donde se parametrizan todos los datos de la topologia a considerar.
    /// <para>1) Servicio a consultar</para>
    /// <para>2) Indicador (Moneda) y su valor</para>
    /// <para>3) Pais, Region, Area, Ciudad y Punto de Servicio</para>
    /// <para>Este abstracto se extiende en los querys tanto a addressedProvider como unaddressedProvider</para>    
    /// </summary>    
    public abstract class RGetUnAddressedPointsOfServiceServiceAdapter : RGetUnAddressedServiceAdapter
    {
        /// <summary>
        /// Shared filter state; every derived adapter decides which of these values it binds and
        /// under which parameter names.
        /// </summary>
        private RAnyService service;

        private RProviderAnaliticalIndicationValue currency;

        /// <summary>
        /// Adaptador abstracto extendido donde se parametrizan todos los datos de la topologia a considerar
        /// </summary>
        /// <param name="providerSystemName">El sistema externo con el cual interactuara</param>
        public RGetUnAddressedPointsOfServiceServiceAdapter(string providerSystemName)
            : base(providerSystemName) 
        {
        }

        [RNonServiceProperty]
        public RAnyService Service
        {
            get { return this.service; }
            set { this.service = value; }
        }

        [RNonServiceProperty]
        public RProviderAnaliticalIndicationValue Currency
        {
            get { return currency; }
            set { currency = value; }
        }

        /// <summary>
        /// Assigns the whole filter at once. Any argument left null is sent by the derived adapters
        /// as 0 or an empty string, except country, which they read without a null check.
        /// </summary>
        public void SetParameters(RAnyService service,
                                    RProviderAnaliticalIndicationValue currency,
                                    RProviderAnaliticalIndicationValue country, 
                                    RPopulationAggregate region, 
                                    RPopulationAggregate area, 
                                    RPopulationAggregate city, 
                                    RPopulationAggregate point)
        {
            this.Service = service;
            this.Currency = currency;
            // Country, Region, Area, City and Point are declared in the base adapter; this class
            // only assigns them.
            this.Country = country;
            this.Region = region;
            this.Area = area;
            this.City = city;
            this.Point = point;
        }
    }
}
