/*
 * A WPF content control that lists a stoplist entry's names and can hide every name that is not of
 * the Alternative type. When StoplistEntryNamesCollection changes, its callback wraps the
 * collection in an RListCollectionView with a name-type filter and stores that view in
 * StoplistEntryNamesCollectionInner. That is a plain property that raises a change notification,
 * so bindings see each new view. Changing ShowMainName rebuilds the view, but only while the
 * source collection holds at least one item. SelectedName holds the current item.
 */
using System.Windows;
using QUARATOR.Collection;
using QUARATOR.FinancialMonitoring;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для RStoplistEntryNamesList.xaml
    /// </summary>
    public partial class RStoplistEntryNamesList : RObservableContentControl
    {
        public RStoplistEntryNamesList()
        {
            InitializeComponent();
        }

        #region Dependency properties
        public static readonly DependencyProperty StoplistEntryNamesCollectionProperty =
            DependencyProperty.Register(
                "StoplistEntryNamesCollection",
                typeof(RStoplistEntryNames),
                typeof(RStoplistEntryNamesList),
                new UIPropertyMetadata(null,OnStoplistEntryNamesCollectionChanged));

        public static readonly DependencyProperty SelectedNameProperty =
          DependencyProperty.Register(
              "SelectedName",
              typeof(RStoplistEntryName),
              typeof(RStoplistEntryNamesList),
              new PropertyMetadata(OnSelectedNameChanged));

        /// <summary>
        /// Backing field for the filtered view. It stays null until a non-null names collection is
        /// set, and it is reset to null when the collection is set to null.
        /// </summary>
        private RListCollectionView<IStoplistEntryName> m_StoplistEntryNamesCollectionInner;

        #endregion
        #region Public properties
        public RListCollectionView<IStoplistEntryName> StoplistEntryNamesCollectionInner
        {
            get
            {
                return m_StoplistEntryNamesCollectionInner;
            }
            set
            {
                m_StoplistEntryNamesCollectionInner = value;
                // This is a plain CLR property rather than a dependency property, so this
                // notification is what makes bindings re-read it. The callbacks below replace the
                // view object instead of refreshing the old one.
                this.RaisePropertyChanged<RListCollectionView<IStoplistEntryName>>(
                    () => this.StoplistEntryNamesCollectionInner);
            }
        }

        public RStoplistEntryNames StoplistEntryNamesCollection
        {
            get { return (RStoplistEntryNames)GetValue(StoplistEntryNamesCollectionProperty); }
            set { SetValue(StoplistEntryNamesCollectionProperty, value); }
        }

        public RStoplistEntryName SelectedName
        {
            get { return (RStoplistEntryName)GetValue(SelectedNameProperty); }
            set { SetValue(SelectedNameProperty, value); }
        }
        #endregion

        #region Dependency property changed handlers
        private static void OnSelectedNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        #region Dependency properties
        /// <summary>
        /// Defaults to true, so every name passes the filter until a caller sets this to false.
        /// </summary>
        public static readonly DependencyProperty ShowMainNameProperty =
           DependencyProperty.Register(
               "ShowMainName",
               typeof(bool),
               typeof(RStoplistEntryNamesList),
               new UIPropertyMetadata(true, OnShowMainNameChanged));

        #endregion
        #region Public properties
        public bool ShowMainName
        {
            get { return (bool)GetValue(ShowMainNameProperty); }
            set { SetValue(ShowMainNameProperty, value); }
        }
        #endregion

        private static void OnStoplistEntryNamesCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null new value leaves stoplistEntryNames null and takes the else branch, which
            // clears the inner view.
            var stoplistEntryNames = e.NewValue as RStoplistEntryNames;
            var view = (RStoplistEntryNamesList)d;
            if (stoplistEntryNames != null)
            {
                // Inside the callback, StoplistEntryNamesCollection already returns the new value,
                // so the view wraps the same collection as e.NewValue.
                view.StoplistEntryNamesCollectionInner = new RListCollectionView<IStoplistEntryName>(view.StoplistEntryNamesCollection);
                // The filter reads ShowMainName when it runs, not when it is created. With
                // ShowMainName false, only alternative names pass; with it true, all names
                // pass. For example, a main name and two alternative names show three rows when true
                // and two when false.
                view.StoplistEntryNamesCollectionInner.GenericFilter = obj => view.ShowMainName || obj.NameType == StoplistEntryNameType.Alternative;
            }
            else
            {
                view.StoplistEntryNamesCollectionInner = null;
            }
        }

        private static void OnShowMainNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var isMainNameVisible = (bool)e.NewValue;
            RStoplistEntryNamesList view = d as RStoplistEntryNamesList;
            // A null or empty source skips the rebuild. Any view already in place keeps its
            // filter, and because that filter reads ShowMainName when it runs, it still sees the
            // new setting.
            if (view.StoplistEntryNamesCollection != null && view.StoplistEntryNamesCollection.Count > 0)
            {
                // Building a fresh view makes the filter run against the current setting, and the
                // setter's notification hands bindings the new object.
                view.StoplistEntryNamesCollectionInner = new RListCollectionView<IStoplistEntryName>(view.StoplistEntryNamesCollection);
                view.StoplistEntryNamesCollectionInner.GenericFilter = obj => view.ShowMainName || obj.NameType == StoplistEntryNameType.Alternative;
            }
        }
        #endregion


    }
}
