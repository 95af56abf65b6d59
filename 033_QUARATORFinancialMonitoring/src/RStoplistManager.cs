/*
 * Exposes the shared stop-list cache through IStoplistManager by forwarding both members to
 * RStoplistCollection's static properties, so every manager instance sees the same list.
 */
using QUARATOR.Business.Core.Entity;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Менеджер доступа к объектам класса "Стоп-лист".
    /// </summary>
    public class RStoplistManager : IStoplistManager
    {
        #region IStoplistManager Members

        public IStoplistCollection StoplistCollection
        {
            get { return RStoplistCollection.StoplistCollection; }
        }

        public IStoplist KfmStoplist
        {
            get { return RStoplistCollection.KfmStoplist; }
        }

        #endregion
    }
}
