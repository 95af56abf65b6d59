/*
 * Declares an activity contract whose properties carry a metric identifier, mode values, a result
 * identifier, a type identifier and a read-only flag, all as wrapper types.
 */
using QUARATOR.Core;

using QUARATOR.Core.Attributes;

using QUARATOR.Activity.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Activities
{
    public interface IMetricActivity: IActivity
    {
        NumberWrapper IdMetric { get; set; }
        /// <summary>
        /// The mode members are numeric wrappers, unlike the boolean IsReadOnlyMode; the interface
        /// sets no allowed values.
        /// </summary>
        NumberWrapper DeleteMode { get; set; }
        NumberWrapper SaveAsCopyMode { get; set; }
        NumberWrapper NewMode { get; set; }
        NumberWrapper IdMetricResult { get; set; }
        NumberWrapper MetricTypeId { get; set; }
        BoolWrapper IsReadOnlyMode { get; set; }
    }
}
