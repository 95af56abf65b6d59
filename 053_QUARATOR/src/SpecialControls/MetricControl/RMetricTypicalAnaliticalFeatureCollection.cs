/*
 * Reads the typical analytical features of one metric through
 * ANALITICCOLLECTION.GET_ANALITICAL_FEATURES_METRIC, passing the metric's ID as FHTP.
 */
using QUARATOR.Common;
using QUARATOR.Interfaces;

namespace QUARATOR.SpecialControls.MetricControl
{
    [RReadCollection("ANALITICCOLLECTION.GET_ANALITICAL_FEATURES_METRIC", AutoAddErrorParam = false)]
    public class RMetricTypicalAnaliticalFeatureCollection : RBaseObjectCollection<ITypicalAnaliticalFeature>
    {
        #region Constructors

        #region Public constructors

        public RMetricTypicalAnaliticalFeatureCollection(IMetric metric)
        {
            FHTP = metric.ID;
            // TYPE is fixed at 1001 for every metric rather than taken from the metric.
            TYPE = 1001m;
        }
        #endregion

        #endregion

        [RServiceProperty("FHTP")]
        public decimal FHTP { get; set; }

        [RServiceProperty("TYPE")]
        public decimal TYPE { get; set; }
    }
}
