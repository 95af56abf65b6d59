/*
 * A WPF content control that lists a stoplist entry's sanctions. The RStoplistEntrySanctions
 * collection is passed in through StoplistEntrySanctionCollection, and the current sanction is
 * exposed through SelectedSanction. Both are dependency properties with no change callbacks, so
 * setting either one only stores the value for bindings to read.
 */
using System.Windows;
using QUARATOR.FinancialMonitoring;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для RStoplistEntrySanctionsList.xaml
    /// </summary>
    public partial class RStoplistEntrySanctionsList : RObservableContentControl
    {
        public RStoplistEntrySanctionsList()
        {
            InitializeComponent();
        }

        #region Dependency properties
        public static readonly DependencyProperty StoplistEntrySanctionCollectionProperty =
            DependencyProperty.Register(
                "StoplistEntrySanctionCollection",
                typeof(RStoplistEntrySanctions),
                typeof(RStoplistEntrySanctionsList),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Registered without metadata, so it starts as null, the dependency property default for a
        /// reference type.
        /// </summary>
        public static readonly DependencyProperty SelectedSanctionProperty =
          DependencyProperty.Register(
              "SelectedSanction",
              typeof(RStoplistEntrySanction),
              typeof(RStoplistEntrySanctionsList));
        #endregion
        #region Public properties
        public RStoplistEntrySanctions StoplistEntrySanctionCollection
        {
            get { return (RStoplistEntrySanctions)GetValue(StoplistEntrySanctionCollectionProperty); }
            set { SetValue(StoplistEntrySanctionCollectionProperty, value); }
        }

        /// <summary>
        /// Bindings bypass this wrapper and write to the dependency property, so logic placed in
        /// the getter or setter would not see bound changes.
        /// </summary>
        public RStoplistEntrySanction SelectedSanction
        {
            get { return (RStoplistEntrySanction)GetValue(SelectedSanctionProperty); }
            set { SetValue(SelectedSanctionProperty, value); }
        }
        #endregion
    }
}
