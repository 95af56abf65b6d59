/*
 * Hosts a condition tree editor whose view model is created from the data provider given to the
 * control. Setting ConditionBuilderDataProvider builds an RConditionTreeViewModel and makes it the
 * data context of mainGrid. It then passes the model through the ViewModel setter, which
 * subscribes to it, hands it the current SelectedTest and fills the toolbar. The toolbar list is
 * built on first read from fixed items bound to the view model's ConditionNodeCommand, followed by
 * any external items. SelectedObject and SelectedNode flow out of the view model into the
 * control's dependency properties, while SelectedTest flows in from the control.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using QUARATOR.Business.Core;
using QUARATOR.TypeManager.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Controls.Xaml;
using QUARATOR.PresentationCore;
using QUARATOR.TypeManager;

namespace QUARATOR.TypeManager.ConditionTree
{
    public partial class RCondTreeEdit : UserControl
    {
        private ObservableCollection<object> addedToolBarMenuItems = new ObservableCollection<object>();

        public static readonly DependencyProperty ExternalToolBarSourceProperty =
            DependencyProperty.Register("ExternalToolBarSource", typeof(ObservableCollection<object>), typeof(RCondTreeEdit),
            new UIPropertyMetadata(OnExternalToolBarSourceChanged));

        /// <summary>
        /// Defaults to true when nothing sets it; it has no callback, so it serves only bindings.
        /// </summary>
        public static readonly DependencyProperty ShowAvailableObjectsProperty =
            DependencyProperty.Register("ShowAvailableObjects", typeof(bool), typeof(RCondTreeEdit),
            new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty SelectedNodeProperty =
            DependencyProperty.Register("SelectedNode", typeof(RBaseConditionTreeNode), typeof(RCondTreeEdit),
            new FrameworkPropertyMetadata(OnSelectedNodeChanged));

        public static readonly DependencyProperty SelectedTestProperty =
            DependencyProperty.Register("SelectedTest", typeof(RTestValues), typeof(RCondTreeEdit),
            new FrameworkPropertyMetadata(OnSelectedTestChanged));

        /// <summary>
        /// Written from the view model's PropertyChanged; it has no callback, so a value set from
        /// outside is not passed to the view model.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register("SelectedObject", typeof(IObject), typeof(RCondTreeEdit), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty ConditionBuilderDataProviderProperty =
            DependencyProperty.Register("ConditionBuilderDataProvider", typeof(IConditionBuilderDataProvider), typeof(RCondTreeEdit), 
            new FrameworkPropertyMetadata(OnConditionBuilderDataProviderChanged));

        public RCondTreeEdit()
        {
            InitializeComponent();
        }

        private ObservableCollection<object> toolBarSource;
        /// <summary>
        /// Built lazily: the fixed items come first and the entries of ExternalToolBarSource are
        /// appended after them. The set accessor replaces the whole list without rebuilding it.
        /// </summary>
        public ObservableCollection<object> ToolBarSource
        {
            get
            {
                if (toolBarSource == null)
                {
                    // GetInnerToolBarSource reads ViewModel.ConditionNodeCommand, so a view model
                    // must exist by the first read; the ViewModel setter reads this only after
                    // assigning a non-null one.
                    toolBarSource = this.GetInnerToolBarSource();
                    if (this.ExternalToolBarSource != null)
                    {
                        toolBarSource.AddRange((IEnumerable<object>)ExternalToolBarSource);
                    }
                }
                return toolBarSource;
            }
            set
            {
                toolBarSource = value;
            }
        }

        public ObservableCollection<object> ExternalToolBarSource
        {
            get
            {
                return base.GetValue(ExternalToolBarSourceProperty) as ObservableCollection<object>;
            }
            set
            {
                base.SetValue(ExternalToolBarSourceProperty, value);
            }
        }
        private static void OnExternalToolBarSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Items from an earlier external source are never removed, so after a replacement the
            // old entries stay in the toolbar beside the new ones.
            RCondTreeEdit owner = sender as RCondTreeEdit;
            // If ToolBarSource has not been built yet, the first read will append
            // ExternalToolBarSource, which now holds the new value, so nothing is added here.
            if (owner.toolBarSource != null) owner.ToolBarSource.AddRange(e.NewValue as IEnumerable<object>);
        }

        /// <summary>
        /// Each call returns new item objects bound to the current view model's command; the getter
        /// above calls it only once, and the ViewModel setter moves these items onto the command of
        /// a view model that replaces it.
        /// </summary>
        private ObservableCollection<object> GetInnerToolBarSource()
        {
            // Six RViewModelMenuItem buttons share one command and differ only by the parameter
            // string the view model receives; the last entry renders through TreeValidateTemplate
            // with this control as its binding object.
            return new ObservableCollection<object>()
            {
                new RViewModelMenuItem()
                {
                    Header="IF",
                    ToolTip="Добавить условие к выделенному узлу",
                    ItemCommand = ViewModel.ConditionNodeCommand,
                    ItemCommandParameter = "AddCondition"
                },
                new RViewModelMenuItem()
                {
                    Header="ELSE",
                    ToolTip="Добавить узел else",
                    ItemCommand = ViewModel.ConditionNodeCommand,
                    ItemCommandParameter = "AddElse"
                },
                new RViewModelMenuItem()
                {
                    Header="FUN",
                    ToolTip="Добавить Функцию",
                    ItemCommand = ViewModel.ConditionNodeCommand,
                    ItemCommandParameter = "AddFun"
                },
                new RViewModelMenuItem()
                {
                    Icon = RResourceDictionary.GetImageSource("edit"),
                    ToolTip="Редактировать условие выделенного узела",
                    ItemCommand = ViewModel.ConditionNodeCommand,
                    ItemCommandParameter = "Edit"
                },
                new RViewModelMenuItem()
                {
                    Icon = RResourceDictionary.GetImageSource("delete"),
                    ToolTip="Удалить выделенный узел",
                    ItemCommand = ViewModel.ConditionNodeCommand,
                    ItemCommandParameter = "Delete"
                },
                new RViewModelMenuItem()
                {
                    Header="TEST",
                    ToolTip="Тестовое выполнение условий",
                    ItemCommand = ViewModel.ConditionNodeCommand,
                    ItemCommandParameter = "Test"
                },
                new RAdvansedMenuItemViewModel()
                {
                    BindingObject=this,
                    ItemTemplateName="TreeValidateTemplate"
                }

            };
        }

        public bool ShowAvailableObjects
        {
            get
            {
                return (bool)base.GetValue(ShowAvailableObjectsProperty);
            }
            set
            {
                base.SetValue(ShowAvailableObjectsProperty, value);
            }
        }


        public RBaseConditionTreeNode SelectedNode
        {
            get
            {
                return (RBaseConditionTreeNode)base.GetValue(SelectedNodeProperty);
            }
            set
            {
                base.SetValue(SelectedNodeProperty, value);
            }
        }
        private static void OnSelectedNodeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public RTestValues SelectedTest
        {
            get
            {
                return (RTestValues)base.GetValue(SelectedTestProperty);
            }
            set
            {
                base.SetValue(SelectedTestProperty, value);
            }
        }
        private static void OnSelectedTestChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Without a view model the value simply stays in the dependency property until the
            // ViewModel setter picks it up.
            RCondTreeEdit owner = sender as RCondTreeEdit;
            if (owner.ViewModel != null) owner.ViewModel.SelectedTest = e.NewValue as RTestValues;
        }
        
        public IObject SelectedObject
        {
            get
            {
                return (IObject)base.GetValue(SelectedObjectProperty);
            }
            set
            {
                base.SetValue(SelectedObjectProperty, value);
            }
        }
        /// <summary>
        /// Typed as object, but the dependency property is registered for
        /// IConditionBuilderDataProvider, so WPF rejects values of other types when they are set.
        /// </summary>
        public object ConditionBuilderDataProvider
        {
            get
            {
                return (IConditionBuilderDataProvider)base.GetValue(ConditionBuilderDataProviderProperty);
            }
            set
            {
                base.SetValue(ConditionBuilderDataProviderProperty, value);
            }
        }
        private static void OnConditionBuilderDataProviderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RCondTreeEdit owner = sender as RCondTreeEdit;
            // A null provider leaves the current view model in place; each non-null provider
            // replaces it with a new one, and mainGrid's data context follows.
            if (e.NewValue != null)
            {
                owner.ViewModel = new RConditionTreeViewModel(e.NewValue as IConditionBuilderDataProvider);
                owner.mainGrid.DataContext = owner.ViewModel;
            }
        }
        private RConditionTreeViewModel _viewModel;
        public RConditionTreeViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                // Kept so that toolbar items bound to the outgoing view model's command can be
                // found below.
                RConditionTreeViewModel oldViewModel = _viewModel;
                // Unsubscribing stops a replaced view model from still writing SelectedObject and
                // SelectedNode into this control.
                if (_viewModel != null) _viewModel.PropertyChanged -= _viewModel_PropertyChanged;
                _viewModel = value;
                // Assigning null skips everything below, so the toolbar keeps items bound to the
                // previous view model's command.
                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged += _viewModel_PropertyChanged;
                    // Catches up on a test set before this view model existed, which
                    // OnSelectedTestChanged could not pass on.
                    _viewModel.SelectedTest = this.SelectedTest;
                    // Runs only on replacement, and only after the list exists; otherwise the list
                    // is built later against the new view model. Items are matched by reference to
                    // the old ConditionNodeCommand, so external items carrying other commands keep
                    // theirs.
                    if (oldViewModel != null && toolBarSource != null)
                    {
                        foreach (object item in toolBarSource)
                        {
                            RViewModelMenuItem menuItem = item as RViewModelMenuItem;
                            if (menuItem != null && object.ReferenceEquals(menuItem.ItemCommand, oldViewModel.ConditionNodeCommand))
                                menuItem.ItemCommand = _viewModel.ConditionNodeCommand;
                        }
                    }
                    // On the first assignment this read builds the list; later assignments hand
                    // the toolbar the same list again.
                    toolBar.ItemsSource = this.ToolBarSource;
                }
            }
        }

        private void _viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedObject")
            {
                // A SelectedObject that is not an IObject reaches the control as null.
                IObject obj = this.ViewModel.SelectedObject as IObject;
                this.SelectedObject = obj;
            }
            if (e.PropertyName == "SelectedNode")
            {
                // Copied in one direction only: OnSelectedNodeChanged has an empty body, so
                // setting SelectedNode on the control does not change the view model's selection.
                this.SelectedNode = this.ViewModel.SelectedNode;
            }
        }
    }

}
