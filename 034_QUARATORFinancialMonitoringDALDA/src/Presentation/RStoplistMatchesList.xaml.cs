/*
 * Holds a list of stop-list matches, the selected match and a read-only flag for the remark column
 * as dependency properties, so a parent view can bind them and this control's XAML can use them.
 * Changes to the list and to the flag are passed on through the base class's RaisePropertyChanged,
 * so bindings that listen for that notification also update. The selected match has no such
 * callback.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// View для отображения результата расследования
    /// </summary>
    public partial class RStoplistMatchesList : RObservableContentControl
    {
        public RStoplistMatchesList()
        {
            InitializeComponent();
        }

        #region Public properties

        #region Dependency properties

        /// <summary>
        /// Список совпадений
        /// </summary>
        public static readonly DependencyProperty StoplistMatchesProperty =
            DependencyProperty.Register("StoplistMatches", typeof(StopListMatchCollection),
                                        typeof(RStoplistMatchesList),
                                        new UIPropertyMetadata(new PropertyChangedCallback(OnStoplistMatchesChanged)));

        /// <summary>
        /// XAML bindings read and write through GetValue/SetValue on the registered property, not
        /// through this wrapper, so logic added to these accessors would be skipped by bindings.
        /// </summary>
        public StopListMatchCollection StoplistMatches
        {
            get { return (StopListMatchCollection)GetValue(StoplistMatchesProperty); }
            set { SetValue(StoplistMatchesProperty, value); }
        }

        /// <summary>
        /// Выбранная запись
        /// </summary>
        public static readonly DependencyProperty SelectedStoplistMatchProperty =
            DependencyProperty.Register("SelectedStoplistMatch", typeof(StopListMatchViewModel),
                                        typeof(RStoplistMatchesList),
                                        new UIPropertyMetadata());

        /// <summary>
        /// No change callback is registered here, so changing the selection never calls
        /// RaisePropertyChanged.
        /// </summary>
        public StopListMatchViewModel SelectedStoplistMatch
        {
            get { return (StopListMatchViewModel)GetValue(SelectedStoplistMatchProperty); }
            set { SetValue(SelectedStoplistMatchProperty, value); }
        }

        /// <summary>
        /// WPF calls this when the StoplistMatches value itself is replaced, including with null;
        /// adding or removing items in the same collection does not call it.
        /// </summary>
        private static void OnStoplistMatchesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as RStoplistMatchesList;
            view.RaisePropertyChanged(() => view.StoplistMatches);
        }

        /// <summary>
        /// Доступность редактирования примечания
        /// </summary>
        public static readonly DependencyProperty IsRemarkColumnReadOnlyProperty =
            DependencyProperty.Register("IsRemarkColumnReadOnly", typeof(bool),
                                        typeof(RStoplistMatchesList),
                                        new UIPropertyMetadata(false, new PropertyChangedCallback(OnIsRemarkColumnReadOnlyChanged)));

        /// <summary>
        /// The default is false, so the remark column stays editable unless a caller sets this.
        /// </summary>
        public bool IsRemarkColumnReadOnly
        {
            get { return (bool)GetValue(IsRemarkColumnReadOnlyProperty); }
            set { SetValue(IsRemarkColumnReadOnlyProperty, value); }
        }

        /// <summary>
        /// Works like OnStoplistMatchesChanged: the property is named to RaisePropertyChanged
        /// through the lambda.
        /// </summary>
        private static void OnIsRemarkColumnReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as RStoplistMatchesList;
            view.RaisePropertyChanged(() => view.IsRemarkColumnReadOnly);
        }
        
        #endregion

        #endregion
    }
}
