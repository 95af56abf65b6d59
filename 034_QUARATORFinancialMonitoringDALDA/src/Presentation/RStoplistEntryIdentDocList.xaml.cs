/*
 * A WPF content control that lists a stoplist entry's identity documents. The
 * RStoplistEntryIdentDocs collection comes in through StoplistEntryIdentDocCollection, and the
 * current document is exposed through SelectedIdentDoc. Both are dependency properties, so either
 * can be bound from XAML, and neither runs a change callback.
 */
using System.Windows;
using QUARATOR.FinancialMonitoring;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для RStoplistEntryIdentDocList.xaml
    /// </summary>
    public partial class RStoplistEntryIdentDocList : RObservableContentControl
    {
        public RStoplistEntryIdentDocList()
        {
            InitializeComponent();
        }

        #region Dependency properties
        public static readonly DependencyProperty StoplistEntryIdentDocCollectionProperty =
            DependencyProperty.Register(
                "StoplistEntryIdentDocCollection",
                typeof(RStoplistEntryIdentDocs),
                typeof(RStoplistEntryIdentDocList),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Registered without metadata, so it takes the dependency property default, which is null
        /// for this reference type.
        /// </summary>
        public static readonly DependencyProperty SelectedIdentDocProperty =
          DependencyProperty.Register(
              "SelectedIdentDoc",
              typeof(RStoplistEntryIdentDoc),
              typeof(RStoplistEntryIdentDocList));
        #endregion
        #region Public properties
        public RStoplistEntryIdentDocs StoplistEntryIdentDocCollection
        {
            get { return (RStoplistEntryIdentDocs)GetValue(StoplistEntryIdentDocCollectionProperty); }
            set { SetValue(StoplistEntryIdentDocCollectionProperty, value); }
        }

        /// <summary>
        /// Bindings write to the dependency property directly and bypass these wrappers, so logic
        /// added to the getter or setter would not run for bound updates.
        /// </summary>
        public RStoplistEntryIdentDoc SelectedIdentDoc
        {
            get { return (RStoplistEntryIdentDoc)GetValue(SelectedIdentDocProperty); }
            set { SetValue(SelectedIdentDocProperty, value); }
        }
        #endregion
    }
}
