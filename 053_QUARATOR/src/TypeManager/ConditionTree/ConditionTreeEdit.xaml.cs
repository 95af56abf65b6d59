/*
 * A WPF control for editing a condition tree, whose toolbar, selection and bindings all depend on
 * a view model built from a data provider. Setting ConditionBuilderDataProvider creates an
 * RConditionTreeViewModel, filters its available functions and makes it the DataContext of
 * mainGrid. Assigning ViewModel subscribes to its PropertyChanged, copies TreeMode and
 * SelectedTest into it and rebuilds the toolbar. View model changes to SelectedObject and
 * SelectedNode are mirrored back into this control's dependency properties. TreeMode and any
 * AddNodeCommand should be set before the provider, because the toolbar reads them only when it is
 * built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.Core;
using QUARATOR.Core.Functions;
using QUARATOR.Core.Objects;
using QUARATOR.Core.Types;
using QUARATOR.Core.Collections;
using System.Collections;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager.Common;
using QUARATOR.Controls;
using QUARATOR.Business.Core;

namespace QUARATOR.TypeManager.ConditionTree
{
	/// <summary>
	/// Interaction logic for ConditionTreeEdit.xaml
	/// </summary>
	public partial class RConditionTreeEdit : ContentControl
	{
		#region Инструментальная панель

		public static readonly DependencyProperty IsReadOnlyProperty =
	        DependencyProperty.Register("IsReadOnly", typeof(Boolean), typeof(RConditionTreeEdit), new FrameworkPropertyMetadata(true));

		public bool IsReadOnly
		{
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}
		
       /// <summary>
       /// Defaults to true. It is read only when a view model is assigned and when the toolbar is
       /// built, so changing it later neither rebuilds the toolbar nor updates the view model.
       /// </summary>
       public static readonly DependencyProperty TreeModeProperty =
           DependencyProperty.Register("TreeMode", typeof(Boolean), typeof(RConditionTreeEdit), new FrameworkPropertyMetadata(true ));

       public bool TreeMode
       {
           get { return (bool)GetValue(TreeModeProperty); }
           set { SetValue(TreeModeProperty, value); }
       }		

       
		#region AddNodeCommand

		/// <summary>
		/// Holds either the lazily created default command or whatever AddNodeCommand was last set
		/// to, so addNodeCommand returns the external command once one is supplied.
		/// </summary>
		private ICommand _addNodeCommand;
		public ICommand addNodeCommand
		{
			// The default command adds a child to SelectedNode and is enabled only while a node is
			// selected.
			get { return _addNodeCommand ?? (_addNodeCommand = new RDelegateCommand((p) => OnAddCommand(p), (p)=>CanConditionAdd(p) )); }
		}
		private bool CanConditionAdd(object p)
		{
			return SelectedNode != null;
		}
		private void OnAddCommand(object p )
		{
			// The command parameter is passed through unchanged; CanConditionAdd guarantees
			// SelectedNode is non-null when the command runs through its CanExecute check.
			SelectedNode.AddNode(p);
		}

		public static readonly DependencyProperty AddNodeCommandProperty = DependencyProperty.Register("AddNodeCommand", typeof(ICommand), typeof(RConditionTreeEdit),
			new UIPropertyMetadata(OnAddNodeCommandChanged));
		public ICommand AddNodeCommand
		{
			get { return (ICommand)GetValue(AddNodeCommandProperty); }
			set { SetValue(AddNodeCommandProperty, value); }
		}
		/// <summary>
		/// Replaces the backing field rather than wrapping it. A toolbar item built earlier keeps
		/// its reference to the previous command until the toolbar is rebuilt.
		/// </summary>
		private static void OnAddNodeCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RConditionTreeEdit sender = d as RConditionTreeEdit;
			sender._addNodeCommand = e.NewValue as ICommand;
		}

		#endregion

		//--------------------------------------------------------------------
		#region ToolBarSource

		private ObservableCollection<object> _toolBarSource;

		/// <summary>
		/// Built lazily on first read: the inner items come first, then the external ones. Setting
		/// the property to null makes the next read rebuild the whole list.
		/// </summary>
		public ObservableCollection<object> ToolBarSource
		{
			get
			{
				if (_toolBarSource == null)
				{
					_toolBarSource = new ObservableCollection<object>();
					SetToolBarSource();
				}
				return _toolBarSource;
			}

			set { _toolBarSource = value; }
		}
		private void SetToolBarSource()
		{
			// GetInnerToolBarSource clears the collection and reads
			// ViewModel.ConditionNodeCommand, so the first build needs a view model to be
			// assigned.
			GetInnerToolBarSource(_toolBarSource); // код по умолчанию
			// External items are appended after the built-in ones, so they always appear at the
			// end of the toolbar.
			if (ExternalToolBarSource != null) _toolBarSource.AddRange(ExternalToolBarSource);
		}


		#endregion

		#region ExternalToolBarSource

		public static readonly DependencyProperty ExternalToolBarSourceProperty = DependencyProperty.Register("ExternalToolBarSource",
			typeof(ObservableCollection<object>), typeof(RConditionTreeEdit), new UIPropertyMetadata(OnExternalToolBarSourceChanged));

		public ObservableCollection<object> ExternalToolBarSource
		{
			get { return (ObservableCollection<object>)GetValue(ExternalToolBarSourceProperty); }
			set { SetValue(ExternalToolBarSourceProperty, value); }
		}

		/// <summary>
		/// When the external collection changes while a view model exists, the new items are
		/// appended to the current toolbar; earlier external items stay. With no view model,
		/// nothing happens here, and the items are picked up at the next rebuild.
		/// </summary>
		private static void OnExternalToolBarSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			RConditionTreeEdit view = sender as RConditionTreeEdit;
			if (view.ViewModel != null) view.ToolBarSource.AddRange(e.NewValue as IEnumerable<object>); // пользователь меняет на ходу возможности тулбара
		}

		#endregion

		private ObservableCollection<object> addedToolBarMenuItems = new ObservableCollection<object>();
		/// <summary>
		/// Every item except the validation entry and the flat-mode add button sends a string
		/// parameter to the single ViewModel.ConditionNodeCommand, which dispatches on that string.
		/// For example, the up button sends "Up" in tree mode but "NodeUp" in flat mode.
		/// </summary>
		private void GetInnerToolBarSource(ObservableCollection<object> source)
		{
			source.Clear();

			// Tree mode offers condition, else and function insertion, editing, testing,
			// validation, clearing the selection and moving nodes in four directions. Flat mode
			// offers only add, up, down and delete.
			if ( TreeMode )
			{
                source.Add(new RViewModelMenuItem { Header = "IF", ToolTip = "Добавить условие к выделенному узлу", ItemCommand = ViewModel.ConditionNodeCommand, ItemCommandParameter = "AddCondition" });
                source.Add(new RViewModelMenuItem { Header = "ELSE", ToolTip = "Добавить узел else", ItemCommand = ViewModel.ConditionNodeCommand, ItemCommandParameter = "AddElse" });
                source.Add(new RViewModelMenuItem { Header = "FUN", ToolTip = "Добавить Функцию", ItemCommand = ViewModel.ConditionNodeCommand, ItemCommandParameter = "AddFun" });
                source.Add(new RViewModelMenuItem { Icon = QUARATOR.Controls.Images.Edit16X16BitmapImage, ToolTip = "Редактировать условие выделенного узела", ItemCommand = ViewModel.ConditionNodeCommand, ItemCommandParameter = "Edit" });
                source.Add(new RViewModelMenuItem { Icon = QUARATOR.Controls.Images.Delete16X16BitmapImage, ToolTip = "Удалить выделенный узел", ItemCommand = ViewModel.ConditionNodeCommand, ItemCommandParameter = "Delete" });
                source.Add(new RViewModelMenuItem { Header = "TEST", ToolTip = "Тестовое выполнение условий", ItemCommand = ViewModel.ConditionNodeCommand, ItemCommandParameter = "Test" });//с заданными тестовыми параметрами
                // This entry is rendered by the named template and bound to this control rather
                // than to a command.
                source.Add(new RAdvansedMenuItemViewModel { BindingObject = this, ItemTemplateName = "TreeValidateTemplate" });
                source.Add(new RViewModelMenuItem { Icon = QUARATOR.Controls.Images.Refresh16X16BitmapImage, ToolTip = "Очистить выделение", ItemCommand = ViewModel.ConditionNodeCommand, ItemCommandParameter = "Cleer" });
                source.Add(new RViewModelMenuItem { Icon = QUARATOR.Controls.Images.Up16X16BitmapImage, ToolTip = "Выделенный узел вверх", ItemCommand = ViewModel.ConditionNodeCommand, ItemCommandParameter = "Up" });
                source.Add(new RViewModelMenuItem { Icon = QUARATOR.Controls.Images.Down16X16BitmapImage, ToolTip = "Выделенный узел ввниз", ItemCommand = ViewModel.ConditionNodeCommand, ItemCommandParameter = "Down" });
                source.Add(new RViewModelMenuItem { Icon = QUARATOR.Controls.Images.Left16X16BitmapImage, ToolTip = "Выделенный узел влево", ItemCommand = ViewModel.ConditionNodeCommand, ItemCommandParameter = "Left"});
                source.Add(new RViewModelMenuItem { Icon = QUARATOR.Controls.Images.Right16X16BitmapImage, ToolTip = "Выделенный узел впараво", ItemCommand = ViewModel.ConditionNodeCommand, ItemCommandParameter = "Right" });
			}
			else
			{
                // In flat mode, adding goes through addNodeCommand, captured at build time, so it
                // acts on this control's SelectedNode instead of the view model command.
                source.Add(new RViewModelMenuItem { Icon = QUARATOR.Controls.Images.Plus16X16BitmapImage, ToolTip = "Добавить узел ", ItemCommand = addNodeCommand });
                source.Add(new RViewModelMenuItem { Icon = QUARATOR.Controls.Images.Up16X16BitmapImage, ToolTip = "Выделенный узел вверх", ItemCommand = ViewModel.ConditionNodeCommand, ItemCommandParameter = "NodeUp" });
                source.Add(new RViewModelMenuItem { Icon = QUARATOR.Controls.Images.Down16X16BitmapImage, ToolTip = "Выделенный узел ввниз", ItemCommand = ViewModel.ConditionNodeCommand, ItemCommandParameter = "NodeDown" });
                source.Add(new RViewModelMenuItem { Icon = QUARATOR.Controls.Images.Delete16X16BitmapImage, ToolTip = "Удалить выделенный узел", ItemCommand = ViewModel.ConditionNodeCommand, ItemCommandParameter = "NodeDelete" });
			}
		}


		#endregion

		public static readonly DependencyProperty ShowAvailableObjectsProperty =
			DependencyProperty.Register("ShowAvailableObjects", typeof(Boolean), typeof(RConditionTreeEdit), new FrameworkPropertyMetadata(true));

		public bool ShowAvailableObjects
		{
			get { return (bool)GetValue(ShowAvailableObjectsProperty); }
			set { SetValue(ShowAvailableObjectsProperty, value); }
		}

		//---------------------------------------------------------
		public static readonly DependencyProperty SelectedNodeProperty =
			DependencyProperty.Register("SelectedNode", typeof(RBaseConditionTreeNode), typeof(RConditionTreeEdit), new FrameworkPropertyMetadata(OnSelectedNodeChanged));

		public RBaseConditionTreeNode SelectedNode
		{
			get { return (RBaseConditionTreeNode)GetValue(SelectedNodeProperty); }
			set { SetValue(SelectedNodeProperty, value); }
		}
		private static void OnSelectedNodeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
		}
        //--------------------------------------------------------------------------------
        #region SelectedTest
 
        public static readonly DependencyProperty SelectedTestProperty = DependencyProperty.Register("SelectedTest", 
            typeof (RTestValues), typeof(RConditionTreeEdit), 
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnSelectedTestChanged)));
        public RTestValues SelectedTest
        {
            get { return (RTestValues)GetValue(SelectedTestProperty); }
            set { SetValue(SelectedTestProperty, value); }
        }

        /// <summary>
        /// Pushed into the view model only if one exists. Otherwise the ViewModel setter copies the
        /// current value when a view model is assigned, so either order of setting works.
        /// </summary>
        private static void OnSelectedTestChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RConditionTreeEdit view = sender as RConditionTreeEdit;
            if (view.ViewModel != null)
            {
                view.ViewModel.SelectedTest = e.NewValue as RTestValues;
            }
        }


        #endregion
		//--------------------------------------------------------------------------------
		#region SelectedObject
		// SelectedObject - обозначает объект, на котором назодится узел условия
		public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register("SelectedObject", typeof(IObject), typeof(RConditionTreeEdit),
			new FrameworkPropertyMetadata(null));

		public IObject SelectedObject
		{
			get { return (IObject)GetValue(SelectedObjectProperty); }
			set { SetValue(SelectedObjectProperty, value ); }
		}
		#endregion
		//---------------------------------------------------------
		#region DataProvider

		public static readonly DependencyProperty ConditionBuilderDataProviderProperty = DependencyProperty.Register("ConditionBuilderDataProvider",
			typeof(IConditionBuilderDataProvider), typeof(RConditionTreeEdit),
			new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnConditionBuilderDataProviderChanged)));

		/// <summary>
		/// Exposed as object, but the dependency property is registered as
		/// IConditionBuilderDataProvider. WPF therefore rejects values of any other type, and the
		/// getter casts back.
		/// </summary>
		public object ConditionBuilderDataProvider
		{
            get { return (IConditionBuilderDataProvider)GetValue(ConditionBuilderDataProviderProperty); }
			set { SetValue(ConditionBuilderDataProviderProperty, value); }
		}

		private static void OnConditionBuilderDataProviderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
            RConditionTreeEdit conditionTreeEdit = sender as RConditionTreeEdit;
            if (e.NewValue != null)
            {
                // A new provider always creates a fresh view model. Through the ViewModel setter,
                // this detaches the previous view model and rebuilds the toolbar.
                conditionTreeEdit.ViewModel = new RConditionTreeViewModel(e.NewValue as IConditionBuilderDataProvider);
                // Keeps only those entries of RBaseFunction.AllFunctionList for which
                // BitUtility.BitGet, applied to the function's Tags and the tree's
                // AvaiableFunctionTags, returns true.
                conditionTreeEdit.ViewModel.ConditionTree.AvailableFunctions = RBaseFunction.AllFunctionList.FindAll(x => BitUtility.BitGet(x.Tags, conditionTreeEdit.ViewModel.ConditionTree.AvaiableFunctionTags));
                // Bindings in mainGrid see the view model only from this point on, because the
                // constructor left the DataContext null.
                conditionTreeEdit.mainGrid.DataContext = conditionTreeEdit.ViewModel;
            }
            else
            {
                // The DataContext is cleared first so that bindings let go before the view model's
                // state is nulled.
                conditionTreeEdit.mainGrid.DataContext = null;
                if (conditionTreeEdit.ViewModel != null)
                {
                    // These fields are cleared while the handler is still subscribed, before
                    // ViewModel is set to null.
                    conditionTreeEdit.ViewModel.ConditionTree = null;
                    conditionTreeEdit.ViewModel.SelectedObject = null;
                    conditionTreeEdit.ViewModel.SelectedNode = null;
                }
                conditionTreeEdit.SelectedNode = null;
                conditionTreeEdit.SelectedObject = null;
                // Setting null unsubscribes from PropertyChanged and leaves the toolbar as it was,
                // because the rebuild runs only for a non-null view model.
                conditionTreeEdit.ViewModel = null;
            }
        }
        #endregion
		//---------------------------------------------------------
		#region ViewModel
        public RConditionTreeViewModel ViewModel
        {
            get { return _viewModel; }

            set
            {
                // Detaching the old view model prevents its later property changes from
                // overwriting this control's SelectedObject and SelectedNode.
                if (_viewModel != null) _viewModel.PropertyChanged -= new PropertyChangedEventHandler(_viewModel_PropertyChanged);
                _viewModel = value;
                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged += new PropertyChangedEventHandler(_viewModel_PropertyChanged);
                    _viewModel.TreeMode = this.TreeMode;
                    _viewModel.SelectedTest = SelectedTest;
                    // Nulling the list before reading ToolBarSource forces a rebuild against the
                    // new view model's command and the current TreeMode.
                    ToolBarSource = null;
                    toolBar.ItemsSource = ToolBarSource;

                }
            }
        }
		/// <summary>
		/// Only these two property names are mirrored; the view model's other changes are ignored
		/// here.
		/// </summary>
		void _viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "SelectedObject")
            {
                // If the view model's value is not an IObject, SelectedObject becomes null.
                IObject o = ViewModel.SelectedObject as IObject;
                this.SelectedObject = o;
             }

            if (e.PropertyName == "SelectedNode")
                this.SelectedNode = ViewModel.SelectedNode;
		}
        private RConditionTreeViewModel _viewModel;
        #endregion

		//---------------------------------------------------------
		public RConditionTreeEdit()
		{
			InitializeComponent();
			// Starts with no DataContext, so bindings in mainGrid stay empty until a provider is
			// supplied.
			mainGrid.DataContext = null;
		}

		/// <summary>
		/// Selects the clicked element's node in the view model, and PropertyChanged then mirrors
		/// it back into SelectedNode. A DataContext that is not a node clears the selection, and
		/// without a view model the click is ignored.
		/// </summary>
		private void RObjectViewer_MouseDown(object sender, MouseButtonEventArgs e)
		{
			FrameworkElement se = sender as FrameworkElement;

			if (se != null && ViewModel != null)
			{
				ViewModel.SelectedNode = se.DataContext as RBaseConditionTreeNode;
			}
		}
	}
}
