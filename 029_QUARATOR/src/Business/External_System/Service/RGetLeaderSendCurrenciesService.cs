using QUARATOR.Common;

namespace QUARATOR.Business.External_System.Service
{
    /// <summary>
    /// Reads the currencies that a remittance can be sent in from the context's source point to its
    /// destination. The context is read when the list is loaded, so the choices made after the
    /// adapter is built are sent.
    /// </summary>
    [RReadCollection("LEADER_ONLINE.Send_GetSendCurrenciesCRS", AutoAddErrorParam = false)]
    public class RGetLeaderSendCurrenciesService : RCollectionServiceAdapter
    {
        private readonly IDualCurrencyRemittanceInputDataContext context;

        public RGetLeaderSendCurrenciesService(IDualCurrencyRemittanceInputDataContext context)
        {
            this.context = context;
        }

        [RServiceProperty("p_nSourcePoint")]
        private decimal? SourcePoint
        {
            get { return context.SourcePoint == null ? (decimal?)null : context.SourcePoint.ID; }
        }

        [RServiceProperty("p_nDestinationCountryID")]
        private decimal? DestinationCountryID
        {
            get
            {
                var destination = context.DestinationPopulationAggregate;
                return destination == null || destination.Country == null ? null : destination.Country.RefValue;
            }
        }
    }
}
