/*
 * Wraps a Windows Forms grid in a WPF control so it can be used and bound from XAML. The grid is
 * taken from a WindowsFormsHost in the control's template. Most dependency property values are
 * pushed one way into the hosted grid. Selection runs both ways: bound SelectedItems and
 * SelectedItem go into the grid, and the grid's SelectionChanged writes them back. The
 * _innerSelect flag stops each side from echoing the other. The hosted grid exists only after
 * OnApplyTemplate, so the HostedDataGridView getter forces the template to apply. OnApplyTemplate
 * then copies the initial settings, links the parent activity and builds the columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms.Integration;
using System.Collections.ObjectModel;
using System.Diagnostics;

using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Controls.WinForms;
using QUARATOR.Collection;

using QUARATOR.TypeManager;

namespace QUARATOR.Controls.Xaml
{
  public class RDataGridWrapper : System.Windows.Controls.Control
  {
    /// <summary>
    /// Assigned only in OnApplyTemplate from the template's WindowsFormsHost child; null until a
    /// template has been applied.
    /// </summary>
    private RDataGridView _hostedDataGridView;

    #region Поля Зависимостей

    /// <summary>
    /// Defaults to true, so the grid starts read-only unless a value or binding says otherwise.
    /// </summary>
    public static readonly DependencyProperty IsReadOnlyProperty =
        DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(RDataGridWrapper), new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnIsReadOnlyChanged)));

    public static readonly DependencyProperty SqlCollectionBehaviorProperty =
         DependencyProperty.Register("SqlCollectionBehavior", typeof(CollectionBehavior), typeof(RDataGridWrapper), new FrameworkPropertyMetadata(CollectionBehavior.ShowFilterBeforeFull, new PropertyChangedCallback(OnSqlCollectionBehaviorChanged)));

    public static readonly DependencyProperty ShowContextMenuProperty =
        DependencyProperty.Register("ShowContextMenu", typeof(bool), typeof(RDataGridWrapper), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnShowContextMenuChanged)));

    public static readonly DependencyProperty ShowFilterCommandProperty =
        DependencyProperty.Register("ShowFilterCommand", typeof(Core.RDelegateCommand), typeof(RDataGridWrapper), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnShowFilterCommandChanged)));

    public static readonly DependencyProperty RefreshCommandProperty =
        DependencyProperty.Register("RefreshCommand", typeof(Core.RDelegateCommand), typeof(RDataGridWrapper), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnRefreshCommandChanged)));

    public static readonly DependencyProperty ColumnsProperty =
        DependencyProperty.Register("Columns", typeof(RDataColumnCollection), typeof(RDataGridWrapper));



    public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(RDataGridWrapper), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnItemsSourceChanged)));

    /// <summary>
    /// Two-way by default so that a selection made in the grid, written back by
    /// DataGridView_SelectionChanged, reaches a bound view-model collection.
    /// </summary>
    public static readonly DependencyProperty SelectedItemsProperty =
        DependencyProperty.Register("SelectedItems", typeof(ObservableCollectionAdv<object>), typeof(RDataGridWrapper), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnSelectedItemsChanged)));

    public static readonly DependencyProperty SelectedItemProperty =
        DependencyProperty.Register("SelectedItem", typeof(object), typeof(RDataGridWrapper), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnSelectedItemChanged)));

    public static readonly DependencyProperty SelectionModeProperty =
        DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(RDataGridWrapper), new FrameworkPropertyMetadata(SelectionMode.Extended, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnSelectionModeChanged)));

    #endregion

    #region внутреннее свойство поддержки состояния (во время выполения) 

    /// <summary>
    /// Reentrancy guard shared by the selection callbacks and the grid's SelectionChanged handler.
    /// While it is true, a change made on one side is not copied back to the side it came from,
    /// which breaks the property-to-grid-to-property loop.
    /// </summary>
    private bool _innerSelect;

    #endregion

    #region свойства

    public RDataGridView HostedDataGridView
    {
      get
      {
        // If this is read before the template is applied, ApplyTemplate runs OnApplyTemplate. The
        // result can still be null when no template could be applied, which is why the callbacks
        // check it.
        if (_hostedDataGridView == null)
        {
          this.ApplyTemplate();
        }
        return _hostedDataGridView;
      }
    }

    public bool IsReadOnly
    {
      get { return (bool)GetValue(IsReadOnlyProperty); }
      set { SetValue(IsReadOnlyProperty, value); }
    }

    /// <summary>
    /// Callbacks can fire before the template exists, for example from XAML attribute setters.
    /// OnApplyTemplate copies IsReadOnly again once the grid is there.
    /// </summary>
    private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      RDataGridWrapper control = d as RDataGridWrapper;
      if (control.HostedDataGridView != null)
      {
        control.HostedDataGridView.ReadOnly = control.IsReadOnly;
      }
    }

    public CollectionBehavior SqlCollectionBehavior
    {
      get { return (CollectionBehavior)GetValue(SqlCollectionBehaviorProperty); }
      set { SetValue(SqlCollectionBehaviorProperty, value); }
    }

    private static void OnSqlCollectionBehaviorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      RDataGridWrapper control = d as RDataGridWrapper;
      if (control.HostedDataGridView != null)
      {
        control.HostedDataGridView.SqlCollectionBehavior = control.SqlCollectionBehavior;
      }
    }

    public bool ShowContextMenu
    {
      get { return (bool)GetValue(ShowContextMenuProperty); }
      set { SetValue(ShowContextMenuProperty, value); }
    }

    private static void OnShowContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {      
    }    

    public Core.RDelegateCommand ShowFilterCommand
    {
      get { return (Core.RDelegateCommand)GetValue(ShowFilterCommandProperty); }
      set { SetValue(ShowFilterCommandProperty, value); }
    }

    private static void OnShowFilterCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      RDataGridWrapper control = d as RDataGridWrapper;
      control.HostedDataGridView.ShowFilterCommand = control.ShowFilterCommand;
    }

    public Core.RDelegateCommand RefreshCommand
    {
      get { return (Core.RDelegateCommand)GetValue(RefreshCommandProperty); }
      set { SetValue(RefreshCommandProperty, value); }
    }

    private static void OnRefreshCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      RDataGridWrapper control = d as RDataGridWrapper;
      control.HostedDataGridView.RefreshCommand = control.RefreshCommand;
    }

    public RDataColumnCollection Columns
    {
      get { return (RDataColumnCollection)GetValue(ColumnsProperty); }
      set { SetValue(ColumnsProperty, value); }
    }

    /// <summary>
    /// Gets or sets a collection used to generate the content of the control.
    /// </summary>
    public IEnumerable ItemsSource
    {
      get { return (IEnumerable)GetValue(ItemsSourceProperty); }
      set { SetValue(ItemsSourceProperty, value); }
    }

    private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      
      RDataGridWrapper control = d as RDataGridWrapper;

      // The source is handed over as is, including null. The grid keeps its own reference rather
      // than a copy made here.
      control.HostedDataGridView.ItemsSource = control.ItemsSource;

      //Необходимо почистить кэширование фильтров - иначе фильтр нового datagrid - будет как у старого.
      control.HostedDataGridView.FilterViewModel = null;
      control.HostedDataGridView.FilterFormAcivity = null;
    }

    public ObservableCollectionAdv<object> SelectedItems
    {
      get { return (ObservableCollectionAdv<object>)GetValue(SelectedItemsProperty); }
      set
      {
        SetValue(SelectedItemsProperty, value);

      }
    }

    private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      RDataGridWrapper control = d as RDataGridWrapper;

      // Returns when the change came from DataGridView_SelectionChanged, so the grid is not
      // re-selected from the collection it just produced.
      if (control._innerSelect) return;
      control._innerSelect = true;

      control.HostedDataGridView.SelectedItems = control.SelectedItems;
      
      control._innerSelect = false;

    }


    public object SelectedItem
    {
      get { return (object)GetValue(SelectedItemProperty); }
      set
      {
        SetValue(SelectedItemProperty, value);

      }
    }

    private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      RDataGridWrapper control = d as RDataGridWrapper;

      if (control._innerSelect) return;
      control._innerSelect = true;

      control.HostedDataGridView.SelectedItem = control.SelectedItem;

      control._innerSelect = false;

    }

    public SelectionMode SelectionMode
    {
      get { return (SelectionMode)GetValue(SelectionModeProperty); }
      set
      {
        SetValue(SelectionModeProperty, value);


      }
    }

    private static void OnSelectionModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      RDataGridWrapper control = d as RDataGridWrapper;
      if (control.HostedDataGridView == null) return;
      if (control._innerSelect) return;
      control._innerSelect = true;

      // Only the inner grid's MultiSelect flag follows the mode. Multiple and Extended both allow
      // several rows, and Single allows one.
      switch (control.SelectionMode) {
        case SelectionMode.Multiple:case SelectionMode.Extended:
            control.HostedDataGridView.dataGridView.MultiSelect = true;                        
          break;
        default:
            control.HostedDataGridView.dataGridView.MultiSelect = false;
            break;
      }

      
      control._innerSelect = false;
    }
    #endregion

    static RDataGridWrapper()
    {
      // Makes the control look up its default style, and with it the template holding the
      // WindowsFormsHost, by this type rather than by Control.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(RDataGridWrapper), new FrameworkPropertyMetadata(typeof(RDataGridWrapper)));
    }

    public RDataGridWrapper()
      : base()
    {
      // Each instance gets its own collection. A default value in property metadata would be one
      // object shared by every instance.
      Columns = new RDataColumnCollection(this);

    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // The template must contain an element named "WindowsFormsHost" whose Child is an
      // RDataGridView; otherwise an exception is thrown.
      WindowsFormsHost windowsFormsHost = GetTemplateChild("WindowsFormsHost") as WindowsFormsHost;
      if (windowsFormsHost == null) throw new System.Exception("Не найден WindowsFormsHost");
      
      _hostedDataGridView = windowsFormsHost.Child as RDataGridView;
      if (_hostedDataGridView == null) throw new System.Exception("Не найден RDataGridView");
      

      // If an RContentControl is found through Helper.GetParent and its DataContext is an
      // RBaseViewModel, that view model's Activity becomes the grid's ParentActivity. An Activity
      // of another type gives null.
      RContentControl rContentControl = Helper.GetParent<RContentControl>(this);
      if (rContentControl != null)
      {
        RBaseViewModel viewModel = rContentControl.DataContext as RBaseViewModel;
        if (viewModel != null)
        {
          this._hostedDataGridView.ParentActivity = viewModel.Activity as Activity.Core.RBaseActivity;
        }
      }


      // Default property values never raise change callbacks, so the current values are copied
      // onto the new grid here explicitly.
      _hostedDataGridView.SqlCollectionBehavior = this.SqlCollectionBehavior;
      _hostedDataGridView.dataGridView.SelectionChanged += DataGridView_SelectionChanged;
      _hostedDataGridView.dataGridView.ReadOnly = this.IsReadOnly;
      _hostedDataGridView.SelectObjectMode = false;

      // Columns are built from whatever the Columns collection holds at this moment, normally the
      // columns declared in XAML.
      _hostedDataGridView.CreateColumns(this.Columns, this);


    }

    /// <summary>
    /// Mirrors the grid's selection into the dependency properties under the _innerSelect guard.
    /// Equals decides whether SelectedItems is replaced by the grid's collection object. If the
    /// grid's current item differs from SelectedItem, a non-null item is assigned. A null item
    /// clears SelectedItems instead. Example: the bound SelectedItem is A and the grid's selection
    /// is emptied, so HostedDataGridView.SelectedItem is null and SelectedItems.Clear() runs.
    /// </summary>
    private void DataGridView_SelectionChanged(object sender, EventArgs e)
    {
      if (_innerSelect) return;
      _innerSelect = true;
      try
      {
        if (((object)SelectedItems == null)||(!((object)SelectedItems).Equals(HostedDataGridView.SelectedItems)))
          SelectedItems = HostedDataGridView.SelectedItems;
        if (SelectedItem == null || !SelectedItem.Equals(HostedDataGridView.SelectedItem))
        {
          if (HostedDataGridView.SelectedItem != null)
            SelectedItem = HostedDataGridView.SelectedItem;
          else
            SelectedItems.Clear();
        }
      }
      finally
      {
        // The finally block resets the guard even if a setter or bound code throws, so later
        // selection changes are not ignored forever.
        _innerSelect = false;
      }
    }

    protected override void OnAccessKey(AccessKeyEventArgs e)
    {
      base.OnAccessKey(e);
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      base.OnPreviewKeyDown(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
    }



  }

  /// <summary>
  /// Holds WPF DataGridColumn definitions declared in XAML; RDataGridWrapper passes it to the
  /// hosted grid's CreateColumns. The parameterless constructor leaves _wrapper null.
  /// </summary>
  public class RDataColumnCollection : ObservableCollection<DataGridColumn>
  {
    RDataGridWrapper _wrapper;
    public RDataColumnCollection(RDataGridWrapper wrapper)
      : base()
    {
      _wrapper = wrapper;
    }

    public RDataColumnCollection()
    {
    }


    protected override void InsertItem(int index, DataGridColumn rDataGridColumn)
    {
      base.InsertItem(index, rDataGridColumn);
    }

  }


}
