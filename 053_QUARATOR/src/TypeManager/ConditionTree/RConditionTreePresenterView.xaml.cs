/*
 * A user control that shows a condition tree as a one-line summary on a toggle button (trButton)
 * and forwards its own dependency properties to the inner conditionTree control. Changes to
 * ShowAvailableObjects, SelectedTest and SelectedObject are copied to conditionTree as they
 * arrive. A new data provider resets the summary and the selection before the provider is passed
 * on. Whenever the toggle is unchecked, whether by the user or by ClosePopupCommnad, SetContent
 * rebuilds the summary text, the error icon and the tooltip from the tree's view model.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using QUARATOR.Business.Core;
using QUARATOR.Core;
using QUARATOR.Business.DataManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.TypeManager.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.PresentationCore;
using QUARATOR.UICommands;
using QUARATOR.Controls;

namespace QUARATOR.TypeManager.ConditionTree
{
    /// <summary>
    /// Interaction logic for RConditionTreePresenterView.xaml
    /// </summary>
    public partial class RConditionTreePresenterView : UserControl
    {
        #region Поля и свойства

        /// <summary>
        /// Summary shown when the tree is not empty but its SingleResult is null.
        /// </summary>
        public static readonly DependencyProperty TreeTextProperty =
            DependencyProperty.Register("TreeText", typeof(string), typeof(RConditionTreePresenterView),
            new FrameworkPropertyMetadata("Выбор по дереву"));

        public string TreeText
        {
            get { return (string)GetValue(TreeTextProperty); }
            set { SetValue(TreeTextProperty, value); }
        }

        /// <summary>
        /// Summary shown when the tree is empty, and also shown straight after the data provider
        /// changes.
        /// </summary>
        public static readonly DependencyProperty EmptyTextProperty =
            DependencyProperty.Register("EmptyText", typeof(string),
            typeof(RConditionTreePresenterView), new FrameworkPropertyMetadata("Не настроено"));

        public string EmptyText
        {
            get { return (string)GetValue(EmptyTextProperty); }
            set { SetValue(EmptyTextProperty, value); }
        }

        public static readonly DependencyProperty ShowAvailableObjectsProperty =
            DependencyProperty.Register("ShowAvailableObjects", typeof(bool), typeof(RConditionTreePresenterView),
                new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnShowAvailableObjectsChanged)));

        public bool ShowAvailableObjects
        {
            get { return (bool)GetValue(ShowAvailableObjectsProperty); }
            set { SetValue(ShowAvailableObjectsProperty, value); }
        }

        /// <summary>
        /// Passes the new value to the inner tree, but only once conditionTree exists.
        /// </summary>
        private static void OnShowAvailableObjectsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RConditionTreePresenterView conditionTreePresenterView = sender as RConditionTreePresenterView;

            if (conditionTreePresenterView.conditionTree != null)
            {
                conditionTreePresenterView.conditionTree.ShowAvailableObjects = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// The metadata has no default value, so the property starts as null.
        /// </summary>
        public static readonly DependencyProperty SelectedTestProperty =
                                            DependencyProperty.Register("SelectedTest", typeof(RTestValues),
                                            typeof(RConditionTreePresenterView),
                                            new FrameworkPropertyMetadata(OnSelectedTestChanged));

        public RTestValues SelectedTest
        {
            get { return (RTestValues)GetValue(SelectedTestProperty); }
            set { SetValue(SelectedTestProperty, value); }
        }

        /// <summary>
        /// A value that is not an RTestValues reaches the inner tree as null because of the
        /// as-cast.
        /// </summary>
        private static void OnSelectedTestChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RConditionTreePresenterView conditionTreePresenterView = sender as RConditionTreePresenterView;

            if (conditionTreePresenterView.conditionTree != null)
            { conditionTreePresenterView.conditionTree.SelectedTest = e.NewValue as RTestValues; }
        }

        public static readonly DependencyProperty SelectedObjectProperty =
                                        DependencyProperty.Register("SelectedObject", typeof(IObject),
                                        typeof(RConditionTreePresenterView),
                                        new FrameworkPropertyMetadata(null, OnSelectedObjectChanged));

        public IObject SelectedObject
        {
            get { return (IObject)GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }
        private static void OnSelectedObjectChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RConditionTreePresenterView conditionTreePresenterView = sender as RConditionTreePresenterView;

            if (conditionTreePresenterView.conditionTree != null)
            { conditionTreePresenterView.conditionTree.SelectedObject = e.NewValue as IObject; }
        }

        public static readonly DependencyProperty ConditionBuilderDataProviderProperty =
                            DependencyProperty.Register("ConditionBuilderDataProvider", typeof(IConditionBuilderDataProvider),
                            typeof(RConditionTreePresenterView), new FrameworkPropertyMetadata(null,
                                                    OnConditionBuilderDataProviderChanged));
        /// <summary>
        /// The property is registered with the type IConditionBuilderDataProvider, so WPF rejects
        /// any other value in SetValue even though the CLR property is typed object.
        /// </summary>
        public object ConditionBuilderDataProvider
        {
            get { return (IConditionBuilderDataProvider)GetValue(ConditionBuilderDataProviderProperty); }
            set { SetValue(ConditionBuilderDataProviderProperty, value); }
        }
        /// <summary>
        /// Clears the old state before using the new provider. Setting SelectedObject to null also
        /// runs OnSelectedObjectChanged, which clears the tree's SelectedObject. When the new value
        /// is null, the summary stays at EmptyText and the tree keeps its previous provider.
        /// </summary>
        private static void OnConditionBuilderDataProviderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RConditionTreePresenterView conditionTreePresenterView = sender as RConditionTreePresenterView;

            conditionTreePresenterView.treeText.Content = conditionTreePresenterView.EmptyText;
            conditionTreePresenterView.SelectedObject = null;
            conditionTreePresenterView.conditionTree.SelectedNode = null;
            conditionTreePresenterView.conditionTree.SelectedObject = null;

            if (e.NewValue != null && conditionTreePresenterView.conditionTree != null)
            {
                conditionTreePresenterView.conditionTree.ConditionBuilderDataProvider = e.NewValue;
                // Rebuilds the summary right away, without waiting for the toggle to uncheck.
                conditionTreePresenterView.SetContent();
            }
        }

        /// <summary>
        /// Инициализация внутренней панели инструментов
        /// </summary>
        /// <returns></returns>
        private ObservableCollection<Object> GetInnerToolBarSource()
        {
            // The single item closes the popup through the same command instance as the tree's
            // close button.
            ObservableCollection<Object> result = new ObservableCollection<Object>()
                           {
                            //Закрытие попапа
                            new RViewModelMenuItem() {Icon = RResourceDictionary.GetImageSource("X"),
                                                ToolTip = "Закрыть ", ItemCommand = ClosePopupCommnad},
                        };
            return result;
        }
        #endregion

        #region Конструктор

        /// <summary>
        /// Конструктор контрола
        /// </summary>
        public RConditionTreePresenterView()
        {
            // Must come first: trButton and conditionTree are created here and used by the next
            // lines.
            this.InitializeComponent();

            //По закрытию сетим контент
            trButton.Unchecked += new RoutedEventHandler(trButton_UnChecked);

            //Создаем кнопку закрытия
            conditionTree.CloseButton.Command = ClosePopupCommnad;
            // The tree's close button is made visible and reuses ClosePopupCommnad.
            conditionTree.CloseButton.Visibility = Visibility.Visible;
        }

        #endregion

        #region Обработчики событий

        /// <summary>
        /// Runs on every uncheck, so closing by hand or by command both refresh the summary.
        /// </summary>
        void trButton_UnChecked(object sender, RoutedEventArgs e)
        {
            SetContent();
        }

        private void SetContent()
        {
            // Without a view model the label, icon and tooltip keep their previous values.
            if (conditionTree.ViewModel == null)
            { return; }
            // For an empty tree the label is EmptyText. Otherwise it is SingleResult, such as the
            // one result an ELSE-only tree yields, and falls back to TreeText when SingleResult is
            // null.
            treeText.Content = conditionTree.ViewModel.ConditionTree.IsEmpty ? EmptyText : conditionTree.ViewModel.ConditionTree.SingleResult ?? TreeText;
            // The tree's validation text decides the error state; the cast assumes the tree
            // derives from RBaseObjectDataErrorInfo.
            string err = ((RBaseObjectDataErrorInfo)conditionTree.ViewModel.ConditionTree).Error;
            if (!string.IsNullOrEmpty(err))
            {
                treeImage.Source = RResourceDictionary.GetImageSource("error");
                trButton.ToolTip = err;
            }
            else
            {
                // Clearing both values stops an old error icon or tooltip from staying after the
                // tree becomes valid.
                treeImage.Source = null;
                trButton.ToolTip = null;
            }        
        }

        /// <summary>
        /// Обработчик комманды закрытия попапа 
        /// </summary>
        private ICommand _closePopupCommnad;
        public ICommand ClosePopupCommnad
        {
            get
            {
                // Created lazily on first access, so the toolbar item and the tree's close button
                // share one command.
                if (_closePopupCommnad == null)
                {
                    _closePopupCommnad = new RDelegateCommand(closePopup);
                }
                return _closePopupCommnad;
            }
        }

        /// <summary>
        /// Закрыть попап
        /// </summary>
        void closePopup()
        {
            // Unchecking raises Unchecked, which calls SetContent, so closing always refreshes the
            // summary.
            trButton.IsChecked = false;
        }

        #endregion
    }
}
