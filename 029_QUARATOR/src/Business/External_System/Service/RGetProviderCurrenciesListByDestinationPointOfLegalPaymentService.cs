/*
 * Reads a provider's currency list for a given destination point of a payment, as a collection
 * service tied by its attribute to a named procedure. It holds a selected service, a source point
 * and an optional destination point. The properties marked RServiceProperty each pair a parameter
 * name with a value derived from those three objects. Properties marked RNonServiceProperty are
 * not paired with a parameter.
 */
using QUARATOR.Common;
using QUARATOR.Common.Exceptions;
using QUARATOR.Business.BankTopology;
using QUARATOR.External_System;
using ACLib.Address;


namespace QUARATOR.Business.External_System.Service
{
    /// <summary>
    /// שירות שמביא את רשימת המטבעות של הספק לפי שלוחת היעד של התשלום
    /// </summary>
    [RReadCollection("PROVIDER_SERVICES.Directory_GetCurListByDestPnt")]
    public class RGetProviderCurrenciesListByDestinationPointOfLegalPaymentService : RCollectionServiceAdapter
    {
        #region Private Members
        /// <summary>
        /// השירות הנבחר
        /// </summary>
        RAnyService objService;

        /// <summary>
        /// שלוחת מקור
        /// </summary>
        RPointOfService objSourcePointOfService;

        /// <summary>
        /// שלוחת יעד
        /// </summary>
        RPointOfService objDestPointOfService;
        #endregion Private Members

        #region Constructors
        /// <summary>
        /// אתחול מחלקת השירות
        /// </summary>
        /// <param name="p_objService">השירות הנבחר</param>
        /// <param name="p_objSourcePointOfService">שלוחת המקור</param>
        /// <param name="p_objDestPointOfService">שלוחת היעד</param>
        public RGetProviderCurrenciesListByDestinationPointOfLegalPaymentService(RAnyService p_objService, RPointOfService p_objSourcePointOfService, RPointOfService p_objDestPointOfService)
        {
            objSourcePointOfService = p_objSourcePointOfService;
            objDestPointOfService = p_objDestPointOfService;
            objService = p_objService;

        }

        /// <summary>
        /// Leaves the destination point null, so DestPointOfServiceID reads 0 and CountryID reads
        /// null until DestPointOfService is assigned.
        /// </summary>
        public RGetProviderCurrenciesListByDestinationPointOfLegalPaymentService(RAnyService p_objService, RPointOfService p_objSourcePointOfService)
            : this(p_objService, p_objSourcePointOfService, null)
        {
        }
        #endregion Constructors

        /// <summary>
        /// החזרת מזהה שירות
        /// </summary>
        [RServiceProperty("p_nServiceID")]
        public decimal ServiceID
        {
            get
            {
                // Reads through objService without a null check, so a non-null service is required
                // at construction.
                return objService.ID;
            }
        }

        /// <summary>
        /// פונקצית גישה למזהה שלוחת מקור
        /// </summary>
        [RServiceProperty("p_nSourcePointID")]
        public decimal SourcePointOfServiceID
        {
            get
            {
                // Like ServiceID, this requires a non-null source point.
                return objSourcePointOfService.ID;
            }
        }

        /// <summary>
        /// פונקצית גישה לשלוחת היעד
        /// </summary>

        [RNonServiceProperty()]
        public RPointOfService DestPointOfService
        {
            get
            {
                return objDestPointOfService;
            }
            // Lets the destination be assigned after construction; DestPointOfServiceID and
            // CountryID reflect the new value on their next read.
            set
            {
                objDestPointOfService = value;
            }
        }

        /// <summary>
        /// פונקצית גישה למזהה שלוחת יעד
        /// </summary>
        [RServiceProperty("p_nDestPointID")]
        private decimal DestPointOfServiceID
        {
            get
            {
                // Without a destination point this returns 0 rather than throwing, for example
                // after the two-argument constructor.
                return (objDestPointOfService != null) ? objDestPointOfService.ID : 0;
            }
        }

        [RServiceProperty("p_nDestinationCountry")]
        private decimal? CountryID
        {
            get
            {
                decimal? purcCountryID = null;
                // Each link of the chain is checked, so a point with no address, or an address
                // with no country, yields null instead of an exception.
                if ((objDestPointOfService != null) && (objDestPointOfService.ProviderAddress != null) && (objDestPointOfService.ProviderAddress.Country != null))
                {
                    purcCountryID = objDestPointOfService.ProviderAddress.Country.ID;
                }
                // Unlike DestPointOfServiceID, a missing destination gives null here, not 0.
                return purcCountryID;
            }
        }

        /// <summary>
        /// שם מערכת הספק
        /// </summary>
        [RServiceProperty("p_sSYSN")]
        public string ProviderSystemName
        {
           get
           {
               // Reads through objService without a null check, as ServiceID does.
               return objService.ProviderSysName;
           }
        }
    }
}
