/*
 * A WPF content control that shows a stoplist entry's decisions. A caller passes the
 * RStopListEntryDecisions collection in through StoplistEntryDecisionsCollection and reads or
 * binds the current item through SelectedDecision. Both values live in dependency properties
 * registered on this type, so either can take part in data binding, and both are null until they
 * are set.
 */
using System.Windows;
using QUARATOR.Collection;
using QUARATOR.FinancialMonitoring;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для RStoplistEntryDecisionsList.xaml
    /// </summary>
    public partial class RStoplistEntryDecisionsList : RObservableContentControl
    {
        /// <summary>
        /// Builds the visual tree declared in the matching XAML. The dependency properties below
        /// are static, so they are registered before any instance reaches this constructor.
        /// </summary>
        public RStoplistEntryDecisionsList()
        {
            InitializeComponent();
        }

        #region Dependency properties
        /// <summary>
        /// Registered with a null default and no change callback, so setting this property only
        /// stores the value.
        /// </summary>
        public static readonly DependencyProperty StoplistEntryDecisionsCollectionProperty =
            DependencyProperty.Register(
                "StoplistEntryDecisionsCollection",
                typeof(RStopListEntryDecisions),
                typeof(RStoplistEntryDecisionsList),
                new UIPropertyMetadata(null));

        public static readonly DependencyProperty SelectedDecisionProperty =
          DependencyProperty.Register(
              "SelectedDecision",
              typeof(RStoplistEntryDecision),
              typeof(RStoplistEntryDecisionsList),
              new UIPropertyMetadata(null, OnSelectedDateChanged));
        #endregion
        #region Public properties
        public RStopListEntryDecisions StoplistEntryDecisionsCollection
        {
            get { return (RStopListEntryDecisions)GetValue(StoplistEntryDecisionsCollectionProperty); }
            set { SetValue(StoplistEntryDecisionsCollectionProperty, value); }
        }

        public RStoplistEntryDecision SelectedDecision
        {
            get { return (RStoplistEntryDecision)GetValue(SelectedDecisionProperty); }
            set { SetValue(SelectedDecisionProperty, value); }
        }
        #endregion

        #region Dependency property changed handlers
        private static void OnSelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion
    }
}
