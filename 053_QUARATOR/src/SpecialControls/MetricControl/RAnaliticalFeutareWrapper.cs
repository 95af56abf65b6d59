/*
 * Wraps one typical analytical feature for binding in a metric control. The constructor copies the
 * feature's name and, when an analytical feature with possible values is attached, those values
 * into a new observable list. Name, Value and PossibleValues raise change notifications through
 * the base object, and Value starts out null.
 */
using System.Collections.ObjectModel;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Interfaces;

namespace QUARATOR.SpecialControls.MetricControl
{
    public class RAnaliticalFeutareWrapper : RBaseObject
    {
        public RAnaliticalFeutareWrapper(ITypicalAnaliticalFeature typicalFeature)
        {
            Name = typicalFeature.Name;

            var analiticalFeature = typicalFeature.AnaliticalFeature;


            if (analiticalFeature != null)
            {
                var possibleValues = analiticalFeature.PossibleValues;
                // With a feature but a null value list, neither branch assigns the flag, so it
                // keeps its default of false and PossibleValues stays null.
                if (possibleValues != null)
                {
                    // The observable list is filled from the source values, so adding to or
                    // removing from it leaves the source collection unchanged.
                    PossibleValues = new ObservableCollection<INamedValue>(possibleValues);

                    UsePreDefindedAnaliticalFeatures = true;
                }
            }
            else
            {
                UsePreDefindedAnaliticalFeatures = false;
            }
        }

        private string s_name;

        /// <summary>
        /// Название аналитического признака
        /// </summary>
        public string Name
        {
            get { return s_name; }
            set
            {
                s_name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        private string s_value;

        /// <summary>
        /// Значение аналитического признака
        /// </summary>
        public string Value
        {
            get { return s_value; }
            set
            {
                s_value = value;
                RaisePropertyChanged(() => Value);
            }
        }

        private ObservableCollection<INamedValue> rcol_possibleValues;

        public ObservableCollection<INamedValue> PossibleValues
        {
            get { return rcol_possibleValues; }
            set
            {
                rcol_possibleValues = value;
                RaisePropertyChanged(() => PossibleValues);
            }
        }

        public bool UsePreDefindedAnaliticalFeatures { get; set; }
    }
}
