using System.Collections.ObjectModel;
using QUARATOR.Business.Money;

namespace QUARATOR.Money.Applications.ViewModels
{
    /// <summary>
    /// Коллекция курсовых пар, привязанная к интерфейсу
    /// </summary>
    public class RVisualCurrencyPairsCollection : ObservableCollection<RVisualExchCurrencyPair>
    {
        /// <summary>
        /// Инициализирует экземпля.
        /// </summary>
        /// <param name="coll">Коллекция пар для текущего курса</param>
        public RVisualCurrencyPairsCollection(RExchangeRateCurrencyPairsCollection coll)
        {
            // Wraps each pair of the given collection once, in its original order; later changes
            // to the source collection are not reflected here.
            foreach (var item in coll)
            {
                Add(new RVisualExchCurrencyPair(item));
            }
        }
    }
}
