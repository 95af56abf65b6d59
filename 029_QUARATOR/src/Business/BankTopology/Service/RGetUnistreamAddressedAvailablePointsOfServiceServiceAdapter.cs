/*
 * Supplies the inputs for the Unistream read of addressed topology points. It sends the same
 * service, currency, country, location, network type and system-name values as the general
 * topology adapter. It also adds the preset agent ID held by
 * RGetAddressedPointsOfServiceServiceAdapter. Callers can fill the filters and the agent with that
 * class's eight-argument SetParameters and set NetworkType separately.
 */
using QUARATOR.Common;
using QUARATOR.External_System;
using QUARATOR.Business.BankTopology;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.BankTopology.Service
{
    [RReadCollection("UNISTREAM_ONLINE.GetAddressedTopologyPoints", AutoAddErrorParam = false, Method = RReadMethod.Bank)]
    public class RGetUnistreamAddressedAvailablePointsOfServiceServiceAdapter : RGetAddressedPointsOfServiceServiceAdapter
    {
        /// <summary>
        /// This is kept here because the addressed base class has no network type of its own.
        /// </summary>
        private EnumTopologyType enumNetworkType;

        public RGetUnistreamAddressedAvailablePointsOfServiceServiceAdapter(string providerSystemName)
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
            // Country and its RefValue are read without a null check, so both must be set before
            // parameters are read.
            get { return this.Country.RefValue.Value; }
        }

        [RServiceProperty("p_sRGNM")]
        private string RGNM
        {
            get
            {
            // This falls back to an empty string when Region is unset. For example, a null Region
            // sends an empty string, while a Region with a name sends that name; the area, city
            // and point levels below work the same way.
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
            // With a currency present, its ProviderAnaliticalIndication must be non-null.
            // Otherwise both indicator values are empty strings.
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

        [RServiceProperty("p_nPresetAgentID")]
        private decimal? PresetAgentID
        {
            // The cast to decimal? lets the conditional produce null. So with no preset agent this
            // parameter is sent as null, not 0, unlike ServiceID, which falls back to 0.
            get { return this.PresetAgent == null ? (decimal?)null : this.PresetAgent.ID; }
        }
    }
}
