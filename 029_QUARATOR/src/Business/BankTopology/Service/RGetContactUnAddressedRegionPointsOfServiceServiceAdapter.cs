/*
 * Supplies the inputs for the region-points read of a service and currency within one country.
 * Service, Currency and Country come from the base class, usually set through its SetParameters.
 * The region, area, city and point names are always sent as empty strings, whatever was set. The
 * Unistream region adapter uses the same procedure and parameter names but sends the real names.
 */
using QUARATOR.External_System;
using QUARATOR.Common;
using QUARATOR.Base;
using QUARATOR.AddressBook;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Security;
using QUARATOR.ContactManager;
using QUARATOR.Business.BankTopology.Service;

namespace QUARATOR.Business.BankTopology.Service
{    
    /// <summary>
    /// Adaptador de consulta de la topologia para datos de Identificacion del Cliente
    /// <para>Lee desde la base de datos los siguientes puntos de servicio:</para>
    /// <para>1) El punto de servicio asociado al Indicador (moneda) y su valor</para>
    /// </summary>  
    [RReadCollection("UNISTREAM_ONLINE.GetUnAddressedRegionPointsCRS", AutoAddErrorParam = false, Method = RReadMethod.Bank)]
    public class RGetContactUnAddressedRegionPointsOfServiceServiceAdapter : RGetUnAddressedPointsOfServiceServiceAdapter
    {
        public RGetContactUnAddressedRegionPointsOfServiceServiceAdapter(string providerSystemName)
            : base(providerSystemName) 
        {
        }

        [RServiceProperty("p_ServiceID")]
        private decimal ServiceID
        {
            get { return this.Service == null ? 0 : this.Service.ID; }
        }

        [RServiceProperty("p_CNTR")]
        private decimal CNTR
        {
            // Country is read without a null check, and its RefValue is read too, so both must be
            // set before the parameters are read.
            get { return this.Country.RefValue.Value; }
        }

        [RServiceProperty("p_RGNM")]
        private string RGNM
        {
            // This is fixed at empty, so a Region set through SetParameters has no effect on what
            // this adapter sends; AREA, CITY and PNNM below behave the same way.
            get { return string.Empty; }
        }

        [RServiceProperty("p_AREA")]
        private string AREA
        {
            get { return string.Empty; }
        }

        [RServiceProperty("p_SITY")]
        private string CITY
        {
            get { return string.Empty; }
        }

        [RServiceProperty("p_PNNM")]
        private string PNNM
        {
            get { return string.Empty; }
        }

        [RServiceProperty("p_ServiceIndicatorName")]
        private string ServiceIndicatorName
        {
            // With a currency present, its ProviderAnaliticalIndication must be non-null. Without
            // a currency, both the indicator name and the indicator value go out as empty strings.
            get { return this.Currency == null ? string.Empty : Currency.ProviderAnaliticalIndication.Name; }
        }

        [RServiceProperty("p_ServiceIndicatorValue")]
        private string ServiceIndicatorValue
        {
            get { return this.Currency == null ? string.Empty : this.Currency.Value; }
        }

        [RServiceProperty("p_SYSN")]
        private string SYSN
        {
            get { return this.ProviderSystemName; }
        }
    }
}
