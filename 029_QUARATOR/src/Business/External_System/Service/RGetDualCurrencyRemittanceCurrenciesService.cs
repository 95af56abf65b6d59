using QUARATOR.Common;

namespace QUARATOR.Business.External_System.Service
{
    /// <summary>
    /// Base adapter for the currency lists of a dual-currency remittance. It holds the remittance's
    /// context and reads it when the parameters are bound, so the points and currency chosen after
    /// the adapter was built are the ones sent.
    /// </summary>
    public abstract class RGetDualCurrencyRemittanceCurrenciesService : RCollectionServiceAdapter
    {
        protected RGetDualCurrencyRemittanceCurrenciesService(IDualCurrencyRemittanceInputDataContext remittanceContext)
        {
            this.RemittanceContext = remittanceContext;
        }

        [RNonServiceProperty]
        public IDualCurrencyRemittanceInputDataContext RemittanceContext { get; private set; }

        [RServiceProperty("p_nSourcePoint")]
        protected decimal? SourcePoint
        {
            get { return RemittanceContext.SourcePoint == null ? (decimal?)null : RemittanceContext.SourcePoint.ID; }
        }

        [RServiceProperty("p_nDestinationPoint")]
        protected decimal? DestinationPoint
        {
            get { return RemittanceContext.DestinationPoint == null ? (decimal?)null : RemittanceContext.DestinationPoint.ID; }
        }

        [RServiceProperty("p_nDestinationCountryID")]
        protected decimal? DestinationCountryID
        {
            get
            {
                var aggregate = RemittanceContext.DestinationPopulationAggregate;
                if (aggregate == null || aggregate.Country == null)
                    return null;
                return aggregate.Country.RefValue;
            }
        }
    }

    /// <summary>
    /// Base adapter for the pay-out currencies, which depend on the currency sent.
    /// </summary>
    public abstract class RGetDualCurrencyRemittancePayCurrenciesService : RGetDualCurrencyRemittanceCurrenciesService
    {
        protected RGetDualCurrencyRemittancePayCurrenciesService(IDualCurrencyRemittanceInputDataContext remittanceContext)
            : base(remittanceContext)
        {
        }

        [RServiceProperty("p_nSendCurrency")]
        protected decimal? SendCurrency
        {
            get { return RemittanceContext.SendCurrency == null ? (decimal?)null : RemittanceContext.SendCurrency.ID; }
        }
    }

    /// <summary>
    /// Currencies a Western Union remittance can be sent in.
    /// </summary>
    [RReadCollection("WESTERNUNION_ONLINE.Send_GetSendCurrencies", AutoAddErrorParam = false)]
    public class RGetWesternUnionSendCurrenciesService : RGetDualCurrencyRemittanceCurrenciesService
    {
        public RGetWesternUnionSendCurrenciesService(IDualCurrencyRemittanceInputDataContext remittanceContext)
            : base(remittanceContext)
        {
        }
    }

    /// <summary>
    /// Currencies a Western Union remittance can be paid out in, for the currency sent.
    /// </summary>
    [RReadCollection("WESTERNUNION_ONLINE.Send_GetPayCurrencies", AutoAddErrorParam = false)]
    public class RGetWesternUnionPayCurrenciesService : RGetDualCurrencyRemittancePayCurrenciesService
    {
        public RGetWesternUnionPayCurrenciesService(IDualCurrencyRemittanceInputDataContext remittanceContext)
            : base(remittanceContext)
        {
        }
    }

    /// <summary>
    /// Currencies a Leader remittance can be sent in.
    /// </summary>
    [RReadCollection("LEADER_ONLINE.Send_GetSendCurrencies", AutoAddErrorParam = false)]
    public class RGetLeaderSendCurrenciesService : RGetDualCurrencyRemittanceCurrenciesService
    {
        public RGetLeaderSendCurrenciesService(IDualCurrencyRemittanceInputDataContext remittanceContext)
            : base(remittanceContext)
        {
        }
    }

    /// <summary>
    /// Currencies a Leader remittance can be paid out in, for the currency sent.
    /// </summary>
    [RReadCollection("LEADER_ONLINE.Send_GetPayCurrencies", AutoAddErrorParam = false)]
    public class RGetLeaderPayCurrenciesService : RGetDualCurrencyRemittancePayCurrenciesService
    {
        public RGetLeaderPayCurrenciesService(IDualCurrencyRemittanceInputDataContext remittanceContext)
            : base(remittanceContext)
        {
        }
    }
}
