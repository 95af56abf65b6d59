/*
 * A WPF content control that shows a stoplist entry's operations. A caller supplies the
 * RStopListEntryOperations collection through StoplistEntryOperationsCollection and reads or binds
 * the current item through SelectedOperation. Both are dependency properties registered on this
 * type with null defaults, so they work as binding targets from the control's XAML or from a
 * parent view.
 */
using System.Windows;
using QUARATOR.FinancialMonitoring;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для RStoplistEntryOperationsList.xaml
    /// </summary>
    public partial class RStoplistEntryOperationsList : RObservableContentControl
    {
        /// <summary>
        /// Builds the visual tree from the matching XAML. The static dependency properties are
        /// already registered by the time this runs.
        /// </summary>
        public RStoplistEntryOperationsList()
        {
            InitializeComponent();
        }

        #region Dependency properties
        /// <summary>
        /// Null default and no change callback, so a new collection is only stored, and bindings
        /// inside the control pick it up.
        /// </summary>
        public static readonly DependencyProperty StoplistEntryOperationsCollectionProperty =
            DependencyProperty.Register(
                "StoplistEntryOperationsCollection",
                typeof(RStopListEntryOperations),
                typeof(RStoplistEntryOperationsList),
                new UIPropertyMetadata(null));

        public static readonly DependencyProperty SelectedOperationProperty =
          DependencyProperty.Register(
              "SelectedOperation",
              typeof(RStoplistEntryOperation),
              typeof(RStoplistEntryOperationsList),
              new UIPropertyMetadata(null, OnSelectedDateChanged));
        #endregion
        #region Public properties
        public RStopListEntryOperations StoplistEntryOperationsCollection
        {
            get { return (RStopListEntryOperations)GetValue(StoplistEntryOperationsCollectionProperty); }
            set { SetValue(StoplistEntryOperationsCollectionProperty, value); }
        }

        public RStoplistEntryOperation SelectedOperation
        {
            get { return (RStoplistEntryOperation)GetValue(SelectedOperationProperty); }
            set { SetValue(SelectedOperationProperty, value); }
        }
        #endregion

        #region Dependency property changed handlers
        private static void OnSelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

    }
}
