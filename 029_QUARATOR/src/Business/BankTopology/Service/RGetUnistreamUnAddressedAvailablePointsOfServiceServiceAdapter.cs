/*
 * Supplies the inputs for the Unistream read of unaddressed topology points. Its parameters match
 * the general topology adapter name for name: network type, service ID, country, region, area,
 * city, point, currency indicator and system name. The two differ only in the procedure named in
 * RReadCollection. The filters are inherited from RGetUnAddressedPointsOfServiceServiceAdapter,
 * and NetworkType is set on its own.
 */
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.External_System;

namespace QUARATOR.Business.BankTopology.Service
{
    /// <summary>
    /// Adaptador de consulta de la topologia a addressProvider
    /// </summary>
    [RReadCollection("UNISTREAM_ONLINE.GetUnAddressedTopologyPoints", AutoAddErrorParam = false, Method = RReadMethod.Bank)]
    public class RGetUnistreamUnAddressedAvailablePointsOfServiceServiceAdapter : RGetUnAddressedPointsOfServiceServiceAdapter
    {
        private EnumTopologyType enumNetworkType;

        public RGetUnistreamUnAddressedAvailablePointsOfServiceServiceAdapter(string providerSystemName)
            : base(providerSystemName) 
        {
        }

        [RNonServiceProperty]
        public EnumTopologyType NetworkType
        {
            get { return enumNetworkType; }
            set { enumNetworkType = value; }
        }

        [RServiceProperty("p_nTopologyType")]
        private int TopologyType
        {
            // The enum is sent as its underlying int. The setter casts any int back, including
            // values that match no named member.
            get { return (int)this.NetworkType; }
            set { this.NetworkType = (EnumTopologyType)value; }
        }

        [RServiceProperty("p_nServiceID")]
        private decimal ServiceID
        {
            // A null Service is sent as ID 0.
            get { return this.Service == null ? 0 : this.Service.ID; }
        }

        [RServiceProperty("p_nCNTR")]
        private decimal CNTR
        {
            // Unlike the other filters, Country has no null check, so it and its RefValue must be
            // set before this is read.
            get { return this.Country.RefValue.Value; }
        }

        [RServiceProperty("p_sRGNM")]
        private string RGNM
        {
            get
            {
                // This falls back to an empty string when the level is unset. For example, with
                // Region set and Area null, the region name goes out and p_sAREA is empty.
                string toReturn = string.Empty;
                if (this.Region != null) toReturn = this.Region.Name;

                return toReturn;
            }
        }

        [RServiceProperty("p_sAREA")]
        private string AREA
        {
            get
            {
                string toReturn = string.Empty;
                if (this.Area != null) toReturn = this.Area.Name;

                return toReturn;
            }
        }

        [RServiceProperty("p_sSITY")]
        private string CITY
        {
            get
            {
                string toReturn = string.Empty;
                if (this.City != null) toReturn = this.City.Name;

                return toReturn;
            }
        }

        [RServiceProperty("p_sPNNM")]
        private string PNNM
        {
            get
            {
                string toReturn = string.Empty;
                if (this.Point != null) toReturn = this.Point.Name;

                return toReturn;
            }
        }

        [RServiceProperty("p_ServiceIndicatorName")]
        private string ServiceIndicatorName
        {
            // A null Currency yields empty strings for both indicator values. A non-null Currency
            // needs its ProviderAnaliticalIndication set.
            get { return this.Currency == null ? string.Empty : this.Currency.ProviderAnaliticalIndication.Name; }
        }

        [RServiceProperty("p_ServiceIndicatorValue")]
        private string ServiceIndicatorValue
        {
            get { return this.Currency == null ? string.Empty : this.Currency.Value; }
        }

        [RServiceProperty("p_sSYSN")]
        private string SYSN
        {
            get { return this.ProviderSystemName; }
        }
    }
}
