/*
 * Reads metrics of one type through METRICS.GET_METRICS, keyed by F11MEID; the constructor's
 * metricType is sent as the METRIC_TYPE service parameter.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Interfaces;

namespace QUARATOR.SpecialControls.MetricControl
{
	[RReadCollectionAttribute("METRICS.GET_METRICS", "F11MEID", AutoAddErrorParam=false)]
	public class RMetricCollection : RObjectCollection<IMetric>
	{
		#region Constructors

		#region Public constructors

		public RMetricCollection(Decimal metricType)
		{
			METRIC_TYPE = metricType;
		}

		#endregion

		#endregion
		[RServiceProperty("METRIC_TYPE")]
		public Decimal METRIC_TYPE { get; set; }
	}
}
