/*
 * Holds one metric's inputs for a metric control: the metric, an additional code, candidate hash
 * codes, analytical and dynamic feature collections and a target panel, all fixed at construction.
 * The constructor also works out two availability flags once. Only the selected hash code can
 * change after that, and it raises PropertyChanged, so bindings can follow it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using QUARATOR.Interfaces;
using System.Linq.Expressions;
using System.Windows.Controls;
namespace QUARATOR.SpecialControls.MetricControl
{
    public class RMetricContext : INotifyPropertyChanged
    {
        public RMetricContext(IMetric metric,string additionalCode, ObservableCollection<string> possiblehascodes, RMetricTypicalAnaliticalFeatureCollection analiticalFeatures, ObservableCollection<RAnaliticalFeutareWrapper> dinamicFeatures, StackPanel dinamicPanel, bool useAnaliticalFeatures)
        {
            Metric = metric;
            AdditionalCode = additionalCode;
            PossibleHashCodes = possiblehascodes;
            AnaliticalFeatures = analiticalFeatures;
            DinamicFeatures = dinamicFeatures;
            DinamicPanel = dinamicPanel;
            UseAnaliticalFeature = useAnaliticalFeatures;
            // Computed once here: a null or empty collection gives false, and items added later
            // neither update this flag nor raise a notification.
            PossibleHashCodesExist=possiblehascodes!=null && possiblehascodes.Count>0;
            // Stays false whenever analytical features are switched off, even if the collection
            // has items.
            AnaliticalFeaturesExist = UseAnaliticalFeature && AnaliticalFeatures!=null && AnaliticalFeatures.Count>0;
        }

        public Boolean UseAnaliticalFeature { get; private set; }


        public ObservableCollection<string> PossibleHashCodes { get; private set; }

        public RMetricTypicalAnaliticalFeatureCollection AnaliticalFeatures { get; private set; }

        internal ObservableCollection<RAnaliticalFeutareWrapper> DinamicFeatures { get; private set; }


        public StackPanel DinamicPanel { get; private set; }

        public IMetric Metric{get;private set;}
        public String AdditionalCode{ get; private set; }
        private String s_metricHashCode = null;
        public String MetrichashCode
        {
            get
            {
                return s_metricHashCode;
            }
            set
            {
                s_metricHashCode = value;
                // The lambda form passes the name "MetrichashCode" taken from the expression
                // rather than a literal string.
                this.RaisePropertyChanged(() => MetrichashCode);
            }
        }

        public Decimal MetricAddInfoID { get; set; }

        public Decimal MetricAddInfoTypeID { get; set; }

        /// <summary>
        /// Two contexts are equal when their AdditionalCode strings match, whatever their metrics
        /// or collections, and two null codes also count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            RMetricContext mc = obj as RMetricContext;
            if (mc == null)
            {
                return false;
            }
            return this.AdditionalCode == mc.AdditionalCode;

        }

        public Boolean PossibleHashCodesExist
        {
            get;
            private set;
        }
        public Boolean AnaliticalFeaturesExist
        {
            get;
            private set;
        }



        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// The lambda body must be a member access such as () =&gt; MetrichashCode; any other body
        /// leaves expression null, and reading Member then throws NullReferenceException.
        /// </summary>
        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var expression = property.Body as MemberExpression;
            var myFieldInfo = expression.Member;
            OnPropertyChanged(myFieldInfo.Name);
        }

        /// <summary>
        /// No check is made that the given name matches a real property.
        /// </summary>
        public void RaisePropertyChanged(String propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
