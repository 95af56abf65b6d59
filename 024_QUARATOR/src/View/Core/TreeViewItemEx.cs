/*
 * Serves as the item container at every level of TreeViewEx. It exposes read-only IsFirstChild,
 * IsLastChild and IsHighlighted flags for templates, and searches its own subtree for a data
 * item's container. Because children are virtualized, these searches expand collapsed items and
 * force containers to be generated. One search does this through ExpandSubtree, the other through
 * non-public WPF members resolved once by reflection in the static constructor. An item expanded
 * only for a search is collapsed again when nothing is found, and a class handler cancels
 * bring-into-view requests the item raises for itself while the left mouse button is down.
 */
using System;
using System.Reflection;

using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;

namespace QUARATOR.View.Core
{
    public class TreeViewItemEx : TreeViewItem
    {
        /// <summary>
        /// The read-only keys mean only this class can set these flags. OnApplyTemplate sets first
        /// and last, and SetIsHighlighted sets highlighting.
        /// </summary>
        static readonly DependencyPropertyKey IsLastChildPropertyKey =
             DependencyProperty.RegisterReadOnly("IsLastChild", typeof(bool), typeof(TreeViewItemEx),
                new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsLastChildProperty =
             IsLastChildPropertyKey.DependencyProperty;


        static readonly DependencyPropertyKey IsFirstChildPropertyKey =
            DependencyProperty.RegisterReadOnly("IsFirstChild", typeof(bool), typeof(TreeViewItemEx),
               new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsFirstChildProperty =
            IsFirstChildPropertyKey.DependencyProperty;


         /// <summary>
         /// Identifies the <see cref="IsHighlighted"/> dependency property key.
         /// </summary>
        private static readonly DependencyPropertyKey IsHighlightedPropertyKey =
            DependencyProperty.RegisterReadOnly(
            "IsHighlighted", typeof(bool), typeof(TreeViewItemEx),
                new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsHighlightedProperty =
            IsHighlightedPropertyKey.DependencyProperty;

        /// <summary>
        /// Non-public framework members, resolved once. GetContainerFromItemNew uses them to expand
        /// an item without replacing bindings and to generate containers at given indexes.
        /// </summary>
        private static readonly MethodInfo g_SetCurrentValueInternal;
        private static readonly PropertyInfo g_ItemsHost;
        private static readonly MethodInfo g_EnsureGenerator;
        private static readonly MethodInfo g_BringIndexIntoView;

        static TreeViewItemEx()
        {
            // Performance optimization
            VirtualizingStackPanel.IsVirtualizingProperty.OverrideMetadata(typeof(TreeViewItemEx), new FrameworkPropertyMetadata(true));
            VirtualizingStackPanel.VirtualizationModeProperty.OverrideMetadata(typeof(TreeViewItemEx), new FrameworkPropertyMetadata(VirtualizationMode.Recycling));

            ItemsPanelTemplate v_ipt = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(VirtualizingStackPanel)));
            v_ipt.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(TreeViewItemEx), new FrameworkPropertyMetadata(v_ipt));

            // Points the default style lookup at this type, so the item's look comes from a style
            // keyed by TreeViewItemEx.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeViewItemEx), new FrameworkPropertyMetadata(typeof(TreeViewItemEx)));

            // Registered once for the class, so it applies to every instance without per-instance
            // subscriptions.
            EventManager.RegisterClassHandler(typeof(TreeViewItemEx), RequestBringIntoViewEvent, new RequestBringIntoViewEventHandler(OnRequestBringIntoView));

            g_SetCurrentValueInternal = typeof(DependencyObject).GetMethod("SetCurrentValueInternal",
                BindingFlags.Instance | BindingFlags.NonPublic);
            g_ItemsHost = typeof(ItemsControl).GetProperty("ItemsHost", BindingFlags.Instance | BindingFlags.NonPublic);
            g_EnsureGenerator = typeof(Panel).GetMethod("EnsureGenerator",
                BindingFlags.Instance | BindingFlags.NonPublic);
            g_BringIndexIntoView = typeof(VirtualizingPanel).GetMethod("BringIndexIntoView",
                BindingFlags.Instance | BindingFlags.NonPublic);
        }

        public TreeViewItemEx()
        {
        }

        /// <summary>
        /// 判断给定对象是否是此容器的最后一个子集。
        /// </summary>
        public bool IsLastChild
        {
            get
            {
                return (bool)GetValue(IsLastChildProperty);
            }
        }

        /// <summary>
        /// 判读给定对象是否为此容器的第一个子集。
        /// </summary>
        public bool IsFirstChild
        {
            get
            {
                return (bool)GetValue(IsFirstChildProperty);
            }
        }

        internal void SetIsHighlighted(bool isHighlighted)
        {
            IsHighlighted = isHighlighted;
        }

        public bool IsHighlighted
        {
            get
            {
                return (bool)GetValue(IsHighlightedProperty);
            }
            protected set
            {
                SetValue(IsHighlightedPropertyKey, value);
            }
        }

        /// <summary>
        /// Shares the tree's ShowOutlines property identity, so the same property can be set on the
        /// tree and on its items. New child containers copy the value when they are created.
        /// </summary>
        internal static readonly DependencyProperty ShowOutlinesProperty = TreeViewEx.ShowOutlinesProperty.AddOwner(typeof(TreeViewItemEx));

        public bool ShowOutlines
        {
            get
            {
                return (bool)GetValue(ShowOutlinesProperty);
            }
            set
            {
                SetValue(ShowOutlinesProperty, value);
            }
        }

        /// <summary>
        /// 获取节点容器对象。
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        internal TreeViewItem GetContainerFromItem(object item)
        {
            // Tries a direct hit among this item's own containers first. Otherwise a collapsed
            // item expands its whole subtree, and each realized child searches recursively. When
            // the target is found the expansion is kept so it stays reachable; when it is not and
            // the item was collapsed, the realized subtree is collapsed again.
            TreeViewItem containerX = this.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

            if (containerX == null)
            {
                bool flag = this.IsExpanded;
                
                if (!flag && this.HasItems)
                {
                    ExpandSubtree();
                }

                int index = 0;

                // 获取此级第一个节点。
                DependencyObject containerX2 = this.ItemContainerGenerator.ContainerFromIndex(index);
                while (containerX2 != null && containerX == null)
                {
                    if (containerX2 is TreeViewItemEx containerX3)
                    {
                        containerX = containerX3.GetContainerFromItem(item);
                        if (containerX != null)
                        {
                            break;
                        }
                    }

                    index++;
                    containerX2 = this.ItemContainerGenerator.ContainerFromIndex(index);
                }

                if (containerX == null && !flag)
                {
                    CollapseSubtree(this);
                }
            }

            return containerX;
        }

        /// <summary>
        /// Depth-first: realized children are collapsed before their parent, and unrealized
        /// children are skipped.
        /// </summary>
        private static void CollapseSubtree(TreeViewItem item)
        {
            for (int i = 0; i < item.Items.Count; i++)
            {
                if (item.ItemContainerGenerator.ContainerFromIndex(i) is TreeViewItem child)
                {
                    CollapseSubtree(child);
                }
            }
            item.IsExpanded = false;
        }

        internal TreeViewItem GetContainerFromItemNew(object obj)
        {
            // 查找对应节点,如果直接获取不到则需要展开。
            TreeViewItem tvi = this.ItemContainerGenerator.ContainerFromItem(obj) as TreeViewItem;

            if (tvi == null)
            {
                // 找到配对节点。
                var containerX = this as TreeViewItem;

                if (containerX != null)
                {
                    bool _containerExpanded = false;

                    // Setting the current value changes IsExpanded while leaving any binding on it
                    // in place. The flag records that this call did the expanding, so the
                    // expansion can be undone.
                    if (!containerX.IsExpanded)
                    {
                        _containerExpanded = true;
                        // Set directly with reflection in case it's not read-write
                        g_SetCurrentValueInternal.Invoke(containerX, new object[] { TreeViewItem.IsExpandedProperty, true });
                    }

                    // ApplyTemplate before the UpdateLayout to not recreate whole visual tree.
                    containerX.ApplyTemplate();
                    // Get hold of ItemHost as if we know that the TreeView is using standard VirtualizingStackPanel.
                    ItemsPresenter ip = (ItemsPresenter)containerX.Template.FindName("ItemsHost", containerX);
                    // With a named ItemsHost presenter, applying its template creates the items
                    // panel. Without one, a layout pass has to create it.
                    if (ip != null)
                    {
                        ip.ApplyTemplate();
                    }
                    else
                    {
                        // container is an ItemsControl, which has its containers directly in a StackPanel
                        containerX.UpdateLayout();
                    }

                    // Get hold of ItemHost as if we know that the TreeView is using standard VirtualizingStackPanel.
                    Panel itemHost = (Panel)g_ItemsHost.GetValue(containerX, null);

                    // EnsureGenerator connects the panel to the item generator so indexes can be
                    // realized. A non-virtualizing panel falls back to BringIntoView on each
                    // container.
                    VirtualizingPanel vp = itemHost as VirtualizingPanel;

                    g_EnsureGenerator.Invoke(itemHost, null);

                    int i = 0;
                    int iCount = containerX.Items.Count;
                    while (i < iCount)
                    {
                        TreeViewItem itemX;

                        if (vp != null)
                        {
                            // BringIndexIntoView makes the panel generate the container for index
                            // i, which ContainerFromIndex would otherwise return as null for an
                            // item outside the view.
                            g_BringIndexIntoView.Invoke(vp, new object[] { i });
                            itemX = (TreeViewItem)containerX.ItemContainerGenerator.ContainerFromIndex(i);
                        }
                        else
                        {
                            itemX = (TreeViewItem)containerX.ItemContainerGenerator.ContainerFromIndex(i);
                            itemX.BringIntoView();
                        }

                        if (itemX != null)
                        {
                            // 查找节点对应的TreeViewItemEx对象。
                            if (itemX is TreeViewItemEx childItem)
                            {
                                tvi = childItem.GetContainerFromItemNew(obj);
                                if (tvi != null)
                                {
                                    break;
                                }
                            }
                        }

                        i++;
                        // Items.Count is read again on each pass, because generating and searching
                        // containers can change the item list.
                        iCount = containerX.Items.Count;
                    }

                    if (tvi == null)
                    {
                        // Only an expansion made by this call is undone. An item that was already
                        // open stays open.
                        if (_containerExpanded)
                        {
                            IsExpanded = false;
                        }
                    }
                }
            }

            // 返回找到的TreeViewItem容器对象。
            return tvi;
        }

        /// <summary>
        /// 获取当前节点所在级别。
        /// </summary>
        public int Level
        {
            get
            {
                // Each TreeViewItemEx ancestor adds one. Items directly under the tree are 1,
                // then 2, 3 and 4 for depths two to four.
                int level = 1;

                var parentItemsControl = (ParentItemsControl);

                while (parentItemsControl != null)
                {
                    if (parentItemsControl is TreeViewItemEx parent)
                    {
                        level += 1;
                    }
                    parentItemsControl = ItemsControl.ItemsControlFromItemContainer(parentItemsControl);
                }

                return level;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Child containers are also TreeViewItemEx with the parent's current ShowOutlines
            // value, so the recursive searches work at every depth.
            return new TreeViewItemEx { ShowOutlines = ShowOutlines };
        }

        private static void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // A click that brings the clicked item itself into view is suppressed. Because the
            // event is marked handled, handlers added without handled-event tracking, such as the
            // tree's own, do not see it.
            if (e.TargetObject == sender && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                e.Handled = true;
            }
        }

        internal ItemsControl ParentItemsControl
        {
            get
            {
                return ItemsControl.ItemsControlFromItemContainer(this);
            }
        }

        /// <summary>
        /// 获取该节点所属的TreeViewEx控件。
        /// </summary>
        internal TreeViewEx ParentTreeViewEx
        {
            get
            {
                // Walks from each container up to the ItemsControl that holds it. Returns null
                // when the item is not inside a TreeViewEx.
                for (ItemsControl parent = ParentItemsControl; parent != null; parent = ItemsControl.ItemsControlFromItemContainer(parent))
                {
                    if (parent is TreeViewEx parentTree)
                    {
                        return parentTree;
                    }
                }

                return null;
            }
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The flags come from the item's position in its parent's Items when the template is
            // applied, and nothing in this class recomputes them later.
            var itemsControl = ItemsControl.ItemsControlFromItemContainer(this);

            if (itemsControl != null)
            {
                bool isLastChild = false;

                bool isFirstChild = false;

                object dataContext = DataContext;

                if (dataContext != null)
                {
                    int index = itemsControl.Items.IndexOf(dataContext);
                    int count = itemsControl.Items.Count;

                    // Example: with three items, the one at index 2 is last.
                    if (index == count - 1)
                    {
                        isLastChild = true;
                    }

                    // First is flagged only for root-level items, so index 0 under a TreeViewItem
                    // stays false. Both flags stay false when DataContext is null.
                    if (index == 0 && itemsControl is TreeView)
                    {
                        isFirstChild = true;
                    }
                }

                SetValue(IsLastChildPropertyKey, isLastChild);
                SetValue(IsFirstChildPropertyKey, isFirstChild);
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size result = base.MeasureOverride(constraint);
            // When the item is expanded and has items, a public instance method named Activate is
            // looked up by reflection on every measure pass and invoked only if the lookup finds
            // it.
            if (IsExpanded && HasItems)
            {
                //Block the auto expand behaviour for TreeViewItem.
                MethodInfo mi = typeof(TreeViewItem).GetMethod("Activate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
                if (mi != null)
                {
                    mi.Invoke(this, null);
                }
            }

            return result;
        }
    }
}
