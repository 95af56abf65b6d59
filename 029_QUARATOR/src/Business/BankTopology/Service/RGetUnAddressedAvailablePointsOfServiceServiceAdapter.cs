/*
 * Supplies the inputs for the general topology read of a provider's unaddressed points of service.
 * It adds a network type to the service, currency, country and location filters inherited from the
 * base class. Each private property turns one filter into a plain number or string: a missing
 * location level or currency becomes an empty string, and a missing service becomes ID 0. Country
 * is read without a null check, so it must be set first.
 */
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.External_System;
using QUARATOR.AddressBook;
using QUARATOR.Security;
using QUARATOR.ContactManager;

namespace QUARATOR.Business.BankTopology.Service
{
    [RReadCollection("PROVIDER_SERVICES.Topology_GetTopology", AutoAddErrorParam = false, Method = RReadMethod.Bank)]
    public class RGetUnAddressedAvailablePointsOfServiceServiceAdapter : RGetUnAddressedPointsOfServiceServiceAdapter
    {
        private EnumTopologyType enumNetworkType;

        public RGetUnAddressedAvailablePointsOfServiceServiceAdapter(string providerSystemName)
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
            // The enum is sent as its underlying int. The setter casts an int back into
            // NetworkType, and C# accepts values that match no named member.
            get { return (int)this.NetworkType; }
            set { this.NetworkType = (EnumTopologyType)value; }
        }

        [RServiceProperty("p_nServiceID")]
        private decimal ServiceID
        {
            get { return this.Service == null ? 0 : this.Service.ID; }
        }

        [RServiceProperty("p_nCNTR")]
        private decimal CNTR
        {
            // If Country is null, or its RefValue has nothing to read, this getter fails instead
            // of falling back to a default.
            get { return this.Country.RefValue.Value; }
        }

        [RServiceProperty("p_sRGNM")]
        private string RGNM
        {
            get
            {
                // Each location level falls back to an empty string when unset, so the filters can
                // stop at any level. For example, with only Region set to a name, that name goes
                // out while area, city and point are empty.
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
            // A non-null Currency also needs a non-null ProviderAnaliticalIndication, or this
            // getter fails.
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
