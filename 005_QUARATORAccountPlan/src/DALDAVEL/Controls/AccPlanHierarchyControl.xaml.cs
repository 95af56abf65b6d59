/*
 * A user control around a tree view of simple account plan accounts, plus converters for account
 * level visibility and resident status text. SelectedElement syncs in both directions: a tree
 * selection writes it, and setting it from outside selects the matching node. To do that it walks
 * the account's parent chain in the shared cached collection and expands tree items level by
 * level. Tree item containers are generated lazily, so that walk can stop partway and restart from
 * a generator's StatusChanged event. A scroll handler restores the horizontal offset after
 * bring-into-view requests, so selecting a deep node does not shift the tree sideways.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using QUARATOR.Controls;
using QUARATOR.AccountPlan.Models;
using QUARATOR.AccountPlan.Applications.ViewModels;

namespace QUARATOR.AccountPlan.DALDAVEL.Controls
{
    /// <summary>
    /// Interaction logic for AccPlanHierarchyControl.xaml
    /// </summary>
    public partial class AccPlanHierarchyControl : UserControl
    {
		/// <summary>
		/// Has no change callback; it is only stored for binding.
		/// </summary>
		public static readonly DependencyProperty AccCollectionProperty =
            DependencyProperty.Register("AccCollection",
                                        typeof(ICollectionView),
                                        typeof(AccPlanHierarchyControl));
		
		/// <summary>
		/// Every change goes through PropertyChangedCallback, so a selection set in code is shown
		/// in the tree.
		/// </summary>
		public static readonly DependencyProperty SelectedElementProperty =
            DependencyProperty.Register("SelectedElement",
                                        typeof(RSimpleAccPlanAccount),
                                        typeof(AccPlanHierarchyControl),
                                        new PropertyMetadata(null, PropertyChangedCallback));
		
		public static readonly DependencyProperty TreeContextMenuProperty =
            DependencyProperty.Register("TreeContextMenu",
										typeof(ContextMenu),
                                        typeof(AccPlanHierarchyControl));
		
		/// <summary>
		/// Horizontal offset captured on a bring-into-view request and restored by the next
		/// ScrollChanged while _treeViewResetHorizScroll is set.
		/// </summary>
		private double _treeViewHorizScrollPos = 0;
        private bool _treeViewResetHorizScroll = false;
        /// <summary>
        /// Found lazily by name in the tree's template, which exists only after the template is
        /// applied.
        /// </summary>
        private ScrollViewer _treeViewScrollViewer = null;
		
        public AccPlanHierarchyControl()
        {
            InitializeComponent();
			// The root generator is watched, so a selection set before the top-level containers
			// exist is applied once they are generated.
			this.tvHierarchy.ItemContainerGenerator.StatusChanged += contGen_StatusChanged;
        }
		
		public ICollectionView AccCollection 
		{
			get { return (ICollectionView)GetValue(AccCollectionProperty); }
            set 
			{
				SetValue(AccCollectionProperty, value);
			}
		}
		
		public RSimpleAccPlanAccount SelectedElement 
		{
			get { return (RSimpleAccPlanAccount)GetValue(SelectedElementProperty); }
            set
			{
				SetValue(SelectedElementProperty, value);
			}
		}
		
		static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
			if (dependencyPropertyChangedEventArgs.NewValue != dependencyPropertyChangedEventArgs.OldValue)
            {
                AccPlanHierarchyControl control = dependencyObject as AccPlanHierarchyControl;
                if (control != null)
                {
                    control.SelectTreeViewItem(dependencyPropertyChangedEventArgs.OldValue, dependencyPropertyChangedEventArgs.NewValue);
                }		
			}
		}
		
		/// <summary>
		/// Builds a stack from the account up to its root by following IdParent through the cached
		/// collection, so popping yields the root first. For example, take account 30 with parent
		/// 20, whose parent 10 has IdParent -1. The pops give 10, 20, 30: the root container comes
		/// from the tree, and each deeper container comes from its parent item's generator.
		/// </summary>
		private void SelectTreeViewItem(object oldItem, object newItem)
        {
            if (newItem == null || !(newItem is RSimpleAccPlanAccount)) { return; }

            Stack<RSimpleAccPlanAccount> _parentAccountsStack = new Stack<RSimpleAccPlanAccount>();
            RSimpleAccPlanAccount sAcc = newItem as RSimpleAccPlanAccount;
            _parentAccountsStack.Push(sAcc);
            // An IdParent of -1 or lower marks a root account.
            while (sAcc.IdParent > -1)
            {
                RSimpleAccPlanAccountCollection simpleAccPlanCollection = RSimpleAccPlanAccountCollection.GetSimpleAccPlanCollection(false);
                sAcc = simpleAccPlanCollection.FirstOrDefault(acc => acc.ID == sAcc.IdParent);
                _parentAccountsStack.Push(sAcc);
            }

            sAcc = _parentAccountsStack.Pop();
            ItemsControl itemControl = tvHierarchy.ItemContainerGenerator.ContainerFromItem(sAcc) as ItemsControl;

            while (_parentAccountsStack.Count > 0 & itemControl != null)
            {
                ItemContainerGenerator genCurs = itemControl.ItemContainerGenerator;
                // A level whose child containers are missing is expanded and laid out at once,
                // which can generate them synchronously.
                if (genCurs.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                {
                    (itemControl as TreeViewItem).IsExpanded = true;
                    itemControl.UpdateLayout();
                    // If the children are not generated yet, retries the selection once this
                    // level's generator reports its containers.
                    if (genCurs.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    {
                        // Removing the handler before adding it keeps at most one subscription on
                        // this generator when the walk retries repeatedly.
                        genCurs.StatusChanged -= contGen_StatusChanged;
                        genCurs.StatusChanged += contGen_StatusChanged;
                        return;
                    }
                }
                sAcc = _parentAccountsStack.Pop();
                itemControl = genCurs.ContainerFromItem(sAcc) as ItemsControl;
            }

            // When a container on the path cannot be found, nothing is selected.
            if (itemControl != null)
            {
                TreeViewItem treeItem = itemControl as TreeViewItem;
                treeItem.IsSelected = true;
                treeItem.BringIntoView();
            }
		}
		
        /// <summary>
        /// Restarts the walk from the root using the current SelectedElement, then unsubscribes so
        /// each subscription yields one retry.
        /// </summary>
        private void contGen_StatusChanged(object sender, EventArgs e)
        {
            ItemContainerGenerator contGen = sender as ItemContainerGenerator;
            if (contGen != null && contGen.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                SelectTreeViewItem(null, SelectedElement);

                contGen.StatusChanged -= contGen_StatusChanged;
            }
        }
		
		public ContextMenu TreeContextMenu 
		{
			get { return (ContextMenu)GetValue(TreeContextMenuProperty); }
            set 
			{
				SetValue(TreeContextMenuProperty, value);
			}
		}
		
        /// <summary>
        /// Copies the tree's new selected item into SelectedElement, with a non-account item
        /// becoming null. The property change then runs SelectTreeViewItem, which finds the node
        /// already selected.
        /// </summary>
        public void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) 
        {
            SelectedElement = e.NewValue as RSimpleAccPlanAccount;
        }
		
		/// <summary>
		/// Finds the template's "_tv_scrollviewer_" on first use and hooks its ScrollChanged. It
		/// then records the current horizontal offset and arms a one-shot reset. The next scroll
		/// change puts the horizontal position back while leaving the vertical scroll in place.
		/// </summary>
		private void OnRequestBringIntoView(object sender, System.Windows.RequestBringIntoViewEventArgs e)
        {
            if (_treeViewScrollViewer == null)
            {
                _treeViewScrollViewer = tvHierarchy.Template.FindName("_tv_scrollviewer_", tvHierarchy) as ScrollViewer;
                if (_treeViewScrollViewer != null)
                {
                    _treeViewScrollViewer.ScrollChanged += new ScrollChangedEventHandler(TreeViewScrollViewerScrollChanged);
                }
            }

            _treeViewResetHorizScroll = true;
            _treeViewHorizScrollPos = _treeViewScrollViewer.HorizontalOffset;
        }

        private void TreeViewScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_treeViewResetHorizScroll)
            {
                _treeViewScrollViewer.ScrollToHorizontalOffset(_treeViewHorizScrollPos);
                _treeViewResetHorizScroll = false;
            }
        }
    }

    /// <summary>
    /// Same level rule as AccAccPlanToControlVisibilityConvertor, applied to
    /// RAccountingPlanAccount: a level below 9 or one that fails to parse hides the control, any
    /// other level shows it, and INVERSE swaps the two.
    /// </summary>
    [ValueConversion(typeof(RAccountingPlanAccount), typeof(Visibility))]
    public class ElementToControlVisibilityConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string param = parameter == null ? "" : parameter.ToString();
            bool inverse = param.ToUpper() == "INVERSE";

            Visibility ret = inverse ? Visibility.Collapsed : Visibility.Visible;

            if (value != null && value is RAccountingPlanAccount)
            {
                RAccountingPlanAccount item = value as RAccountingPlanAccount;
                int level = 0;
                if (!int.TryParse(item.ElementLevel.ShortName, out level)) { level = 0; }
                if (level < 9)
                {
                    ret = inverse ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Maps a resident status to display text. RezidentOnly and NotRezidentOnly get fixed labels,
    /// while null, None and any other status all give a dash.
    /// </summary>
    [ValueConversion(typeof(RRezidentStatusCoaAccount), typeof(string))]
    public class RezidentStatusToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string ret = "-";
            if (value != null)
            {
                RRezidentStatusCoaAccount status;
                // A value that cannot be unboxed to the enum falls back to None and so renders as
                // a dash.
                try
                {
                   status = (RRezidentStatusCoaAccount)value;
                }
                catch(Exception)
                {
                    status = RRezidentStatusCoaAccount.None;
                }
                switch (status)
                {
                    case RRezidentStatusCoaAccount.RezidentOnly:
                        ret = "Для резидентов";
                        break;
                    case RRezidentStatusCoaAccount.NotRezidentOnly:
                        ret = "Для неризидентов";
                        break;
                }
            }

            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
