using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Internal.Service
{
    /// <summary>
    /// Reads the analytical signs of one accounting scheme, keyed by the scheme's signed ID
    /// (the document ID for a balance scheme, its negation for a budget one) as p_nIDTP.
    /// </summary>
    [RReadCollection("FINANCIALSHEMA.GetTypicalAnalyticalSigns", Method = RReadMethod.DataReader)]
    internal class RTypicalAnalyticalSignCollectionLoadService : RCollectionServiceAdapter
    {
        private long m_IDTP;

        public RTypicalAnalyticalSignCollectionLoadService(long nIDTP)
        {
            m_IDTP = nIDTP;
        }

        [RServiceProperty("p_nIDTP")]
        public long IDTP
        {
            get { return m_IDTP; }
        }
    }
}
