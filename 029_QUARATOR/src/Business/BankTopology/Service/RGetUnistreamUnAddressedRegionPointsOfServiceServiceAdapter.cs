/*
 * Supplies the inputs for the Unistream region-points read, passing the actual region, area, city
 * and point names, each falling back to an empty string. It targets the same procedure as the
 * contact region adapter and uses the same parameter names without type prefixes. Unlike that
 * adapter, it does not blank the location levels. It has no network type and no preset agent.
 */
using QUARATOR.External_System;
using QUARATOR.Common;
using QUARATOR.Base;
using QUARATOR.AddressBook;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Security;
using QUARATOR.ContactManager;

namespace QUARATOR.Business.BankTopology.Service
{
    [RReadCollection("UNISTREAM_ONLINE.GetUnAddressedRegionPointsCRS", AutoAddErrorParam = false, Method = RReadMethod.Bank)]
    public class RGetUnistreamUnAddressedRegionPointsOfServiceServiceAdapter : RGetUnAddressedPointsOfServiceServiceAdapter
    {
        public RGetUnistreamUnAddressedRegionPointsOfServiceServiceAdapter(string providerSystemName)
            : base(providerSystemName) 
        {
        }

        [RServiceProperty("p_ServiceID")]
        private decimal ServiceID
        {
            // A null Service is sent as ID 0.
            get { return this.Service == null ? 0 : this.Service.ID; }
        }

        [RServiceProperty("p_CNTR")]
        private decimal CNTR
        {
            // Country and its RefValue must be set before this is read, because there is no null
            // check here.
            get { return this.Country.RefValue.Value; }
        }

        [RServiceProperty("p_RGNM")]
        private string RGNM
        {
            get
            {
                // An unset Region becomes an empty string, and a set one sends its Name; the area,
                // city and point levels below follow the same rule.
                string toReturn = string.Empty;
                if (this.Region != null) toReturn = this.Region.Name;

                return toReturn;
            }
        }

        [RServiceProperty("p_AREA")]
        private string AREA
        {
            get
            {
                string toReturn = string.Empty;
                if (this.Area != null) toReturn = this.Area.Name;

                return toReturn;
            }
        }

        [RServiceProperty("p_SITY")]
        private string CITY
        {
            get
            {
                string toReturn = string.Empty;
                if (this.City != null) toReturn = this.City.Name;

                return toReturn;
            }
        }

        [RServiceProperty("p_PNNM")]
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
            // A null Currency gives empty strings for both indicator values. A non-null Currency
            // needs its ProviderAnaliticalIndication set, or this getter fails.
            get { return this.Currency == null ? string.Empty : this.Currency.ProviderAnaliticalIndication.Name; }
        }

        [RServiceProperty("p_ServiceIndicatorValue")]
        private string ServiceIndicatorValue
        {
            get { return this.Currency == null ? string.Empty : this.Currency.Value; }
        }

        [RServiceProperty("p_SYSN")]
        private string SYSN
        {
            // The system name inherited from the base class, which received the constructor's
            // providerSystemName argument, is sent as p_SYSN.
            get { return this.ProviderSystemName; }
        }
    }
}
