/*
 * A WPF control that shows one RAddInfo entry. Setting AddInfo wraps it in a new
 * AddInfoItemViewModel, stored in ItemViewModel, which feeds the context menu. CornerRadius and
 * ElementBackground are styling properties that default to zero and Cornsilk. On a right-click,
 * the control walks up from the clicked element to decide whether to mark the event handled. It
 * then creates the context menu lazily and fills it from the view model.
 */
namespace QUARATOR.Controls.Xaml
{
    public class AddInfoItemView
        : System.Windows.Controls.Control
    {
        // 构造函数
        static AddInfoItemView()
        {
            // 默认样式关联
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(AddInfoItemView),
                new System.Windows.FrameworkPropertyMetadata(typeof(AddInfoItemView))
            );
            // The static constructor runs once for the type, before any instance is created, so
            // Init is called once ahead of every AddInfoItemView.
            QUARATOR.PresentationCore.RResourceDictionary.Init();
        }

        // --- 依赖属性 ---
        public static readonly System.Windows.DependencyProperty AddInfoProperty = System.Windows.DependencyProperty.Register(
            nameof(AddInfo), typeof(QUARATOR.AddInfo.RAddInfo), typeof(AddInfoItemView),
            new System.Windows.UIPropertyMetadata(null, onAddInfoChanged));
        /// <summary>
        /// AddInfo附加信息
        /// </summary>
        public QUARATOR.AddInfo.RAddInfo AddInfo
        {
            get => (QUARATOR.AddInfo.RAddInfo)GetValue(AddInfoProperty);
            set => SetValue(AddInfoProperty, value);
        }

        private static void onAddInfoChanged(System.Object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AddInfoItemView view = sender as AddInfoItemView;
            // A null new value leaves the previous ItemViewModel and menu items in place; only a
            // non-null value rebuilds them.
            if (e.NewValue != null)
            {
                view.ItemViewModel = new AddInfoItemViewModel(e.NewValue as QUARATOR.AddInfo.RAddInfo);
                // Items are replaced only when the menu's item container selector is an
                // RContextMenuStyleSelector, as on the menu built by a right-click; a menu with
                // any other selector keeps its own items.
                if (view.ContextMenu != null && view.ContextMenu.ItemContainerStyleSelector is Selectors.RContextMenuStyleSelector)
                    view.ContextMenu.ItemsSource = view.ItemViewModel.GetInnerContextMenuSource();
            }
        }

        public static readonly System.Windows.DependencyProperty ItemViewModelProperty = System.Windows.DependencyProperty.Register(
            nameof(ItemViewModel), typeof(AddInfoItemViewModel), typeof(AddInfoItemView),
            new System.Windows.UIPropertyMetadata(null));
        public AddInfoItemViewModel ItemViewModel
        {
            get => (AddInfoItemViewModel)GetValue(ItemViewModelProperty);
            set => SetValue(ItemViewModelProperty, value);
        }

        /// <summary>
        /// 圆角半径
        /// </summary>
        public static readonly System.Windows.DependencyProperty CornerRadiusProperty = System.Windows.DependencyProperty.Register(
            nameof(CornerRadius), typeof(System.Windows.CornerRadius), typeof(AddInfoItemView),
            new System.Windows.UIPropertyMetadata(new System.Windows.CornerRadius(0)));
        public System.Windows.CornerRadius CornerRadius
        {
            get => (System.Windows.CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// 元素背景
        /// </summary>
        public static readonly System.Windows.DependencyProperty ElementBackgroundProperty = System.Windows.DependencyProperty.Register(
            nameof(ElementBackground), typeof(System.Windows.Media.Brush), typeof(AddInfoItemView),
            new System.Windows.UIPropertyMetadata(System.Windows.Media.Brushes.Cornsilk));
        public System.Windows.Media.Brush ElementBackground
        {
            get => (System.Windows.Media.Brush)GetValue(ElementBackgroundProperty);
            set => SetValue(ElementBackgroundProperty, value);
        }

        protected override void OnMouseRightButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.DependencyObject sender = (System.Windows.DependencyObject)e.OriginalSource;
            // Climbs from the clicked element until it meets a non-FrameworkElement or the element
            // named PART_InnerBorder; passing the root gives null. For example, a click on text
            // inside PART_InnerBorder stops at that border, while a click whose ancestors never
            // include it ends at null.
            while (sender != null)
            {
                if (!(sender is System.Windows.FrameworkElement) || (sender as System.Windows.FrameworkElement).Name == "PART_InnerBorder")
                    break;

                sender = System.Windows.Media.VisualTreeHelper.GetParent(sender);
            }

            // A non-null result marks the event handled so ancestors do not receive it; the menu
            // creation below runs in either case.
            if (sender != null)
                e.Handled = true;

            // ContextMenu内容
            if (this.ContextMenu == null && this.AddInfo != null)
            {
                // The menu is built once, on the first right-click, and kept; a later change of
                // AddInfo refreshes its items.
                this.ContextMenu = new System.Windows.Controls.ContextMenu();

                this.ContextMenu.ItemContainerStyleSelector = new Selectors.RContextMenuStyleSelector();

                // ItemViewModel was set by the AddInfo change callback when AddInfo became
                // non-null.
                this.ContextMenu.ItemsSource = this.ItemViewModel.GetInnerContextMenuSource();
            }
        }
    }
}
