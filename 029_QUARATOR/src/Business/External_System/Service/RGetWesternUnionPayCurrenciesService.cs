using QUARATOR.Common;

namespace QUARATOR.Business.External_System.Service
{
    /// <summary>
    /// Reads the currencies that a remittance in the context's send currency can be paid out in at
    /// its destination (the chosen point, or the country and city of an unaddressed one). The context
    /// is read when the list is loaded.
    /// </summary>
    [RReadCollection("WU_ONLINE.Send_GetPayCurrenciesCRS", AutoAddErrorParam = false)]
    public class RGetWesternUnionPayCurrenciesService : RCollectionServiceAdapter
    {
        private readonly IDualCurrencyRemittanceInputDataContext context;

        public RGetWesternUnionPayCurrenciesService(IDualCurrencyRemittanceInputDataContext context)
        {
            this.context = context;
        }

        [RServiceProperty("p_nSendCurrency")]
        private decimal? SendCurrency
        {
            get { return context.SendCurrency == null ? (decimal?)null : context.SendCurrency.ID; }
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

        [RServiceProperty("p_sDestinationCity")]
        private string DestinationCity
        {
            get
            {
                var destination = context.DestinationPopulationAggregate;
                return destination == null || destination.Point == null ? string.Empty : destination.Point.Name;
            }
        }

        [RServiceProperty("p_sDestinationPointCode")]
        private string DestinationPointCode
        {
            get { return context.DestinationPoint == null ? string.Empty : context.DestinationPoint.Code; }
        }
    }
}
