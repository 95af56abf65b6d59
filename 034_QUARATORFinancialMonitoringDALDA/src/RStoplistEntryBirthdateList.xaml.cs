/*
 * Code-behind for a list control of stop-list entry dates, exposing three dependency properties
 * for binding: the date collection to show, the subject type of the entry, and the selected date.
 * The control holds no state outside these properties, and its only code besides the constructor
 * is their registration and wrappers.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.FinancialMonitoring;
using QUARATOR.View.Core;
using QUARATOR.XamlControls;

namespace QUARATOR.FinancialMonitoring.DALDAVEL
{
    /// <summary>
    /// Interaction logic for RStopListEntryBirthdateList.xaml
    /// </summary>
    public partial class RStoplistEntryBirthdateList : RObservableContentControl
    {
        public RStoplistEntryBirthdateList()
        {
            this.InitializeComponent();
        }
        #region Properties
        /// <summary>
        /// Collection of RStoplistEntryBirthdates shown by the list; null until assigned, and
        /// replacing it only updates the bindings that read it.
        /// </summary>
        public static readonly DependencyProperty StoplistEntryBirthdateCollectionProperty =
          DependencyProperty.Register(
            "StoplistEntryBirthdateCollection",
            typeof(RStoplistEntryBirthdates),
            typeof(RStoplistEntryBirthdateList),
            new UIPropertyMetadata());
        public RStoplistEntryBirthdates StoplistEntryBirthdateCollection
        {
            get { return (RStoplistEntryBirthdates)GetValue(StoplistEntryBirthdateCollectionProperty); }
            set { SetValue(StoplistEntryBirthdateCollectionProperty, value); }
        }
        /// <summary>
        /// Registered without metadata, so it has no change callback and keeps the enum's default
        /// value until set; nothing in this class reacts when it changes.
        /// </summary>
        public static readonly DependencyProperty StoplistEntryTypeProperty =
          DependencyProperty.Register(
            "StoplistEntryType",
            typeof(StoplistSubjectType),
            typeof(RStoplistEntryBirthdateList));
        public StoplistSubjectType StoplistEntryType
        {
            get { return (StoplistSubjectType)GetValue(StoplistEntryTypeProperty); }
            set { SetValue(StoplistEntryTypeProperty, value); }
        }

        /// <summary>
        /// Holds the date selected in the list and is null when none is selected; its change
        /// callback is OnSelectedDateChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty =
          DependencyProperty.Register(
            "SelectedDate",
            typeof(RStoplistEntryBirthdate),
            typeof(RStoplistEntryBirthdateList),
            new UIPropertyMetadata(new PropertyChangedCallback(OnSelectedDateChanged)));
        public RStoplistEntryBirthdate SelectedDate
        {
            get { return (RStoplistEntryBirthdate)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }
        private static void OnSelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        { 
        }
        #endregion
    }
}
