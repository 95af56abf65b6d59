/*
 * Extends the WPF TreeView with a two-way SelectedObject, text search over the bound data,
 * keyboard and context-menu navigation, and selection by index path. When the template is applied,
 * data templates from the control's resources, its ancestors' resources and the application's
 * resources are read into TemplateDescrColl. For each data type it records the binding path of the
 * child collection and the property paths whose values are searched. Find runs
 * FindObjectByPropertyNames on a worker thread and passes the results, each with an index path,
 * back through the dispatcher into FindCollection. Setting SelectedObject takes that path from
 * FindCollection or computes it with FindPathByObject, and SelectNodeByPath then expands
 * containers level by level and selects the last one.
 */
namespace QUARATOR.Controls.Xaml
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Collections.ObjectModel;
    using System.Reflection;
    using System.Windows.Input;
    using System.Threading;
    using System.Windows.Threading;
    using QUARATOR.Core;
    using QUARATOR.PresentationCore;
    using QUARATOR.View.Core;
    using System.Collections.Specialized;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.Controls.Xaml.Selectors;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows.Data;
    using System.ComponentModel;
    using QUARATOR.Common;

    public class RTreeView : TreeView
    {
        #region DependencyProperty
        /// <summary>
        /// Holds one descriptor per data type and is rebuilt on every OnApplyTemplate. The search
        /// and FindPathByObject read it to learn which properties to match and which property holds
        /// an item's children.
        /// </summary>
        public TemplateDescriptionCollection TemplateDescrColl { get; set; } = new TemplateDescriptionCollection();
        #region FindCommand DependencyProperty
        public static readonly DependencyProperty FindCommandProperty =
        DependencyProperty.Register("FindCommand", typeof(RDelegateCommand), typeof(RTreeView),
            new UIPropertyMetadata(null, new PropertyChangedCallback(OnFindCommandChanged)));
        public RDelegateCommand FindCommand
        {
            get { return (RDelegateCommand)GetValue(FindCommandProperty); }
            set { SetValue(FindCommandProperty, value); }
        }
        /// <summary>
        /// Copies the bound FindCommand into InnerFindCommand, so an external command replaces the
        /// built-in search. A null value clears the stored command, and the InnerFindCommand getter
        /// then creates the built-in Find command again on its next access.
        /// </summary>
        private static void OnFindCommandChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RTreeView c = sender as RTreeView;
            c.InnerFindCommand = e.NewValue as RDelegateCommand;
        }
        #endregion

        #region FindText DependencyProperty
        public static readonly DependencyProperty FindTextProperty =
        DependencyProperty.Register("FindText", typeof(string), typeof(RTreeView),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Find uppercases this text and looks for it as a substring of the uppercased property
        /// values, so matching ignores case. CanFind keeps the search disabled while the text is
        /// null or empty.
        /// </summary>
        public string FindText
        {
            get { return (string)GetValue(FindTextProperty); }
            set { SetValue(FindTextProperty, value); }
        }
        #endregion

        /// <summary>
        /// Number of matches from the last completed search. It is set on the UI thread in the same
        /// dispatcher call that publishes FindCollection.
        /// </summary>
        public static readonly DependencyProperty FindCollectionCountProperty =
        DependencyProperty.Register("FindCollectionCount", typeof(int), typeof(RTreeView),
            new UIPropertyMetadata(0));
        public int FindCollectionCount
        {
            get { return (int)GetValue(FindCollectionCountProperty); }
            set { SetValue(FindCollectionCountProperty, value); }
        }


        #region FindCollection DependencyProperty

        #region Регистация вызываемого обработчика
        /// <summary>
        /// The default is one list instance held in the metadata, so every RTreeView that never
        /// sets the property shares it.
        /// </summary>
        public static readonly DependencyProperty FindCollectionProperty =
        DependencyProperty.Register("FindCollection", typeof(List<RFindObjectData>), typeof(RTreeView),
            new UIPropertyMetadata(new List<RFindObjectData>(), new PropertyChangedCallback(OnFindCollectionChandged)));
        #endregion

        #region Свойство
        public List<RFindObjectData> FindCollection
        {
            get { return (List<RFindObjectData>)GetValue(FindCollectionProperty); }
            set { SetValue(FindCollectionProperty, value); }
        }
        #endregion

        #region Обработка события изменения свойства(объявлялось в регистрации)
        private static void OnFindCollectionChandged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion
        #endregion

        #region Доступ к Progress
        /// <summary>
        /// текущее значение прогресса по количеству потомков
        /// </summary>
        public static readonly DependencyProperty ProgressProperty =
        DependencyProperty.Register("Progress", typeof(int),
        typeof(RTreeView),
        new UIPropertyMetadata(0));

        public int Progress
        {
            get { return (int)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }
        #endregion

        #region Доступ к MaxProgress
        /// <summary>
        /// сколько всего потомков
        /// </summary>
        public static readonly DependencyProperty MaxProgressProperty =
        DependencyProperty.Register("MaxProgress", typeof(int),
        typeof(RTreeView),
        new UIPropertyMetadata(100));

        /// <summary>
        /// Find sets this to the number of root items. Progress grows once per root item whose type
        /// has a descriptor, so it reaches MaxProgress only when every root item is described.
        /// </summary>
        public int MaxProgress
        {
            get { return (int)GetValue(MaxProgressProperty); }
            set { SetValue(MaxProgressProperty, value); }
        }
        #endregion


        #region FindPatches DependencyProperty
        /// <summary>
        /// Format read by FindDataTemplatesResources: a type name, a colon, then comma-separated
        /// property paths. For example, "Folder:Title,Note" makes Folder items searchable by Title
        /// and Note. The value is read only while OnApplyTemplate scans resources, so a value set
        /// after the template is applied takes effect at the next template application.
        /// </summary>
        public static readonly DependencyProperty FindPatchesProperty =
        DependencyProperty.Register("FindPatches", typeof(string), typeof(RTreeView),
            new UIPropertyMetadata(null,
        new PropertyChangedCallback(onFindPatchesChanged)));
        private ObservableCollection<String> findPathCollection = new ObservableCollection<String>();

        public string FindPatches
        {
            get { return (string)GetValue(FindPatchesProperty); }
            set { SetValue(FindPatchesProperty, value); }
        }
        private static void onFindPatchesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RTreeView p = sender as RTreeView;
            p.findPathCollection.Clear();
        }
        #endregion

        #region ShowFindBox DependencyProperty
        /// <summary>
        /// Toggled by ShowTVFilterCommand and HideFilterCommand, whose CanExecute checks keep
        /// exactly one of the two enabled at a time. A search with several matches raises
        /// ShowFinded only while this is true.
        /// </summary>
        public static readonly DependencyProperty ShowFindBoxProperty =
        DependencyProperty.Register("ShowFindBox",
        typeof(bool), typeof(RTreeView),
        new UIPropertyMetadata(false));
        public bool ShowFindBox
        {
            get { return (bool)GetValue(ShowFindBoxProperty); }
            set { SetValue(ShowFindBoxProperty, value); }
        }
        #endregion

        #region ShowFinded DependencyProperty
        /// <summary>
        /// The search sets this to true when it returns more than one match while the find box is
        /// shown.
        /// </summary>
        public static readonly DependencyProperty ShowFindedProperty =
        DependencyProperty.Register("ShowFinded",
        typeof(bool), typeof(RTreeView),
        new UIPropertyMetadata(false));

        public bool ShowFinded
        {
            get { return (bool)GetValue(ShowFindedProperty); }
            set { SetValue(ShowFindedProperty, value); }
        }
        #endregion
        #region Доступ к FilterWatermark
        /// <summary>
        /// Подсказка в текстбоксе фильтра
        /// </summary>
        public static readonly DependencyProperty FindBoxWatermarkProperty =
        DependencyProperty.Register("FindBoxWatermark", typeof(string), typeof(RTreeView),
            new UIPropertyMetadata(null));

        public string FindBoxWatermark
        {
            get { return (string)GetValue(FindBoxWatermarkProperty); }
            set { SetValue(FindBoxWatermarkProperty, value); }
        }
        #endregion
        #region Доступ к SelectedObject 
        /// <summary>
        /// Выбранный объект. Установка его на null сбрасывает выделение. Установка на другой объект чистит выделение а потом 
        /// устанавливает на этот объект фокус, что вызывает репликацию в сторону DataContext
        /// </summary>
        internal TreeViewItem SelectedContainer
        {
            get { return (TreeViewItem)GetSelectedContener(this); }
        }
        /// <summary>
        /// Reads TreeView's non-public SelectedContainer property through reflection. It returns
        /// the container of the selected row, or null when there is none or the value is not a
        /// TreeViewItem.
        /// </summary>
        public static TreeViewItem GetSelectedContener(TreeView treeView)
        {
            PropertyInfo pi = typeof(TreeView).GetProperty("SelectedContainer", BindingFlags.Instance | BindingFlags.NonPublic);
            return pi.GetValue(treeView, null) as TreeViewItem;
        }
        /// <summary>
        /// Сфокусированный объект
        /// </summary>
        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }
        /// <summary>
        /// Binds two-way by default, so a row the user selects flows back to the bound source, and
        /// a value assigned by the source selects the matching row.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register("SelectedObject", typeof(object), typeof(RTreeView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedObjectChanged));
        private static void OnSelectedObjectChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RTreeView tv = sender as RTreeView;
            // Null only deselects, because the remaining steps need an object to look for.
            if (e.NewValue == null)
            {
                tv.ClearSelection();
                return;
            }

            // A change raised by the tree's own SelectedItemChanged handler has this flag set and
            // is ignored, because that row is already selected and selecting it again would start
            // a loop.
            if (!tv._changingSelectedItemFlag)
            {
                tv.ClearSelection();
                // A search result whose Item equals the new value supplies a ready index path,
                // which saves walking ItemsSource. The first such result that has a path is used;
                // otherwise SelectItem computes the path.
                RFindObjectData rfod = null;
                if (tv.FindCollection != null)
                    foreach (RFindObjectData FodLock in tv.FindCollection)
                        if (FodLock.Item.Equals(e.NewValue) && FodLock.Path != null)
                        {
                            rfod = FodLock;
                            break;
                        }
                if (rfod != null)
                    tv.SelectNodeByPath(tv, rfod.Path);
                else
                    tv.SelectItem();
            }
        }
        /// <summary>
        /// сбрасывает выбранные объекты 
        /// </summary>
        public void ClearSelection()
        {
            if (SelectedContainer != null)
                SelectedContainer.IsSelected = false;
        }
        /// <summary>
        /// True only while RTreeView_SelectedItemChanged writes SelectedObject. This lets
        /// OnSelectedObjectChanged tell a user selection apart from one made by the bound source.
        /// </summary>
        bool _changingSelectedItemFlag;
        private void RTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            _changingSelectedItemFlag = true;
            // Any exception from the write is swallowed, and the flag is cleared after the catch
            // in every case, so a failed write does not leave it set.
            try
            {
                SelectedObject = e.NewValue;
            }
            catch (Exception)
            {
            }
            _changingSelectedItemFlag = false;
        }
        #endregion
        #region Доступ к ShowContextMenu
        /// <summary>
        /// When false, right-clicks leave ContextMenu as it is instead of rebuilding the expand,
        /// collapse and find menu.
        /// </summary>
        public static readonly DependencyProperty ShowContextMenyProperty =
            DependencyProperty.Register("ShowContextMenu", typeof(bool), typeof(RTreeView),
            new UIPropertyMetadata(true));

        public bool ShowContextMenu
        {
            get { return (bool)GetValue(ShowContextMenyProperty); }
            set { SetValue(ShowContextMenyProperty, value); }
        }
        #endregion

        #region Доступ к DashLineBrushProperty
        /// <summary>
        /// Кисть для линий дерева 
        /// </summary>
        public static readonly DependencyProperty DashLineBrushProperty =
            DependencyProperty.Register("DashLineBrush", typeof(Brush), typeof(RTreeView),
            new UIPropertyMetadata(Brushes.Gray));

        public Brush DashLineBrush
        {
            get { return (Brush)GetValue(DashLineBrushProperty); }
            set { SetValue(DashLineBrushProperty, value); }
        }
        #endregion

        #region Доступ к SetFocusOnSelect
        /// <summary>
        /// Need to set Focus on set SelectedObject for TVItem
        /// </summary>
        public static readonly DependencyProperty SetFocusOnSelectProperty =
            DependencyProperty.Register("SetFocusOnSelect", typeof(bool), typeof(RTreeView), new UIPropertyMetadata(false));

        public bool SetFocusOnSelect
        {
            get { return (bool)GetValue(SetFocusOnSelectProperty); }
            set { SetValue(SetFocusOnSelectProperty, value); }
        }
        #endregion

        #endregion

        /// <summary>
        /// Points the default style key at this type, so the theme style declared for RTreeView is
        /// used instead of TreeView's. It also initializes the shared images and styles once,
        /// before any instance exists.
        /// </summary>
        static RTreeView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(RTreeView), new FrameworkPropertyMetadata(typeof(RTreeView)));
            // инициализируем универсальные картинки и стили
            RResourceDictionary.Init();
        }

        /// <summary>
        /// SelectedItemChanged feeds SelectedObject. RequestBringIntoView arms the horizontal
        /// scroll restore handled in OnRequestBringIntoView.
        /// </summary>
        public RTreeView()
        {
            this.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(RTreeView_SelectedItemChanged);
            RequestBringIntoView += OnRequestBringIntoView;
        }

        /// <summary>
        /// Resources are scanned nearest first: the control's own, then those of each element that
        /// Helper.GetAllParent returns, then the application's. A type that
        /// TemplateDescrColl.ExistType already reports is skipped, so the nearest template for a
        /// type is the one described.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            TemplateDescrColl = new TemplateDescriptionCollection();
            List<FrameworkElement> parents = Helper.GetAllParent(this);

            FindDataTemplatesResources(Resources);
            foreach (FrameworkElement fe in parents)
            {
                // A failure while reading one ancestor's resources is logged as a debug message,
                // and the scan continues with the next ancestor.
                try
                {
                    FindDataTemplatesResources(fe.Resources);
                }
                catch (Exception ex)
                {
                    //    отладочные сообщения при отсутвии шаблонов.
                    REnvironment.Current.Protocol.PutDebugMessage(fe.GetType().Name + "  " + ex);
                }
            }
            if (System.Windows.Application.Current != null)
                FindDataTemplatesResources(System.Windows.Application.Current.Resources);
        }

        private void FindDataTemplatesResources(ResourceDictionary rsource)
        {
            foreach (object o in rsource.Values)
            {
                DataTemplate dt = o as DataTemplate;
                if (dt != null)
                {
                    bool hasFindedType = false;
                    // A descriptor is built only for a template type that TemplateDescrColl does
                    // not yet report.
                    if (!TemplateDescrColl.ExistType(dt.DataType as Type, out hasFindedType))
                    {
                        TemplateBindingDescr td = new TemplateBindingDescr();
                        HierarchicalDataTemplate htmp = o as HierarchicalDataTemplate;
                        if (htmp != null)
                        {
                            // For a hierarchical template, the ItemsSource binding path, such as
                            // Children in {Binding Children}, names the property that holds the
                            // item's child collection. FindPathByObject and the search follow it
                            // to descend.
                            var binding = htmp.ItemsSource as Binding;
                            var itemSourcePath = binding.Path.Path;
                            td.ItemSourcePath = itemSourcePath;
                            td.IsHierathical = true;
                        }
                        Type t = dt.DataType as Type;
                        td.TargetType = t;
                        // Explicit paths from FindPatches take priority. The regex captures
                        // everything after the type name and colon up to the next colon. With
                        // "Folder:Title,Note" and type Folder, group 1 is "Title,Note" and the
                        // split yields Title and Note.
                        if (!string.IsNullOrWhiteSpace(FindPatches)
                            && FindPatches.Contains(t.Name + ":"))
                        {
                            Match m = Regex.Match(FindPatches, t.Name + ":([^:]*)");
                            if (m.Success == true)
                            {
                                String ts = m.Groups[1].Value;
                                String[] pathes = ts.Split(new char[] { ',' });
                                td.AddPathes(pathes);
                            }
                        }
                        else//  если у нас нет принудительного пути найдем его сами
                        {
                            // Without explicit paths, the template is instantiated and every Text
                            // binding on a TextBlock or TextBox inside it becomes a search path.
                            // If loading or walking the content throws, the template keeps no
                            // paths, but its descriptor is still added below.
                            try
                            {
                                FrameworkElement fe = dt.LoadContent() as FrameworkElement;
                                List<FrameworkElement> AllVisualChildren = Helper.GetAllVisualChildren(fe);
                                if (AllVisualChildren != null)
                                    foreach (FrameworkElement fel in AllVisualChildren)
                                    {
                                        BindingExpression ex = BindingOperations.GetBindingExpression(fel, TextBlock.TextProperty);
                                        if (ex == null)
                                        {
                                            ex = BindingOperations.GetBindingExpression(fel, TextBox.TextProperty);
                                        }
                                        if (ex != null)
                                        {
                                            string bindg = ex.ParentBinding.Path.Path;
                                            td.AddPath(bindg);
                                        }
                                    }
                            }
                            catch
                            {
                            }
                        }
                        TemplateDescrColl.Add(td);
                    }
                }
            }
        }
        /// <summary>
        /// collapse all nodes
        /// </summary>
        public void CollapseAll()
        {
            List<TreeViewItem> lockAll = Helper.GetAllVisualChildrenList<TreeViewItem>(this, false);
            CollapseItem(this);
            lockAll = Helper.GetAllVisualChildrenList<TreeViewItem>(this, false);
            foreach (TreeViewItem ti in lockAll)
                ti.IsExpanded = false;

        }

        /// <summary>
        /// collapse TreeView nodes by specified item
        /// </summary>
        /// <param name="Item">Control ItemsControl to expand children nodes</param>
        private void CollapseItem(ItemsControl Item)
        {
            // Each child is brought into view and the layout is updated so its own children get
            // containers. Its descendants are collapsed before the child itself, and the item
            // passed in keeps its own expanded state.
            List<TreeViewItem> items = Helper.getItems<TreeViewItem>(Item);
            foreach (TreeViewItem i in items)
            {
                i.BringIntoView();
                Item.UpdateLayout();
                CollapseItem(i);
                i.IsExpanded = false;
            }
        }
        /// <summary>
        /// select Item using property SelectedObject 
        /// Выбирает на экране найденный ранее объект
        /// </summary>
        public void SelectItem()
        {
            // The wait cursor stays up for the whole lookup and selection, which can force many
            // containers to be generated.
            var prevCursor = Cursor;
            Cursor = Cursors.Wait;
            // стек содержит индексы для прохода по дереву итемов
            List<int> path = new List<int>();
            IEnumerable<int> stack = FindPathByObject(ItemsSource, path);
            if (stack != null)
                SelectNodeByPath(this, stack);
            else
            {
                // в случае если не нашли переключим IsEnabled
                // недостаток способа: он сбрасывает внешний вид
                IsEnabled = false;
                IsEnabled = true;
            }

            Cursor = prevCursor;
        }
        /// <summary>
        /// Попытка найти iIndex по объекту. Можно обойтись без path - если объект был найден то в стеке остался его точный путь
        /// </summary>
        /// <param name="itemsSource"> первый проход идет по ItemSource </param>
        /// <param name="Path">пустой стек</param>
        /// <returns>Путь</returns>
        private List<int> FindPathByObject(IEnumerable itemsSource, List<int> path)
        {
            if (SelectedObject == null || itemsSource == null)
                return null;
            int indx = 0;
            path.Add(indx);
            foreach (object lObj in itemsSource)
            {
                path[path.Count - 1] = indx;
                // Equals is used, so an object that is equal to SelectedObject but is a different
                // instance also matches.
                if (lObj != null && lObj.Equals(SelectedObject))
                    return path;
                // результат поиска в данном случае - индекс это номер индекса от
                // 0 до Items.Count
                string itemSourcePath = TemplateDescrColl.GetItemSourcePath(lObj.GetType());
                // Only item types with an item-source path in TemplateDescrColl are descended
                // into. Children of other types are never searched.
                if (itemSourcePath != null)
                {
                    IEnumerable idx = ObjectHelper.GetObjectSubItem(lObj, itemSourcePath) as IEnumerable;
                    if (idx != null)
                    {
                        List<int> newPath = new List<int>();
                        newPath.AddRange(path);
                        List<int> resultPath = FindPathByObject(idx, newPath);
                        if (resultPath != null)
                            return resultPath;
                    }
                }
                indx++;
            }
            return null;
        }


        /// <summary>
        /// Tag stores the row container of the new selection. OnPreviewKeyDown reads it as the
        /// starting row for Tab moves and for Ctrl+arrow expansion.
        /// </summary>
        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            TreeViewItem tvmcItem = FindChild(e.NewValue, this);

            Tag = tvmcItem;
            // With SetFocusOnSelect, focus goes to the first TextBox in the row, otherwise to a
            // ComboBox, otherwise to a DatePicker, so an editable row can be typed into right
            // after selection.
            if (SetFocusOnSelect && tvmcItem != null)
            {
                FrameworkElement txb = Helper.GetVisualChild<TextBox>(tvmcItem);
                if (txb == null)
                    txb = Helper.GetVisualChild<ComboBox>(tvmcItem);
                if (txb == null)
                    txb = Helper.GetVisualChild<DatePicker>(tvmcItem);
                if (txb != null)
                    txb.Focus();
            }
        }
        /// <summary>
        /// Нашли контейнер для объекта через Рекурсивный проход по дереву контейнеров итема
        /// в случае если его не нашли то пытаемся найти в потомках
        /// </summary>
        /// <param name="NewValue"></param>
        /// <param name="item">
        /// первый раз проходим по дереву this(контейнеры items) затем по контейнерам
        /// итемов</param>
        private TreeViewItem FindChild(object NewValue, ItemsControl item)
        {
            TreeViewItem ret = item.ItemContainerGenerator.ContainerFromItem(NewValue) as TreeViewItem;
            if (ret != null)
                return ret;
            for (int i = 0; i < item.Items.Count; i++)
            {
                TreeViewItem tvmc = null;
                try
                {
                    tvmc = item.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;
                    if (tvmc == null)
                    {
                        var q = item.ItemContainerGenerator.ContainerFromIndex(i);
                        break;
                    }
                }
                catch
                {
                    return null;
                }
                ret = FindChild(NewValue, tvmc);
                if (ret != null)
                    break;
            }
            return ret;
        }

        #region TAB KEY755fv
        /// <summary>
        /// Acts only when Tag holds a selected row. Tab and Shift+Tab move the selection to the
        /// next or previous enabled row, and mark the key handled only when such a row exists.
        /// Ctrl+Right and Ctrl+Left expand or collapse the row without marking the key handled, so
        /// the base handler still runs.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)Tag;
            TreeViewItem newItem = null;
            if (item != null)// фокус находится на выбранном объекте
                switch (e.Key)
                {
                    case Key.Up:
                        break;
                    case Key.Tab:
                        if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                        {
                            newItem = FindPrevFocusableItem(item, true);
                            if (newItem != null)
                            {
                                newItem.IsSelected = true;
                                e.Handled = true;
                            }
                        }
                        else
                        {
                            newItem = FindNextFocusableItem(item, true);
                            if (newItem != null)
                            {
                                newItem.IsSelected = true;
                                e.Handled = true;
                            }
                        }
                        break;
                    case Key.Right:
                        if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                            item.IsExpanded = true;
                        break;
                    case Key.Left:
                        if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                            item.IsExpanded = false;
                        break;
                    default:
                        break;
                }
            base.OnPreviewKeyDown(e);
        }
        /// <param name="currentItem"></param>
        /// <param name="walkIntoSubtree">false иначе зацикливается. Используется для
        /// прохода по ветке к ее трэйлерам</param>
        private TreeViewItem FindNextFocusableItem(TreeViewItem currentItem, bool walkIntoSubtree)
        {
            TreeViewItem newItem = null;
            if (walkIntoSubtree && currentItem.IsExpanded &&
                currentItem.ItemContainerGenerator.ContainerFromIndex(0) is TreeViewItem)
            {
                // в данном случае используем рекурсивный вход
                TreeViewItem chanldTreeViewItem = currentItem.ItemContainerGenerator.ContainerFromIndex(0)
                    as TreeViewItem;
                if (chanldTreeViewItem != null)
                {
                    if (chanldTreeViewItem.IsEnabled)
                        return chanldTreeViewItem;
                    return FindNextFocusableItem(chanldTreeViewItem, false);
                }
            }
            // тут мы входим в верх 
            ItemsControl parentItemsControl = ItemsControl.ItemsControlFromItemContainer(currentItem);
            newItem = NextForSelect(currentItem, parentItemsControl);

            return newItem;
        }
        /// <summary>
        /// Scans later siblings for an enabled, generated container, and the index past the last
        /// item yields no container. Example: from index 2 of 3 items, index 3 gives null, so the
        /// scan ends. With nothing found and a parent row, the parent's next sibling is sought with
        /// walkIntoSubtree false, so the parent's children are not visited again.
        /// </summary>
        private TreeViewItem NextForSelect(TreeViewItem currentItem, ItemsControl parentItemsControl)
        {
            TreeViewItem newItem = null;
            if (parentItemsControl != null)
            {
                int currentItemIndex = parentItemsControl.ItemContainerGenerator.
                                            IndexFromContainer(currentItem);
                int itemsCount = parentItemsControl.Items.Count;
                // спуск по ветке итемов
                while (currentItemIndex < itemsCount)
                {
                    currentItemIndex++;
                    TreeViewItem tvItem = parentItemsControl.ItemContainerGenerator.
                                            ContainerFromIndex(currentItemIndex) as TreeViewItem;
                    if (tvItem != null && tvItem.IsEnabled)
                    {
                        newItem = tvItem;
                        break;
                    }
                }
                if (newItem == null)
                {
                    TreeViewItem tvi = parentItemsControl as TreeViewItem;
                    if (tvi != null)
                        newItem = FindNextFocusableItem(tvi, false);
                }
            }
            return newItem;
        }

        private TreeViewItem FindPrevFocusableItem(TreeViewItem currentItem, bool walkIntoSubtree)
        {
            TreeViewItem newItem = null;
            ItemsControl parentItemsControl = ItemsControl.ItemsControlFromItemContainer(currentItem);
            newItem = PrevForSelect(currentItem, parentItemsControl);

            return newItem;
        }
        /// <summary>
        /// Moves to the nearest earlier enabled sibling, or otherwise to the parent row, whether or
        /// not that row is enabled. At the first top-level row the parent is the tree, the cast
        /// gives null, and Shift+Tab stays unhandled.
        /// </summary>
        private TreeViewItem PrevForSelect(TreeViewItem currentItem, ItemsControl parentItemsControl)
        {
            TreeViewItem newItem = null;
            if (parentItemsControl != null)
            {
                int currentItemIndex = parentItemsControl.ItemContainerGenerator.IndexFromContainer(currentItem);
                while (currentItemIndex > 0)
                {
                    currentItemIndex--;
                    TreeViewItem tvItem = parentItemsControl.ItemContainerGenerator.
                        ContainerFromIndex(currentItemIndex) as TreeViewItem;
                    if (tvItem != null && tvItem.IsEnabled)
                    {
                        newItem = tvItem;
                        break;
                    }
                }
                if (newItem == null)
                {
                    newItem = parentItemsControl as TreeViewItem;

                }
            }
            return newItem;
        }
        #endregion

        #region Doaction with TreeView
        #region Доступ к ShowFilterCommand
        /// <summary>
        /// Created on first access and cached, so every binding shares one command instance. It is
        /// enabled only while the find box is hidden.
        /// </summary>
        public RDelegateCommand ShowTVFilterCommand
        {
            get
            {
                if (showFilterCommand == null)
                    showFilterCommand = new RDelegateCommand((p) => ShowFilter(p), (p) => CanShowTVFilter(p));
                return showFilterCommand;
            }
        }
        private RDelegateCommand showFilterCommand;

        private void ShowFilter(Object x)
        {
            this.ShowFindBox = true;
        }

        private bool CanShowTVFilter(Object x)
        {
            return !this.ShowFindBox;
        }
        #endregion
        #region Доступ к HideFilterCommand
        public RDelegateCommand HideFilterCommand
        {
            get
            {
                if (hideFilterCommand == null)
                    hideFilterCommand = new RDelegateCommand(new Action(HideFilter), new Func<bool>(CanHideFilter));
                return hideFilterCommand;
            }
        }
        private RDelegateCommand hideFilterCommand;

        private void HideFilter()
        {
            ShowFindBox = false;
        }

        private bool CanHideFilter()
        {
            return ShowFindBox;
        }
        #endregion
        #region Доступ к FindCommand
        public RDelegateCommand InnerFindCommand
        {
            get
            {
                if (findCommand == null)
                    findCommand = new RDelegateCommand((p) => Find(p), (p) => CanFind(p));
                return findCommand;
            }
            set
            {
                findCommand = value;
            }
        }
        private RDelegateCommand findCommand;

        private bool CanFind(Object x)
        {
            return !string.IsNullOrEmpty(FindText); ;
        }
        #endregion
        #region Доступ к AbortSearhCommand
        public RDelegateCommand AbortSearhCommand
        {
            get
            {
                if (abortSearhCommand == null)
                    abortSearhCommand = new RDelegateCommand((p) => abortSearh(p), (p) => CanAbortSearh(p));
                return abortSearhCommand;
            }
        }
        private RDelegateCommand abortSearhCommand;
        /// <summary>
        /// The worker started by the most recent Find. The abort command and its CanExecute check
        /// read its state.
        /// </summary>
        Thread findThread;
        private void abortSearh(Object x)
        {
            // Only a thread in the Running state is aborted. While the worker blocks, for example
            // inside Dispatcher.Invoke publishing its results, its state is WaitSleepJoin and
            // nothing happens. Progress is reset here because an aborted worker never reaches its
            // own reset.
            if (findThread != null && findThread.ThreadState == ThreadState.Running)
            {
                findThread.Abort();
                this.Progress = 0;
            }
        }

        private bool CanAbortSearh(Object x)
        {
            if (findThread != null && findThread.ThreadState == ThreadState.Running)
            {
                return true;
            }
            return false;
        }
        #endregion
        /// <summary>
        /// MaxProgress is the root item count, which matches the once-per-root-item Progress
        /// updates made by the depth-0 call. The uppercased text goes to the thread as its
        /// argument, and Find returns at once; results arrive later through the dispatcher.
        /// </summary>
        private void Find(Object x)
        {
            this.Progress = 0;
            if (this.ItemsSource == null)
                return;

            this.MaxProgress = ((IList)this.ItemsSource).Count;
            findThread = new Thread(new ParameterizedThreadStart(FindingInTheOtherThread));
            findThread.Start(FindText.ToUpper());
        }
        private void FindingInTheOtherThread(object findTextObj)
        {
            try
            {
                // Runs on the worker thread. One Dispatcher.Invoke publishes FindCollection,
                // FindCollectionCount, ShowFinded and the selection together on the UI thread.
                // Zero matches only replace the list and reset Progress. Exactly one match is
                // selected at once, and several matches raise ShowFinded while the find box is
                // open.
                string findText = findTextObj.ToString();
                List<int> path = new List<int>();
                List<RFindObjectData> Finded = FindObjectByPropertyNames(ItemsSource, path, findText, 0);
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    // A new list instance, rather than adding to the existing one, gives the
                    // dependency property a new value to report and leaves the shared default list
                    // untouched.
                    FindCollection = new List<RFindObjectData>();
                    FindCollection.AddRange(Finded);
                    FindCollectionCount = Finded.Count();
                    if (FindCollection.Count > 1 && ShowFindBox)
                    {
                        ShowFinded = true;
                    }
                    if (FindCollection.Count == 1)
                    {
                        SelectNodeByPath(this, FindCollection[0].Path);
                    }
                    this.Progress = 0;
                }));
            }
            catch (ThreadAbortException tae)
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Walks the items through the default CollectionView, so the view's filters and sort order
        /// apply. The stored paths therefore index items as the tree displays them. Item types
        /// without a template description are neither matched nor descended into, but they still
        /// advance the index, because the tree shows them as rows.
        /// </summary>
        public List<RFindObjectData> FindObjectByPropertyNames(IEnumerable itemsSource, List<int> path, string findText,
            int deep = 1)
        {
            // path works as in FindPathByObject: one slot per level, the last slot overwritten per
            // sibling, and a copy taken for each match and each descent. deep is 0 only in the
            // call from the worker, so only root items advance Progress; recursive calls use the
            // default of 1.
            List<RFindObjectData> ret = new List<RFindObjectData>(300);
            int indx = 0;
            path.Add(indx);
            // вернет view со всеми фильтрами (свойства отдаст из вью, связа со всеми предикатами
            // и со всеми свойствами)
            ICollectionView cv = itemsSource as CollectionView;
            if (cv == null)
                cv = CollectionViewSource.GetDefaultView(itemsSource);
            foreach (object lObj in cv)
            {
                path[path.Count - 1] = indx;
                TemplateBindingDescr td = TemplateDescrColl.Get(lObj.GetType());
                if (td != null)
                {
                    string itemSourcePath = td.ItemSourcePath;
                    Boolean isFinded = false;
                    // An item matches when any of its search-path values, uppercased, contains the
                    // search text. With the text "ANN" and a Name of "Joanna", "JOANNA" contains
                    // "ANN", so the item matches.
                    foreach (TemplateBindingDescr.oneBindingDescr ss in td.BindingPathes)
                    {
                        // если нашли в своем объекте тут можно указать перебирать свойства контенеров
                        object label = ss.GetProperty(lObj);
                        if (label != null)
                        {
                            string labstr = label.ToString().ToUpper(); ;
                            if (labstr.Contains(findText))
                            {
                                isFinded = true;
                            }
                        }
                    }
                    if (isFinded)
                    {
                        // The display name joins every non-null search-path value, each followed
                        // by a space, in original case. A Title of "Report" and a Note of "draft"
                        // give "Report draft ".
                        StringBuilder sb = new StringBuilder(100);
                        foreach (TemplateBindingDescr.oneBindingDescr ss in td.BindingPathes)
                        {
                            object label = ss.GetProperty(lObj);
                            if (label != null)
                            {
                                string labstr = label.ToString();
                                sb.Append(labstr).Append(" ");
                            }
                        }
                        // A copy is stored because path keeps changing as the loop goes on. A
                        // match at the second child of the first root item keeps [0, 1].
                        List<int> newPath = new List<int>(5);
                        newPath.AddRange(path);
                        ret.Add(new RFindObjectData
                        {
                            Name = sb.ToString(),
                            Item = lObj,
                            Path = newPath
                        });
                    }
                    // Children are searched even when the parent matched, so a parent and its
                    // descendants can all appear in the results, with the parent first.
                    if (itemSourcePath != null)
                    {
                        IEnumerable idx = ObjectHelper.GetObjectSubItem(lObj, itemSourcePath) as IEnumerable;
                        if (idx != null)
                        {
                            List<int> newPath = new List<int>();
                            newPath.AddRange(path);
                            ret.AddRange(FindObjectByPropertyNames(idx, newPath, findText));
                        }
                    }
                    // Posted with BeginInvoke, so the worker does not wait for the UI thread on
                    // each root item.
                    if (deep == 0)
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() =>
                        {
                            this.Progress++;
                        }));
                }
                indx++;
            }
            return ret;
        }
        #region Collapse command
        public RDelegateCommand CollapseCommand
        {
            get
            {
                if (collapseCommand == null)
                    collapseCommand = new RDelegateCommand((p) => collapse(p), (p) => CanCollapse(p));
                return collapseCommand;
            }
        }
        private RDelegateCommand collapseCommand;

        private bool CanCollapse(Object x)
        {
            return true;
        }

        /// <summary>
        /// A TreeViewItem parameter collapses the rows below it but leaves that row expanded,
        /// because CollapseItem collapses only children. Any other parameter, including null from
        /// the tree-level menu, collapses the whole tree.
        /// </summary>
        private void collapse(Object x)
        {
            TreeViewItem tvItem = x as TreeViewItem;
            if (tvItem != null)
            {
                CollapseItem(tvItem);
            }
            else
                CollapseItem(this);
        }
        #endregion
        #region Expand command
        public RDelegateCommand ExpandCommand
        {
            get
            {
                if (expandCommand == null)
                    expandCommand = new RDelegateCommand((p) => expand(p), (p) => CanExpand(p));
                return expandCommand;
            }
        }
        private RDelegateCommand expandCommand;

        private bool CanExpand(Object x)
        {
            return true;
        }

        /// <summary>
        /// Null stands for the whole tree, and a TreeViewItem parameter expands its full subtree.
        /// For the tree, Items are expanded directly while they are TreeViewItems, which is the
        /// case when the rows are declared as containers.
        /// </summary>
        private void expand(Object x)
        {
            if (x == null)
                x = this;
            bool isItemTreeViewItem = false;
            // if in deep
            TreeViewItem tvItem = x as TreeViewItem;
            if (tvItem != null)
            {
                tvItem.ExpandSubtree();
            }
            else
            {// else in root
                foreach (object tmp in Items)
                {
                    TreeViewItem tvtmp = tmp as TreeViewItem;
                    if (tvtmp != null)
                    {
                        tvtmp.ExpandSubtree();
                    }
                    else
                    {
                        isItemTreeViewItem = true;
                        break;
                    }
                }
            }
            // When an item is not a TreeViewItem, as happens when ItemsSource holds data objects,
            // the containers are fetched instead. Each is brought into view and given a layout
            // pass so it exists, then expanded with ExpandSubtree.
            if (isItemTreeViewItem)
            {
                ItemsControl i = x as ItemsControl;
                if (i != null)
                {
                    List<TreeViewItem> items = Helper.getItems<TreeViewItem>(i);
                    foreach (TreeViewItem ti in items)
                    {
                        ti.BringIntoView();
                        i.UpdateLayout();
                        ti.ExpandSubtree();
                    }
                }
            }
        }
        #endregion
        #endregion
        #region context menu

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            if (ShowContextMenu)
            {
                // Climbs visual parents from the clicked element to the enclosing row. The climb
                // stops at an element that is not a FrameworkElement, and such a click, like one
                // on empty space, gets the tree-level menu. The menu is rebuilt on every
                // right-button release so its items fit the spot clicked.
                DependencyObject i = (DependencyObject)e.OriginalSource;
                while ((i != null) && !(i is TreeViewItem))
                {
                    if (i is FrameworkElement)
                        i = VisualTreeHelper.GetParent(i);
                    else
                        i = null;
                }
                if (i != null)
                {
                    TreeViewItem TVItem = i as TreeViewItem;
                    this.ContextMenu = new ContextMenu();
                    this.ContextMenu.ItemContainerStyleSelector = new RContextMenuStyleSelector();
                    this.ContextMenu.ItemsSource = GetInnerContextMenuSource(TVItem);
                }
                else
                {
                    this.ContextMenu = new ContextMenu();
                    this.ContextMenu.ItemContainerStyleSelector = new RContextMenuStyleSelector();
                    this.ContextMenu.ItemsSource = GetInnerContextMenuSource(null);

                }

            }

        }
        /// <summary>
        /// A row with children offers "expand node". A click outside any row offers expand all
        /// and collapse all. Every menu ends with "find", which opens the search box.
        /// </summary>
        internal ObservableCollection<Object> GetInnerContextMenuSource(TreeViewItem TVItem)
        {
            ObservableCollection<object> ret = new ObservableCollection<object>();
            if (TVItem != null)
            {
                if (TVItem.HasItems)
                {
                    // The row is passed as the command parameter, so ExpandCommand expands only
                    // that row's subtree.
                    ret.Add(new RViewModelMenuItem
                    {
                        Icon = RResourceDictionary.GetImage("ArrowUpDown"),
                        Header = "Раскрыть узел",
                        ItemCommand = this.ExpandCommand,
                        ItemCommandParameter = TVItem,
                    });
                }
            }
            else
            {
                // No parameter is set, so ExpandCommand and CollapseCommand receive null and act
                // on the whole tree.
                ret.Add(new RViewModelMenuItem
                {
                    Icon = RResourceDictionary.GetImage("ArrowUpDown"),
                    Header = "Раскрыть все",
                    ItemCommand = this.ExpandCommand
                });
                ret.Add(new RViewModelMenuItem
                {
                    Icon = RResourceDictionary.GetImage("ArrowCollapse"),
                    Header = "Схлопнуть все",
                    ItemCommand = this.CollapseCommand
                });
            }
            ret.Add(new RViewModelMenuItem
            {
                Icon = RResourceDictionary.GetImage("Search"),
                Header = "Найти",
                ItemCommand = this.ShowTVFilterCommand
            });
            return ret;
        }
        #endregion

        /// <summary>
        /// Runs only when the change carries new items. After the base handling, a layout pass
        /// creates containers so that SelectItem can locate and select SelectedObject among them.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                base.OnItemsChanged(e);
                UpdateLayout();
                this.SelectItem();
            }
        }


        /// <summary>
        /// Consumes the path one index per level. With [1, 2], the tree's container at index 1 is
        /// found and expanded, and the remaining [2] selects that row's third child and brings it
        /// into view. An index beyond the item count, or a container that cannot be produced, ends
        /// the walk with a message box.
        /// </summary>
        private void SelectNodeByPath(ItemsControl control, IEnumerable<int> path)
        {
            List<int> pathList = path.ToList();
            if (pathList.Count == 0)
                return;
            if (control.Items.Count > pathList[0])
            {
                var dt = DateTime.Now;
                // разница дат. Для того чтобы влезли все контенеры в контроле
                TimeSpan ts;
                // Runs layout passes until the generator reports generated containers. It returns
                // without selecting anything once roughly fifteen seconds have passed.
                while (control.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                {
                    control.UpdateLayout();
                    ts = dt.Subtract(DateTime.Now);
                    if (ts.Seconds > 15 || ts.Seconds < -15)
                        return;
                }

                TreeViewItem tvi = control.ItemContainerGenerator.ContainerFromIndex(pathList[0]) as TreeViewItem;
                // When the generator has no container for the index, GetTreeViewItem tries to
                // force one into existence through the items panel.
                if (tvi == null)
                    tvi = GetTreeViewItem(control, pathList[0]);
                if (tvi == null)
                {
                    MessageBox.Show("Can not find the Item");
                    return;
                }
                pathList.RemoveAt(0);
                if (pathList.Count == 0)
                {
                    // это был последний
                    tvi.IsSelected = true;
                    tvi.BringIntoView();
                    return;
                }
                // Setting IsExpanded to false and back to true makes the property really change
                // and raises Expanded even for a row already open. The recursive call's wait loop
                // then runs layout until the children's containers exist.
                tvi.IsExpanded = false;
                tvi.Expanded += new RoutedEventHandler(dObject_Expanded);
                tvi.IsExpanded = true;
                SelectNodeByPath(tvi, pathList);
                return;
            }

            MessageBox.Show("In Control " + control.Items.Count + " Searches for a > " + pathList[0]);
        }


        void dObject_Expanded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Forces the container for index i into existence. The row is expanded if needed and its
        /// template is applied. Its ItemsPresenter is found by the template name ItemsHost, or
        /// otherwise by a visual search, repeated after a layout pass. The panel is the presenter's
        /// first visual child.
        /// </summary>
        private TreeViewItem GetTreeViewItem(ItemsControl container, int i)
        {
            if (container != null)
            {
                if (container is TreeViewItem && !((TreeViewItem)container).IsExpanded)
                {
                    container.SetValue(TreeViewItem.IsExpandedProperty, true);
                }

                container.ApplyTemplate();
                ItemsPresenter itemsPresenter;

                itemsPresenter = (ItemsPresenter)container.Template.FindName("ItemsHost", container);

                if (itemsPresenter != null)
                {
                    itemsPresenter.ApplyTemplate();
                }
                else
                {
                    itemsPresenter = Helper.GetVisualChild<ItemsPresenter>(container);
                    if (itemsPresenter == null)
                    {
                        container.UpdateLayout();
                        itemsPresenter = Helper.GetVisualChild<ItemsPresenter>(container);
                    }
                }
                Panel itemsHostPanel = (Panel)VisualTreeHelper.GetChild(itemsPresenter, 0);

                var children = itemsHostPanel.Children;
                VirtualizingStackPanel vsp = itemsHostPanel as VirtualizingStackPanel;
                // A VirtualizingStackPanel realizes index i through its non-public
                // BringIndexIntoView, called by reflection, and the generator is then asked again.
                // For other panels the container is scrolled into view.
                if (vsp != null)
                {
                    MethodInfo mi = vsp.GetType().GetMethod("BringIndexIntoView",
                                BindingFlags.NonPublic | BindingFlags.Instance);
                    mi.Invoke(vsp, new object[] { i });
                    TreeViewItem tvi = (TreeViewItem)container.ItemContainerGenerator.ContainerFromIndex(i);
                    if (tvi != null)
                        return tvi;
                }
                else
                {
                    TreeViewItem tvi = (TreeViewItem)container.ItemContainerGenerator.ContainerFromIndex(i);
                    tvi.BringIntoView();

                }
            }
            return null;
        }
        /// <summary>
        /// Joins the text that Helper.GetPlainText returns for each visible TextBlock and TextBox
        /// in the element, excluding nested rows, separated by single spaces. If those texts are
        /// "Name" and "42", the result is "Name 42".
        /// </summary>
        static string GetText(FrameworkElement obj)
        {
            string result = string.Empty;
            List<FrameworkElement> allElements = GetAllVisualChildrenExceptTreeViewItem(obj);
            List<FrameworkElement> tbs = allElements.FindAll(x => x is TextBlock || x is TextBox);
            foreach (FrameworkElement tb in tbs)
            {
                result += ' ' + Helper.GetPlainText(tb);
            }
            return result.Trim();
        }

        /// <summary>
        /// в этом случае если встретим вложенные контроллы пропускаем их
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        private static List<FrameworkElement> GetAllVisualChildrenExceptTreeViewItem(FrameworkElement parent)
        {
            // Pre-order walk. A hidden or collapsed element is left out together with all its
            // children. A child that is not a FrameworkElement becomes null and contributes
            // nothing, so its subtree is skipped as well. Nested TreeViewItems are not entered, so
            // the result covers only the row itself.
            List<FrameworkElement> childrenList = new List<FrameworkElement>();
            if (parent != null && parent.Visibility == Visibility.Visible)
            {
                childrenList.Add(parent);
                var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
                for (var i = 0; i < childrenCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;
                    if (!(child is TreeViewItem))
                        childrenList.AddRange(GetAllVisualChildrenExceptTreeViewItem(child));
                }
            }
            return childrenList;
        }
        /// <summary>
        /// Yields descendants lazily in depth-first order. The test compares the exact runtime
        /// type, so an instance of a class derived from T is not returned, though its own
        /// descendants are still searched.
        /// </summary>
        public static IEnumerable<T> GetVisualDescendants<T>(DependencyObject item) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(item); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(item, i);

                if (typeof(T) == child.GetType())
                    yield return (T)child;

                foreach (T descendant in GetVisualDescendants<T>(child))
                    yield return descendant;
            }
        }

        /// <summary>
        /// Returns the first descendant, in depth-first order, whose Name equals descendantName, or
        /// null when there is none.
        /// </summary>
        public static T FindVisualDescendant<T>(DependencyObject item, string descendantName) where T : DependencyObject
        {
            return GetVisualDescendants<T>(item).Where(descendant =>
            {
                FrameworkElement fel = descendant as FrameworkElement;
                if (fel == null) return false;
                return fel.Name == descendantName;
            }).FirstOrDefault();
        }

        /// <summary>
        /// State shared by the two handlers below: the tree's ScrollViewer, looked up once, the
        /// horizontal offset to restore, and whether the next scroll change should restore it.
        /// </summary>
        private ScrollViewer _treeViewScrollViewer;
        private bool _treeViewResetHorizScroll;
        private double _treeViewHorizScrollPos;

        /// <summary>
        /// Before a row is brought into view, records the horizontal offset; the next ScrollChanged
        /// puts it back, so the horizontal position stays where it was. The ScrollViewer is looked
        /// up by the template part name _tv_scrollviewer_, and without such a part nothing is done.
        /// </summary>
        private void OnRequestBringIntoView(object sender, RoutedEventArgs e)
        {
            if (_treeViewScrollViewer == null)
            {
                _treeViewScrollViewer = Template.FindName("_tv_scrollviewer_", this) as ScrollViewer;

                if (_treeViewScrollViewer != null)
                {
                    _treeViewScrollViewer.ScrollChanged += TreeViewScrollViewerScrollChanged;
                }
            }

            if (_treeViewScrollViewer == null)
                return;

            _treeViewResetHorizScroll = true;
            _treeViewHorizScrollPos = _treeViewScrollViewer.HorizontalOffset;
        }

        private void TreeViewScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The offset is restored once per request and the flag is cleared, so later scrolling
            // by the user is not overridden.
            if (_treeViewResetHorizScroll)
            {
                _treeViewScrollViewer.ScrollToHorizontalOffset(_treeViewHorizScrollPos);
                _treeViewResetHorizScroll = false;
            }
        }
    }


}
