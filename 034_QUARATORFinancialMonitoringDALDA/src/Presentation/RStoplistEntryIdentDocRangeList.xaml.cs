/*
 * A WPF content control that lists a stoplist entry's identity document ranges. The
 * RStoplistEntryIdentDocRanges collection is supplied through
 * StoplistEntryIdentDocRangeCollection, and the current range is exposed through
 * SelectedIdentDocRange. Both are dependency properties with no change callbacks, so setting
 * either one only stores the value and lets bindings see it.
 */
using System.Windows;
using QUARATOR.FinancialMonitoring;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для RStoplistEntryIdentDocRangeList.xaml
    /// </summary>
    public partial class RStoplistEntryIdentDocRangeList : RObservableContentControl
    {
        public RStoplistEntryIdentDocRangeList()
        {
            InitializeComponent();
        }

        #region Dependency properties
        public static readonly DependencyProperty StoplistEntryIdentDocRangeCollectionProperty =
            DependencyProperty.Register(
                "StoplistEntryIdentDocRangeCollection",
                typeof(RStoplistEntryIdentDocRanges),
                typeof(RStoplistEntryIdentDocRangeList),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Registered without metadata, so its default is null, the dependency property default for
        /// a reference type.
        /// </summary>
        public static readonly DependencyProperty SelectedIdentDocRangeProperty =
          DependencyProperty.Register(
              "SelectedIdentDocRange",
              typeof(RStoplistEntryIdentDocRange),
              typeof(RStoplistEntryIdentDocRangeList));
        #endregion
        #region Public properties
        public RStoplistEntryIdentDocRanges StoplistEntryIdentDocRangeCollection
        {
            get { return (RStoplistEntryIdentDocRanges)GetValue(StoplistEntryIdentDocRangeCollectionProperty); }
            set { SetValue(StoplistEntryIdentDocRangeCollectionProperty, value); }
        }

        /// <summary>
        /// The wrapper only calls GetValue and SetValue. Bound updates reach the dependency
        /// property without passing through it, so extra code placed here would be skipped.
        /// </summary>
        public RStoplistEntryIdentDocRange SelectedIdentDocRange
        {
            get { return (RStoplistEntryIdentDocRange)GetValue(SelectedIdentDocRangeProperty); }
            set { SetValue(SelectedIdentDocRangeProperty, value); }
        }
        #endregion
    }
}
