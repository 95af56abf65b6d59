/*
 * Extends TreeView with a two-way SelectedObject property. Setting it finds the matching
 * container, expanding ancestors and generating virtualized containers as needed, then brings that
 * container into view, selects it and focuses it. A failed lookup schedules a retry at Background
 * priority, after pending layout work. The lookup is also applied again when items are added or
 * visibility changes. Selection made in the control is written back to SelectedObject, and the
 * m_SetSelectedObject flag keeps the two directions from triggering each other. Separately, the
 * horizontal offset captured on each bring-into-view request is restored on the next scroll
 * change.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.View.Core
{
    public class TreeViewEx : TreeView
    {
        ScrollViewer _tv_scrollviewer = null;      // Set in OnApplyTemplate
        bool _treeViewResetHorizScroll = false;
        double _treeViewHorizScrollPos = 0.0;

        /// <summary>
        /// Every instance defaults to virtualization with recycling and a VirtualizingStackPanel
        /// items panel. The panel template is sealed so that it can be shared as a default value.
        /// </summary>
        static TreeViewEx()
        {
            // Performance optimization
            VirtualizingStackPanel.IsVirtualizingProperty.OverrideMetadata(typeof(TreeViewEx), new FrameworkPropertyMetadata(true));
            VirtualizingStackPanel.VirtualizationModeProperty.OverrideMetadata(typeof(TreeViewEx), new FrameworkPropertyMetadata(VirtualizationMode.Recycling));

            ItemsPanelTemplate v_ipt = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(VirtualizingStackPanel)));
            v_ipt.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(TreeViewEx), new FrameworkPropertyMetadata(v_ipt));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each container takes the tree's ShowOutlines value at the moment it is created.
            return new TreeViewItemEx { ShowOutlines = ShowOutlines };
        }

        internal delegate void SetSelectedObjectDelegate(object obj, bool defer);
        /// <summary>
        /// Re-entrancy flag. It is false while one selection direction is being applied, so the
        /// other direction skips its work.
        /// </summary>
        bool m_SetSelectedObject = true;

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            // New items may include the one SelectedObject refers to, so the current value is
            // applied again. A failure there schedules the deferred retry.
            if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Reset && e.NewItems != null)
            {
                SetSelectedObject(SelectedObject, false);
            }
        }

        public static readonly DependencyProperty
            SelectedObjectProperty = DependencyProperty.Register(
            "SelectedObject", typeof(object), typeof(TreeViewEx),
            new FrameworkPropertyMetadata((object)null, OnSelectedObjectChanged));

        public object SelectedObject
        {
            get
            {
                return GetValue(SelectedObjectProperty);
            }
            set
            {
                SetValue(SelectedObjectProperty, value);
            }
        }

        public static readonly DependencyProperty
            ShowOutlinesProperty = DependencyProperty.Register(
            "ShowOutlines", typeof(bool), typeof(TreeViewEx),
            new FrameworkPropertyMetadata(true));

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
        /// Tries a direct lookup among the root containers first. It then asks each realized
        /// root-level TreeViewItemEx in turn to search, and possibly expand, its own subtree.
        /// Nothing is searched when DataContext is null, and a NullReferenceException during the
        /// walk ends it with no result.
        /// </summary>
        private TreeViewItem GetContainerFromItem(object item)
        {
            var container = ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

            if (container == null)
            {
                int index = 0;
                if (DataContext != null)
                {
                    try
                    {
                        DependencyObject childContainer = ItemContainerGenerator.ContainerFromIndex(index);
                        while (childContainer != null)
                        {
                            if (childContainer is TreeViewItemEx child)
                            {
                                container = child.GetContainerFromItem(item);
                                if (container != null)
                                {
                                    break;
                                }
                            }

                            index++;
                            childContainer = ItemContainerGenerator.ContainerFromIndex(index);
                        }
                    }
                    catch (NullReferenceException)
                    {
                    }
                }
            }
            return container;
        }

        /// <summary>
        /// Pushes the ParentType chain onto a stack, so the outermost ancestor is popped first.
        /// Ancestors without a root-level container are skipped until one is found. Each remaining
        /// type is then reached by expanding the current container, updating its layout so children
        /// are generated, and searching it. Example: for C under B under A, A is found at the root,
        /// A is expanded to find B, and B is expanded to find C. Null is returned if the chain
        /// breaks.
        /// </summary>
        private TreeViewItem GetContainerFromItemMetadataType(IMetadataType type)
        {
            Stack<IMetadataType> stack = new Stack<IMetadataType>();

            TreeViewItemEx containerX = null;

            IMetadataType node = type;
            while (node != null)
            {
                stack.Push(node);
                node = node.ParentType;
            }

            while (containerX == null && stack.Count > 0)
            {
                node = stack.Pop();
                containerX = this.ItemContainerGenerator.ContainerFromItem(node) as TreeViewItemEx;
            }

            if (containerX != null)
            {
                while (stack.Count > 0 && containerX != null)
                {
                    node = stack.Pop();
                    containerX.IsExpanded = true;
                    containerX.UpdateLayout();
                    containerX = containerX.GetContainerFromItemNew(node) as TreeViewItemEx;
                }
            }

            return containerX;
        }

        /// <summary>
        /// 获取节点容器。
        /// </summary>
        /// <param name="item">需要查找的节点对象。</param>
        /// <returns></returns>
        private TreeViewItem GetContainerFromItemNew(object item)
        {
            // 添加支持到TreeViewItemEx对象。
            var container = ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

            // Follows the same walk as GetContainerFromItem, but through the TreeViewItemEx search
            // that realizes virtualized children by reflection. A null item gets only the direct
            // lookup.
            if (container == null && item != null)
            {
                // 根级节点索引。
                int rootIndex = 0;
                if (DataContext != null)
                {
                    try
                    {
                        // 获取该级第一个节点。
                        DependencyObject containerX = this.ItemContainerGenerator.ContainerFromIndex(rootIndex);

                        // 如果根级节点存在。
                        while (containerX != null)
                        {
                            if (containerX is TreeViewItemEx child)
                            {
                                // 获取该节点中子节点集合中的节点。
                                container = child.GetContainerFromItemNew(item);
                                // 找到符合要求节点则跳出循环。
                                if (container != null)
                                {
                                    break;
                                }
                            }

                            // 查找下一个同级节点。
                            rootIndex++;
                            containerX = this.ItemContainerGenerator.ContainerFromIndex(rootIndex);
                        }
                    }
                    catch (NullReferenceException)
                    {
                    }
                }
            }

            // 返回符合要求节点。
            return container;
        }

        #region DependencyPropertyChanged
        //
        // OnPropertyChanged
        //
        protected override void OnPropertyChanged(System.Windows.DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // When visibility changes and the selection differs from SelectedObject, the selection
            // is applied again after pending work, with defer set so no further retry is queued.
            if (e.Property == UIElement.IsVisibleProperty && SelectedItem != SelectedObject)
            {
                this.Dispatcher.BeginInvoke(new SetSelectedObjectDelegate(SetSelectedObject), System.Windows.Threading.DispatcherPriority.Background, SelectedObject, true);
            }
        }
        #endregion

        public TreeViewEx()
        {
            this.RequestBringIntoView += new RequestBringIntoViewEventHandler(TreeViewEx_RequestBringIntoView);
        }

        private void TreeViewEx_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // The offset is captured before the scroll viewer moves. The next ScrollChanged puts
            // it back, so bringing an item into view changes only the vertical position.
            if (_tv_scrollviewer != null)
            {
                _treeViewResetHorizScroll = true;
                _treeViewHorizScrollPos = _tv_scrollviewer.HorizontalOffset;
            }
        }

        //
        // 摘要:
        //     When overridden in a derived class, is invoked whenever application code or
        //     internal processes (such as a rebuilding layout pass) call System.Windows.Controls.Control.ApplyTemplate().
        //     In simplest terms, this means the method is called just before a UI element
        //     displays in an application. For more information, see Remarks.
        public override void OnApplyTemplate()
        {
            // The old viewer is unhooked first, so a reapplied template does not leave a handler
            // on a viewer that is no longer used.
            if (_tv_scrollviewer != null)
            {
                _tv_scrollviewer.ScrollChanged -= new ScrollChangedEventHandler(TreeViewScrollViewerScrollChanged);
            }

            base.OnApplyTemplate();

            // The template must name its ScrollViewer "_tv_scrollviewer_". Without that name, the
            // horizontal offset is not restored.
            _tv_scrollviewer = (ScrollViewer)Template.FindName("_tv_scrollviewer_", this);
            if (_tv_scrollviewer != null)
            {
                _tv_scrollviewer.ScrollChanged += new ScrollChangedEventHandler(TreeViewScrollViewerScrollChanged);
            }
        }

        //
        // ScrollViewer事件绑定
        //
        private void TreeViewScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Runs once per captured offset. The flag is cleared so that ordinary scrolling
            // afterwards is not overridden.
            if (_treeViewResetHorizScroll)
            {
                _tv_scrollviewer.ScrollToHorizontalOffset(_treeViewHorizScrollPos);
                _treeViewResetHorizScroll = false;
            }
        }

        /// <summary>
        /// On a re-entrant call the search is skipped and bFound stays true, so no retry is queued.
        /// When no container is found, only a non-deferred call with a non-null object queues one
        /// Background retry, and that retry has defer set, so it cannot queue another.
        /// </summary>
        internal void SetSelectedObject(object obj, bool defer)
        {
            bool bFound = true;

            if (m_SetSelectedObject)
            {
                try
                {
                    m_SetSelectedObject = false;
                    TreeViewItem containerX = null;

                    // Metadata types are located through their ParentType chain, and any other
                    // object through a general search.
                    if (obj is IMetadataType)
                    {
                        containerX = GetContainerFromItemMetadataType((IMetadataType)obj);
                    }
                    else
                    {
                        containerX = GetContainerFromItemNew(obj);
                    }
                    if (containerX != null)
                    {
                        containerX.BringIntoView();
                        containerX.IsSelected = true;
                        containerX.Focus();
                    }
                    else
                    {
                        bFound = false;
                    }
                }
                finally
                {
                    m_SetSelectedObject = true;
                }
            }

            if (!bFound && !defer && obj != null)
            {
                // User may be unable to see current selection
                // We must wait until the various items are filled in
                // and then try again
                this.Dispatcher.BeginInvoke(new SetSelectedObjectDelegate(SetSelectedObject), System.Windows.Threading.DispatcherPriority.Background, obj, true);
            }
        }

        private static void OnSelectedObjectChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TreeViewEx treeViewEx = sender as TreeViewEx;
            treeViewEx.SetSelectedObject(e.NewValue, false);
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            // Writing SelectedObject here re-enters SetSelectedObject through the change callback.
            // The cleared flag makes that call skip its search and its retry.
            if (m_SetSelectedObject)
            {
                try
                {
                    m_SetSelectedObject = false;
                    this.SetValue(SelectedObjectProperty, e.NewValue);
                }
                finally
                {
                    m_SetSelectedObject = true;
                }
            }
            base.OnSelectedItemChanged(e);
        }
    }
}
