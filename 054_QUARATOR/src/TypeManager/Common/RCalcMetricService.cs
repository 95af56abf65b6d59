/*
 * Carries the inputs and the output of the service named METRICS.GET_METRICS_HASHCODE. The
 * constructor stores a metric id and an input string, which the attributes tag as ID and
 * InputParams. MetricValue is tagged as the MetricHashCode output, a Varchar2 of size 254, and the
 * service attribute sets AutoAddErrorParam.
 */
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.TypeManager.Common
{
    [RServiceName("METRICS.GET_METRICS_HASHCODE", AutoAddErrorParam = true)]
    public class RCalcMetricService : RExecServiceAdapter
    {
    
        decimal _idMetric;
        string _signValueString;
        /// <summary>
        /// Starts as an empty string, so MetricValue reads "" rather than null until a value is
        /// written to it.
        /// </summary>
        string _metricValue = string.Empty;


        #region Constructors

        public RCalcMetricService(decimal idMetric, string signValueString)
        {
            this.IDMetric = idMetric;
            this.SignValueString = signValueString;        
        }

        #endregion Constructors



        #region Interface Properties and Methods
        [RServiceProperty("ID", Direction = ParameterDirection.Input)]
        public decimal IDMetric
        {
            get { return _idMetric; }
            set { _idMetric = value; }
        }


        [RServiceProperty("InputParams", Direction = ParameterDirection.Input)]
        public string SignValueString
        {
            get { return _signValueString; }
            set { _signValueString = value; }
        }

        [RServiceProperty("MetricHashCode", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 254)]
        public string MetricValue
        {
            get { return _metricValue; }
            set { _metricValue = value; }
        }

        #endregion Interface Properties and Methods

    }
}
