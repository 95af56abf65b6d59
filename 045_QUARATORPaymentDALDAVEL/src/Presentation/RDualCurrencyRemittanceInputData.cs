/*
 * Holds the inputs of dialogs for transfers whose send and pay currencies may differ. It carries
 * the adapters that load send and pay currencies, a context created from the source point, and the
 * PaySummIsBase flag.
 */
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.External_System.Service;
using QUARATOR.Common;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Вспомогательный класс для формирования входных данных диалогов переводов в валютах с возможной конвертацией.
    /// </summary>
    public class RDualCurrencyRemittanceInputData
    {
        public RDualCurrencyRemittanceInputData(RPointOfService sourcePoint)
        {
            // The context exists from construction, so callers can pass it to the currency
            // adapters right after creating this object.
            RemittanceContext = new RDualCurrencyRemittanceInputDataContext(sourcePoint);
        }

        public RCollectionServiceAdapter SendCurrenciesServiceAdapter { get; set; }

        public RCollectionServiceAdapter PayCurrenciesServiceAdapter { get; set; }

        public RDualCurrencyRemittanceInputDataContext RemittanceContext { get; set; }

        public bool PaySummIsBase { get; set; }
    }
}
