/*
 * A WPF control that turns the attribute values of a business object into an editable grid built
 * in code rather than through an items control. Setting BusinessObject or ViewMode rebuilds an
 * AttributeValueViewModelCollection into ItemsSource, either top-level only (Hierarchy) or as a
 * depth-first list (Flat). Each change of ItemsSource, of the category filter, or of the applied
 * template clears the previous rows and regenerates them inside PART_Container. Structures and
 * lists become expanders and leaves become a caption plus a styled value control. Every control
 * given a view model is recorded so that search, go-to-category navigation and teardown can find
 * it again. Template choice for each value goes through GetMainStyleControlTemplate and
 * GetAttributeValueControlTemplate, and both use a static resource cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Collections;
using System.Windows.Media;

using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.OperationEngine;
using QUARATOR.Core.Metadata;
using QUARATOR.Controls;
using QUARATOR.Business.TypeManager;
using Core = QUARATOR.Business.Core;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// The applied template must contain a ContentControl named PART_Container. SetLogicalTree
    /// replaces its Content with the generated grid; without it no rows are shown.
    /// </summary>
    [TemplatePart(Name = "PART_Container", Type = typeof(ContentControl))]
    public class AttributeValueViewer : Control
    {


        /// <summary>
        /// Tooltip text used while category codes are hidden. It is also the registered default of
        /// ShowCategoryTooltip.
        /// </summary>
        internal const String DefaultShowCategoryTooltip = "Показать коды категорий";
        /// <summary>
        /// Tooltip text used once category codes are shown. OnShowHideCategoryCommandChanged
        /// switches between this and the default.
        /// </summary>
        internal const String CheckedShowCategoryTooltip = "Скрыть коды категорий";
        public static readonly DependencyProperty BusinessObjectProperty;
        /// <summary>
        /// Internal, because ItemsSource is only filled by SetBusinessObject. Its change callback
        /// rebuilds the visual rows and disposes the previous collection.
        /// </summary>
        internal static readonly DependencyProperty ItemsSourceProperty;
        public static readonly DependencyProperty IsReadOnlyProperty;

        public static readonly DependencyProperty IsOutlineExpandedProperty;

        public static readonly DependencyProperty CategoryFilterProperty;
        public static readonly DependencyProperty CategoryFilterTypeProperty;

        public static readonly DependencyProperty IsShowCategoryProperty;

        public static readonly RoutedEvent IsShowCategoryChangedEvent;
        public static readonly DependencyProperty ViewModeProperty;

        /// <summary>
        /// The key stays internal so that only this control can write ShowCategoryTooltip. Outside
        /// code reads it through ShowCategoryTooltipProperty.
        /// </summary>
        internal static readonly DependencyPropertyKey ShowCategoryTooltipPropertyKey;
        internal static readonly DependencyProperty ShowCategoryTooltipProperty;

        internal static readonly DependencyProperty CategorySearchFilterProperty;

        /// <summary>
        /// The read-only key for the search result list. It is written by ApplyCategorySearchFilter
        /// and reset to null by ClearControlDataContext.
        /// </summary>
        internal static readonly DependencyPropertyKey FoundedCategoryCollectionPropertyKey;
        internal static readonly DependencyProperty FoundedCategoryCollectionProperty;


        internal static readonly DependencyProperty SelectedCategoryProperty;


        public static readonly DependencyProperty IsShowSearchCategoryPanelProperty;

        #region Fields

        /// <summary>
        /// Every element that received a view model as DataContext in the current tree, in creation
        /// order. GoToCategory searches it, and ClearControlDataContext unbinds it and sets it back
        /// to null on each rebuild.
        /// </summary>
        private List<FrameworkElement> m_ControlsWithDataContext;
        /// <summary>
        /// Maps each structure-list view model to the Grid holding its rows. OnAddNewItemEvent can
        /// then append a row in place instead of rebuilding the whole tree.
        /// </summary>
        private Dictionary<AttributeValueViewModel, Grid> m_CollectionItemsAndContainers;

        /// <summary>
        /// IDs of the attributes allowed by CategoryFilter. An empty set means no filtering, and
        /// IsFilterContainsAttributeID then admits every attribute.
        /// </summary>
        private HashSet<Int64> m_FilterAttributesID;

        /// <summary>
        /// The commands are static and bound per class in the static constructor, so every instance
        /// handles them.
        /// </summary>
        private static RoutedCommand m_ShowHideCategoryCommand;
        private static RoutedCommand m_GoToCategoryCommand;
        private static RoutedCommand m_ShowSearchCategoryPanelCommand;

        /// <summary>
        /// Cached once for all instances from the first instance that asks, in the same way as
        /// g_Resources.
        /// </summary>
        private static Style m_ExpanderStyle;
        /// <summary>
        /// A cache shared by all instances, keyed only by resource name. The first lookup made by
        /// any instance is reused everywhere, already sealed.
        /// </summary>
        private static IDictionary<String, Object> g_Resources;

        #endregion

        #region CompareComparator
        
        /// <summary>
        /// Orders rows by the attribute's SortOrderNumber, then breaks ties by RECN when both sides
        /// are AttributeUserValue. For example, sort orders 5 and 3 give a positive result, so x
        /// goes after y. Equal sort orders on two user values with RECN 2 and 1 also put x after y.
        /// Any other tie returns 0, and because List.Sort is not stable those rows keep no
        /// guaranteed order.
        /// </summary>
        private static int CompareAttributeBySortOrder(AttributeValueViewModel x, AttributeValueViewModel y)
        {
            int result;
            result = x.AttributeValue.Attribute.SortOrderNumber.CompareTo(y.AttributeValue.Attribute.SortOrderNumber);
            if (result == 0)
            {
                var xUserValue = x.AttributeValue as AttributeUserValue;
                var yUserValue = y.AttributeValue as AttributeUserValue;
                if (xUserValue != null && yUserValue != null)
                {
                    result = xUserValue.RECN.CompareTo(yUserValue.RECN);
                }
            }
          
            return result;
        }


        #endregion

        #region Constructor

        /// <summary>
        /// Registers all dependency properties, commands and the routed event once per type. The
        /// class command bindings make every AttributeValueViewer answer the three commands without
        /// per-instance bindings.
        /// </summary>
        static AttributeValueViewer()
        {
            // AddOwner shares the TextBoxBase property identity and metadata. OnPropertyChanged
            // compares against this field to push read-only state into the view models.
            IsReadOnlyProperty = TextBoxBase.IsReadOnlyProperty.AddOwner(typeof(AttributeValueViewer));

            IsShowCategoryProperty = DependencyProperty.Register("IsShowCategory", typeof(Boolean), typeof(AttributeValueViewer),
                new FrameworkPropertyMetadata(false));

            BusinessObjectProperty = DependencyProperty.Register("BusinessObject", typeof(IDynamicTypeDescriptor), typeof(AttributeValueViewer),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnBusinessObjectChanged)));

            ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(AttributeValueViewer), 
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnItemsSourceChanged)));

            IsOutlineExpandedProperty = DependencyProperty.Register("IsOutlineExpanded", typeof(Boolean), typeof(AttributeValueViewer),
                new FrameworkPropertyMetadata(false));

            // Makes the control pick up its default style keyed by its own type from the theme
            // resources.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AttributeValueViewer),
                new FrameworkPropertyMetadata(typeof(AttributeValueViewer)));

            // CategoryFilter and CategoryFilterType share one callback, so changing either
            // recomputes the allowed attribute IDs and rebuilds the rows.
            CategoryFilterProperty = DependencyProperty.Register("CategoryFilter", typeof(String), typeof(AttributeValueViewer),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnCategoryFilterChanged)));

            CategoryFilterTypeProperty = DependencyProperty.Register("CategoryFilterType", typeof(CategoryFilterType), typeof(AttributeValueViewer),
              new FrameworkPropertyMetadata(CategoryFilterType.Name, new PropertyChangedCallback(OnCategoryFilterChanged)));

            ShowCategoryTooltipPropertyKey = DependencyProperty.RegisterReadOnly("ShowCategoryTooltip", typeof(String), typeof(AttributeValueViewer),
            new FrameworkPropertyMetadata(DefaultShowCategoryTooltip));
            ShowCategoryTooltipProperty = ShowCategoryTooltipPropertyKey.DependencyProperty;

            m_ShowHideCategoryCommand = new RoutedCommand("ShowHideCategoryCommand", typeof(AttributeValueViewer));
            m_GoToCategoryCommand = new RoutedCommand("GoToCategoryCommand", typeof(AttributeValueViewer));
            m_ShowSearchCategoryPanelCommand = new RoutedCommand("ShowSearchCategoryPanelCommand", typeof(AttributeValueViewer));
                      
            CommandManager.RegisterClassCommandBinding(typeof(AttributeValueViewer),
                new CommandBinding(m_ShowHideCategoryCommand, new ExecutedRoutedEventHandler(OnShowHideCategoryCommandChanged)));

            CommandManager.RegisterClassCommandBinding(typeof(AttributeValueViewer),
                new CommandBinding(m_GoToCategoryCommand, new ExecutedRoutedEventHandler(ExecuteGoToCategoryCommand), new CanExecuteRoutedEventHandler(CanExecuteGoToCategoryCommand)));

            CommandManager.RegisterClassCommandBinding(typeof(AttributeValueViewer),
               new CommandBinding(m_ShowSearchCategoryPanelCommand, new ExecutedRoutedEventHandler(ExecuteShowSearchCategoryPanelCommand)));

            // Bubbling, so an ancestor can react when the user toggles category codes in any
            // viewer below it.
            IsShowCategoryChangedEvent = EventManager.RegisterRoutedEvent("IsShowCategoryChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AttributeValueViewer));

            CategorySearchFilterProperty = DependencyProperty.Register("CategorySearchFilter", typeof(String), typeof(AttributeValueViewer),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnCategorySearchFilterChanged)));

            FoundedCategoryCollectionPropertyKey = DependencyProperty.RegisterReadOnly("FoundedCategoryCollection", typeof(IEnumerable), typeof(AttributeValueViewer),
              new FrameworkPropertyMetadata(null));
            FoundedCategoryCollectionProperty = FoundedCategoryCollectionPropertyKey.DependencyProperty;

            SelectedCategoryProperty = DependencyProperty.Register("SelectedCategory", typeof(Object), typeof(AttributeValueViewer),
               new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSelectedCategoryChanged)));

            IsShowSearchCategoryPanelProperty = DependencyProperty.Register("IsShowSearchCategoryPanel", typeof(Boolean), typeof(AttributeValueViewer),
             new FrameworkPropertyMetadata(false));


           // Defaults to Hierarchy. A change rebuilds the view model collection from the current
           // BusinessObject.
           ViewModeProperty = DependencyProperty.Register("ViewModeProperty", typeof(AttributeValueViewMode), typeof(AttributeValueViewer),
                     new FrameworkPropertyMetadata(AttributeValueViewMode.Hierarchy,  new System.Windows.PropertyChangedCallback(OnViewModeChanged)));

        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Holds the result of the last category search, sorted by NameForFoundedList. It is null
        /// when there is no ItemsSource or after a rebuild.
        /// </summary>
        public IEnumerable FoundedCategoryCollection
        {
            get
            {
                return (IEnumerable)GetValue(FoundedCategoryCollectionProperty);
            }         
        }


        /// <summary>
        /// The item picked in the search panel. Only an AttributeValueViewModel enables
        /// GoToCategoryCommand.
        /// </summary>
        public Object SelectedCategory
        {
            get
            {
                return GetValue(SelectedCategoryProperty);
            }
            set
            {
                SetValue(SelectedCategoryProperty, value);
            }
        }

        public Boolean IsShowSearchCategoryPanel
        {
            get
            {
                return (Boolean)GetValue(IsShowSearchCategoryPanelProperty);
            }
            set
            {
                SetValue(IsShowSearchCategoryPanelProperty, value);
            }
        }

        public String ShowCategoryTooltip
        {
            get
            {
                return (String)GetValue(ShowCategoryTooltipProperty);
            }           
        }
    


        public static RoutedCommand ShowHideCategoryCommand
        {
            get
            {
                return m_ShowHideCategoryCommand;
            }
        }


        public static RoutedCommand GoToCategoryCommand
        {
            get
            {
                return m_GoToCategoryCommand;
            }
        }


        public static RoutedCommand ShowSearchCategoryPanelCommand
        {
            get
            {
                return m_ShowSearchCategoryPanelCommand;
            }
        }
        /// <summary>
        /// Enables navigation only when the selected search entry is a view model. Any other object
        /// or null disables the command.
        /// </summary>
        private static void CanExecuteGoToCategoryCommand(Object sender, CanExecuteRoutedEventArgs e)
        {
            AttributeValueViewer avViewer = sender as AttributeValueViewer;
            e.CanExecute = avViewer.SelectedCategory is AttributeValueViewModel;
        }
        /// <summary>
        /// Finds the first non-TextBlock control bound to vm; captions are skipped so the value
        /// control or expander is the target. It then expands every Expander along its logical
        /// parent chain, including the control itself if it is one. If any of them had been
        /// collapsed, focusing waits 300 ms on a DispatcherTimer so the newly shown content can be
        /// laid out first. Otherwise it goes to the control at once. A vm with no bound control
        /// does nothing.
        /// </summary>
        private void GoToCategory(AttributeValueViewModel vm)
        {
            FrameworkElement controlForFind = null;
            foreach (FrameworkElement item in m_ControlsWithDataContext)
            {
                if (item is TextBlock) continue;
                Object dt = item.DataContext;
                // Compares references, so only the exact view model instance matches, not an equal
                // copy.
                if (dt != null && dt == vm)
                {
                    controlForFind = item;
                    break;
                }
            }

            if (controlForFind != null)
            {
                // Becomes true only when at least one ancestor expander had to be opened; this
                // decides whether to delay.
                Boolean isExpanded = false;
                for (FrameworkElement parent = controlForFind; parent != null;
                  parent = parent.Parent as FrameworkElement)
                {
                    Expander expander = parent as Expander;
                    if (expander != null)
                    {
                        if (!expander.IsExpanded)
                            isExpanded = true;
                        expander.IsExpanded = true;
                    }
                }

                //Если свернут контэнер
                if (isExpanded)
                {
                    // The target travels in Tag so that timer_Tick can read it. The timer is
                    // unhooked there after one tick.
                    DispatcherTimer timer = new DispatcherTimer();
                    timer.Tag = controlForFind;
                    timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
                    timer.Tick += timer_Tick;
                    timer.Start();
                }
                else
                {
                    GoToControl(controlForFind);
                }
            }
        }

        /// <summary>
        /// Collects control and all its visual descendants in depth-first preorder, with the root
        /// first. Non-UIElement children such as visuals without input support are skipped along
        /// with their subtrees.
        /// </summary>
        private static List<UIElement> GetAllVisualChildren(UIElement control)
        {
            List<UIElement> result = new List<UIElement>();

            result.Add(control);

            Int32 count = VisualTreeHelper.GetChildrenCount(control);
            for (Int32 i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(control, i);
                UIElement childElement = child as UIElement;
                if (childElement != null)
                {
                    result.AddRange(GetAllVisualChildren(childElement));
                }
            }

            return result;
        }

        /// <summary>
        /// Picks a focus target among enabled, focusable descendants. The first text box wins,
        /// otherwise the first Selector such as a combo box or list, otherwise the first focusable
        /// element in tree order. For example, if the order is [Button, ComboBox, TextBox], the
        /// TextBox is chosen. It returns null for a null control or when nothing is focusable.
        /// </summary>
        private UIElement GetFirstFocusableElement(FrameworkElement control)
        {
            UIElement result = null;

            if (control != null)
            {
                var children = GetAllVisualChildren(control);
                var collection = children.Where(entry => entry.Focusable && entry.IsEnabled);
                var focusableEntries = new List<UIElement>(collection);
                if (focusableEntries.Count > 0)
                {
                    for (var i = 0; i < focusableEntries.Count; i++)
                    {
                        result = focusableEntries[i] as TextBoxBase;
                        if (result != null) break;
                    }
                    if (result == null)
                    {
                        for (var i = 0; i < focusableEntries.Count; i++)
                        {
                            result = focusableEntries[i] as Selector;
                            if (result != null) break;
                        }
                    }
                    if (result == null)
                    {
                        result = focusableEntries[0];
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// Scrolls control into view, then focuses its best input element. For an Expander the
        /// search runs in the header, because the header holds the editable value of a structure.
        /// </summary>
        private void GoToControl(FrameworkElement control)
        {
            control.BringIntoView();
            if (control is Expander)
            {
                control = ((Expander)control).Header as FrameworkElement;
            }

            if (control != null)
            {
                UIElement focusableEntry = GetFirstFocusableElement(control);
                if (focusableEntry != null)
                {
                    focusableEntry.Focus();
                }
            }
        }

        /// <summary>
        /// Stops and unsubscribes first so the delayed navigation runs exactly once per timer.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = (DispatcherTimer)sender;
            timer.Stop();
            timer.Tick -= timer_Tick;

            FrameworkElement controlForFind = timer.Tag as FrameworkElement;

            GoToControl(controlForFind);
        }

        /// <summary>
        /// Closes the search panel before navigating, so the panel no longer covers the target when
        /// it is focused.
        /// </summary>
        private static void ExecuteGoToCategoryCommand(Object sender, ExecutedRoutedEventArgs e)
        {
            AttributeValueViewer avViewer = sender as AttributeValueViewer;
            if (avViewer != null)
            {
                avViewer.IsShowSearchCategoryPanel = false;
                avViewer.GoToCategory(avViewer.SelectedCategory as AttributeValueViewModel);               
            }
        }

        private static void ExecuteShowSearchCategoryPanelCommand(Object sender, ExecutedRoutedEventArgs e)
        {
            AttributeValueViewer avViewer = sender as AttributeValueViewer;
            if (avViewer != null)
            {
                avViewer.IsShowSearchCategoryPanel = true;
            }   
        }


       

        private static void OnShowHideCategoryCommandChanged(Object sender, ExecutedRoutedEventArgs e)
        {          
            AttributeValueViewer avViewer = sender as AttributeValueViewer;
            if (avViewer != null)
            {
                avViewer.OnShowHideCategoryCommandChanged();
            }
        }

        /// <summary>
        /// SetCurrentValue flips the flag without replacing a binding or style setter on
        /// IsShowCategory. The tooltip is then chosen from the new value, and IsShowCategoryChanged
        /// is raised for ancestors.
        /// </summary>
        private void OnShowHideCategoryCommandChanged()
        {


            Boolean toggleValue = IsShowCategory;
            SetCurrentValue(IsShowCategoryProperty, !toggleValue);
            SetValue(ShowCategoryTooltipPropertyKey, IsShowCategory ? CheckedShowCategoryTooltip : DefaultShowCategoryTooltip);

            RoutedEventArgs e = new RoutedEventArgs(AttributeValueViewer.IsShowCategoryChangedEvent, this);
            this.RaiseEvent(e);
        }

        public Boolean IsShowCategory
        {
            get
            {
                return (Boolean)GetValue(IsShowCategoryProperty);
            }
            set
            {                
                SetValue(IsShowCategoryProperty, value);
            }
        }

        public event RoutedEventHandler IsShowCategoryChanged
        {
            add
            {
                AddHandler(AttributeValueViewer.IsShowCategoryChangedEvent, value);
            }
            remove
            {
                RemoveHandler(AttributeValueViewer.IsShowCategoryChangedEvent, value);
            }
        }
        
        public IDynamicTypeDescriptor BusinessObject
        {
            get
            {
                return (IDynamicTypeDescriptor)GetValue(BusinessObjectProperty);
            }
            set
            {
                SetValue(BusinessObjectProperty, value);
            }
        }

        public AttributeValueViewMode ViewMode
        {
            get
            {
                return (AttributeValueViewMode)GetValue(ViewModeProperty);
            }
            set
            {
                SetValue(ViewModeProperty, value);
            }


        }

        public String CategoryFilter
        {
            get
            {
                return (String)GetValue(CategoryFilterProperty);
            }
            set
            {
                SetValue(CategoryFilterProperty, value);
            }
        }

        public CategoryFilterType CategoryFilterType
        {
            get
            {
                return (CategoryFilterType)GetValue(CategoryFilterTypeProperty);
            }
            set
            {
                SetValue(CategoryFilterTypeProperty, value);
            }
        }

        internal String CategorySearchFilter
        {
            get
            {
                return (String)GetValue(CategorySearchFilterProperty);
            }
            set
            {
                SetValue(CategorySearchFilterProperty, value);
            }
        }

        private static void OnSelectedCategoryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            
        }

        private static void OnCategorySearchFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AttributeValueViewer thisControl = (AttributeValueViewer)d;

            thisControl.ApplyCategorySearchFilter();
        }

        /// <summary>
        /// Rebuilds FoundedCategoryCollection for the current search text from the view models in
        /// ItemsSource, sorted by NameForFoundedList. With no ItemsSource the result is null.
        /// </summary>
        private void ApplyCategorySearchFilter()
        {
            var filter = CategorySearchFilter;

            var eninityRoot = ItemsSource;
            ICollection<AttributeValueViewModel> founded = null;
            if (eninityRoot != null)
            {
                founded = new List<AttributeValueViewModel>(eninityRoot.GetAttributeValueViewModelsByFilter(filter).OrderBy(s => s.NameForFoundedList));
            }

            SetValue(FoundedCategoryCollectionPropertyKey, founded);

           
        }

        public Boolean IsReadOnly
        {
            get
            {
                return (Boolean)GetValue(IsReadOnlyProperty);
            }
            set
            {
                SetValue(IsReadOnlyProperty, value);
            }
        }

        public Boolean IsOutlineExpanded
        {
            get
            {
                return (Boolean)GetValue(IsOutlineExpandedProperty);
            }
            set
            {
                SetValue(IsOutlineExpandedProperty, value);
            }
        }


        /// <summary>
        /// Returns true when no filter is active, meaning the set is null or empty. Otherwise it
        /// returns true only for IDs in the set; with the set {12, 7}, ID 12 passes and ID 5 is
        /// rejected.
        /// </summary>
        internal Boolean IsFilterContainsAttributeID(Int64 attributeID)
        {
            Boolean result = true;

            ICollection<Int64> currentFilter = FilterAttributesID;
            if (currentFilter != null && currentFilter.Count > 0)
            {
                result = currentFilter.Contains(attributeID);
            }

            return result;
        }


        internal ICollection<Int64> FilterAttributesID
        {
            get
            {
                return m_FilterAttributesID;
            }
        }

        private static void OnCategoryFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AttributeValueViewer thisControl = (AttributeValueViewer)d;

            thisControl.ApplyCategoryFilter();            
        }

        /// <summary>
        /// Turns CategoryFilter into a set of attribute IDs, then rebuilds the rows. The set is
        /// reset first, so blank text, a null BusinessObject or no attribute values all mean no
        /// filter.
        /// </summary>
        private void ApplyCategoryFilter()
        {
            m_FilterAttributesID = new HashSet<long>();

            HashSet<Int64> currentFilterAttributeIDs = new HashSet<Int64>();

            String filterText = CategoryFilter;
            if (BusinessObject != null && !String.IsNullOrWhiteSpace(filterText) && BusinessObject.HasAttributeValues)
            {
                IType type = null;
                // Only the first attribute value is looked at. Its Attribute.TypeDeclaration is
                // the type used to resolve every token.
                foreach (var av in BusinessObject.AttributeValues)
                {
                    type = av.Attribute.TypeDeclaration;
                    break;
                }

                if (type != null)
                {
                    // Tokens are split on commas and not trimmed. For Name the text is passed as
                    // it is; the numeric TryParse calls accept surrounding spaces by default. In
                    // AttributeID mode, "12,abc,7" looks up 12 and 7 and skips "abc". A token that
                    // resolves to no attribute is dropped, and if none resolve the set stays empty
                    // so every attribute passes.
                    var tokens = filterText.Split(',');

                    for (Int32 i = 0; i < tokens.Length; i++)
                    {
                        IAttribute attribute = null;

                        switch (CategoryFilterType)
                        {
                            case CategoryFilterType.Name:
                                attribute = type.AllAttributes.FindByAnyName(tokens[i]);
                                break;
                            case CategoryFilterType.AttributeID:
                                Int64 attributeID = 0;
                                if (Int64.TryParse(tokens[i], out attributeID))
                                {
                                    attribute = type.AllAttributes.FindByID(attributeID);
                                }
                                break;
                            case CategoryFilterType.CategoryID:
                                Int32 categoryID = 0;
                                if (Int32.TryParse(tokens[i], out categoryID))
                                {
                                    attribute = type.AllAttributes.FindByINCD(categoryID);
                                }
                                break;
                        }

                        if (attribute != null)
                        {
                            currentFilterAttributeIDs.Add((long)attribute.ID);
                        }
                    }                   
                }

                // The set is replaced as a whole, so IsFilterContainsAttributeID never sees a
                // half-built filter.
                m_FilterAttributesID = currentFilterAttributeIDs;
            }
            SetLogicalTree();
        }

        /// <summary>
        /// Forwards IsReadOnly changes to the current view models. SetLogicalTree does the same
        /// after each rebuild, because new items start without it.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == IsReadOnlyProperty)
            {
                SetItemsSourceIsReadOnly();
            }
        }

        private void SetItemsSourceIsReadOnly()
        {
            var itemsSource = ItemsSource;
            if (itemsSource != null)
            {
                itemsSource.SetIsReadOnly(IsReadOnly);               
            }
        }
        #endregion
        #region Private Properties
        /// <summary>
        /// The getter casts to AttributeValueViewModelCollection, so only that type may be stored
        /// in ItemsSourceProperty.
        /// </summary>
        private AttributeValueViewModelCollection ItemsSource
        {
            get
            {
                return (AttributeValueViewModelCollection)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Looks the name up with FindResource on first use, which throws if the resource does not
        /// exist. Templates and styles are sealed so the cached instance can be shared across
        /// controls, and the result is stored for every later caller.
        /// </summary>
        private Object GetResource(String resourceName)
        {
            Object result = null;

            if(g_Resources == null)
            {
                g_Resources = new Dictionary<String, Object>();
            }

            if(!g_Resources.TryGetValue(resourceName, out result))
            {


                result = this.FindResource(resourceName);
                FrameworkTemplate templ = result as FrameworkTemplate;
                if (templ != null)
                {
                    templ.Seal();
                }

                Style style = result as Style;
                if(style != null)
                {
                    style.Seal();
                }

                g_Resources.Add(resourceName, result);
            }


            return result;
        }

        private ControlTemplate GetControlTemplate(String resourceName)
        {
            return (ControlTemplate)GetResource(resourceName);
        }

        private Style GetStyle(String resourceName)
        {
            return (Style)GetResource(resourceName);
        }

        /// <summary>
        /// Chooses the outer template for a value. Deferred calculation wins first. Single-valued
        /// or binary attributes then get the per-value template. Attributes with possible values
        /// get a multi-selection or a single-selection list. Other multi-valued strings (masked or
        /// plain), numbers and dates get their own templates. Anything else falls back to
        /// NotFoundTemplate.
        /// </summary>
        internal ControlTemplate GetMainStyleControlTemplate(AttributeValueViewModel vm)
        {
            ControlTemplate result = null;

            IAttributeValue av = vm.AttributeValue;
            IAttribute attr = av.Attribute;

            var avInstance = av as AttributeValue;
            if (avInstance != null && avInstance.IsCalculateLater)
            {
                result = GetControlTemplate("CalculateLaterTemplate");
            }


            if (result == null)
            {
                if (attr.IsOnlyOneValue || attr.IsBinary)
                {
                    result = GetAttributeValueControlTemplate(vm);
                }
                else if (attr.HasPossibleValues)
                {

                    if (attr.IsMultiSelection)
                    {
                        result = GetControlTemplate("MultiValuesWithMultiSelectionPossibleValuesTemplate");
                    }
                    else
                    {
                        result = GetControlTemplate("MultiValuesWithPossibleValuesTemplate");
                    }

                }
                else if (attr.IsString)
                {
                    if (attr.Restriction is IMaskedValueRestriction)
                    {
                        result = GetControlTemplate("MaskedStringMultiValuesWithoutPossibleValuesTemplate");
                    }
                    else
                    {
                        result = GetControlTemplate("StringMultiValuesWithoutPossibleValuesTemplate");
                    }

                }
                else if (attr.IsNumber)
                {
                    result = GetControlTemplate("NumberMultiValuesWithoutPossibleValuesTemplate");
                }
                else if (attr.IsDate)
                {
                    result = GetControlTemplate("DateMultiValuesWithoutPossibleValuesTemplate");
                }
            }

            if (result == null)
            {
                result = GetControlTemplate("NotFoundTemplate");
            }

            return result;
        }

        /// <summary>
        /// Chooses the editor template for one value. Deferred calculation comes first, then the
        /// possible-values list (multi, editable single or single), then masked or plain string,
        /// sum, number, boolean, date and binary. IsSumma is tested before IsNumber, so a sum
        /// attribute gets SummaFieldTemplate even if it also counts as a number. Attributes
        /// rejected by the category filter get null instead of any template.
        /// </summary>
        internal ControlTemplate GetAttributeValueControlTemplate(AttributeValueViewModel vm)
        {
            ControlTemplate result = null;

            IAttributeValue av = vm.AttributeValue;
            AttributeValue avInstance = av as AttributeValue;
            IAttribute attr = av.Attribute;

            if (avInstance != null && avInstance.IsCalculateLater)
            {
                result = GetControlTemplate("CalculateLaterTemplate");
            }

            if (result == null)
            {
                if (attr.HasPossibleValues)
                {
                    if (attr.IsMultiSelection)
                    {
                        result = GetControlTemplate("MultiSelectionListTemplate");
                    }
                    else if(attr.HasEditablePossibleValues)
                    {
                        result = GetControlTemplate("SingleListTemplateEditable");
                    }
                    else
                    {
                        result = GetControlTemplate("SingleListTemplate");
                    }
                }
                else if (attr.IsString)
                {
                    if (attr.Restriction is IMaskedValueRestriction)
                    {
                        result = GetControlTemplate("MaskedStringFieldTemplate");
                    }
                    else
                    {
                        result = GetControlTemplate("StringFieldTemplate");
                    }
                }
                else if (attr.IsSumma)
                {
                    result = GetControlTemplate("SummaFieldTemplate");
                }
                else if (attr.IsNumber)
                {
                    result = GetControlTemplate("NumberFieldTemplate");
                }
                else if (attr.IsBoolean)
                {
                    result = GetControlTemplate("BooleanFieldTemplate");
                }
                else if (attr.IsDate)
                {
                    result = GetControlTemplate("DateFieldTemplate");
                }
                else if (attr.IsBinary)
                {
                    result = GetControlTemplate("BinaryTemplate");
                }
            }

            if (result == null)
            {
                result = GetControlTemplate("NotFoundTemplate");
            }

            if (!IsFilterContainsAttributeID((long)vm.AttributeValue.Attribute.ID))
            {
                result = null;
            }

            return result;
        }

        #endregion


        #region Private methods
        /// <summary>
        /// The tree can only be built once the template exists, because the rows go into
        /// PART_Container.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            SetLogicalTree();
        }

        /// <summary>
        /// Uses the implicit Expander style found from this control's resources. It is stored
        /// statically after the first lookup.
        /// </summary>
        private Style ExpanderStyle
        {
            get
            {
                if(m_ExpanderStyle == null)
                {
                    m_ExpanderStyle = (Style)this.FindResource(typeof(Expander));
                }
                return m_ExpanderStyle;
            }
        }
        private Style MainItemStyle
        {
            get
            {

                return (Style)GetResource("MainItemStyle");
            }
        }
        private Style AttributeValueStyle
        {
            get
            {
                return (Style)GetResource("AttributeValueStyle");
            }
        }
        private ControlTemplate ExpanderListTempl
        {
            get
            {
                return (ControlTemplate)GetResource("ExpanderHeaderListTemplate");
            }
        }
        private ControlTemplate ExpanderTempl
        {
            get
            {
                return (ControlTemplate)GetResource("ExpanderHeaderTemplate");
            }
        }
        /// <summary>
        /// Does nothing before a template is applied. Otherwise it regenerates the rows and then
        /// reapplies IsReadOnly to the view models of the current ItemsSource.
        /// </summary>
        private void SetLogicalTree()
        {
            // Try to get the template
            if (Template != null)
            {
                ContentControl container = Template.FindName("PART_Container", this) as ContentControl;
                SetLogicalTree(container);
                SetItemsSourceIsReadOnly();
            }
        }
        /// <summary>
        /// Old content is detached and all recorded controls are unbound and unsubscribed before
        /// new rows are generated. This also runs when the template has no PART_Container, so stale
        /// bindings are still released.
        /// </summary>
        private void SetLogicalTree(ContentControl container)
        {

            if(container != null)
            {
                // Empty out previous
                container.Content = null;
            }

            ClearControlDataContext();

            if (container != null)
            {

                // Get the new content
                DependencyObject content = null;
                var itemsSource = ItemsSource;
                if (itemsSource != null)
                {
                    content = GenerateLogicalTree(itemsSource);
                }

                container.Content = content;
            }
        }

        private static void OnBusinessObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AttributeValueViewer thisControl = (AttributeValueViewer)d;
            thisControl.SetBusinessObject((IDynamicTypeDescriptor)e.NewValue);
        }

        /// <summary>
        /// Only rebuilds when an object is present; with no BusinessObject there is nothing to
        /// regroup.
        /// </summary>
        private static void OnViewModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AttributeValueViewer thisControl = (AttributeValueViewer)d;
            if(thisControl.BusinessObject != null)
                thisControl.SetBusinessObject(thisControl.BusinessObject);

        }

        /// <summary>
        /// Hierarchy mode wraps only the top-level attribute values, ordered by SortOrderNumber.
        /// Nested values come from each view model's ChildItems when rows are generated.
        /// </summary>
        private AttributeValueViewModelCollection GetHierarchicalAttributeValueViewModelCollection(IDynamicTypeDescriptor dynamicTypeDescriptor)
        {
            AttributeValueViewModelCollection result = null;

            if (dynamicTypeDescriptor != null && dynamicTypeDescriptor.HasAttributeValues)
            {
                result = new AttributeValueViewModelCollection();

                var attrs = new List<IAttributeValue>(dynamicTypeDescriptor.AttributeValues);
                foreach (var av in attrs.OrderBy(attr => attr.Attribute.SortOrderNumber))
                {
                    result.Add(new AttributeValueViewModel(av, this));

                }
            }

            return result;
        }

        /// <summary>
        /// Adds parent and then its descendants depth-first to coll. A structure without a header
        /// is left out, but its children are still added. A list value is added with its own
        /// children kept and is not descended into. Any other value has its child items emptied and
        /// its children appended after it as separate rows. Example: a headed structure T with
        /// child C gives T then C; a headerless S with A and B gives A then B.
        /// </summary>
        private void FillFlatAttributeValueViewModelCollection(AttributeValueViewModelCollection coll, AttributeValueViewModel parent)
        {
            var isAdd = true;
            var isChild = true;

            var structure = parent.AttributeValue as IAttributeStructureValue;
            if (structure != null && structure.IsHasHeader == false)
            {
                isAdd = false;
            }

            if (isAdd)
            {
                if (parent.AttributeValue is IAttributeListValue)
                {
                    isChild = false;
                }
                else
                {
                    parent.SetEmptyChildItems();
                }

                coll.Add(parent);
            }

            var parentTD = parent.AttributeValue;
            if (isChild && parentTD != null && parentTD.HasAttributeValues)
            {
                var attrs = new List<IAttributeValue>(parentTD.AttributeValues);
                // OrderBy is stable, so children with equal sort order keep their source order.
                foreach (var av in attrs.OrderBy(attr => attr.Attribute.SortOrderNumber))
                {
                    var vm = new AttributeValueViewModel(av, this); ;
                    FillFlatAttributeValueViewModelCollection(coll, vm);
                }
            }
        }


        /// <summary>
        /// Flat mode produces one ordered list by walking every top-level value through
        /// FillFlatAttributeValueViewModelCollection. The result is null when the object has no
        /// attribute values.
        /// </summary>
        private AttributeValueViewModelCollection GetFlatAttributeValueViewModelCollection(IDynamicTypeDescriptor dynamicTypeDescriptor)
        {
            AttributeValueViewModelCollection result = null;

            if (dynamicTypeDescriptor != null && dynamicTypeDescriptor.HasAttributeValues)
            {
                result = new AttributeValueViewModelCollection();

                var attrs = new List<IAttributeValue>(dynamicTypeDescriptor.AttributeValues);
                foreach (var av in attrs.OrderBy(attr => attr.Attribute.SortOrderNumber))
                {
                    var vmAv = new AttributeValueViewModel(av, this);
                    FillFlatAttributeValueViewModelCollection(result, vmAv);
                }
            }

            return result;
        }

        private AttributeValueViewModelCollection GetAttributeValueViewModelCollection(IDynamicTypeDescriptor dynamicTypeDescriptor)
        {
            AttributeValueViewModelCollection result = null;

            // Any ViewMode other than Hierarchy or Flat leaves the result null, so no rows are
            // shown.
            switch (ViewMode)
            {
                case AttributeValueViewMode.Hierarchy:
                    result = GetHierarchicalAttributeValueViewModelCollection(dynamicTypeDescriptor);
                    break;
                case AttributeValueViewMode.Flat:
                    result = GetFlatAttributeValueViewModelCollection(dynamicTypeDescriptor);
                    break;
            }

            return result;
        }


        /// <summary>
        /// Builds the new collection and recomputes the filter before assigning ItemsSource. The
        /// rebuild triggered by OnItemsSourceChanged then already sees the new filter set.
        /// </summary>
        private void SetBusinessObject(IDynamicTypeDescriptor obj)
        {
            AttributeValueViewModelCollection attr = null;
            var td = obj;
            if (td != null)
            {
                attr = GetAttributeValueViewModelCollection(td);
            }

            ApplyCategoryFilter();

            SetValue(ItemsSourceProperty, attr);
        }

        /// <summary>
        /// Rebuilds first, which unbinds the controls and unsubscribes from the old view models,
        /// and only then disposes the old collection.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AttributeValueViewer thisControl = (AttributeValueViewer)d;
            thisControl.SetLogicalTree();

            AttributeValueViewModelCollection oldcoll = (AttributeValueViewModelCollection)e.OldValue;
            if (oldcoll != null)
            {
                oldcoll.Dispose();
            }
        }

        /// <summary>
        /// Sets vm as DataContext and records the control for navigation and cleanup. With
        /// bindVisibility set, the control's Visibility follows the view model's Visibility
        /// property through a DataContext-relative binding.
        /// </summary>
        private void SetControlDataContext(FrameworkElement control, AttributeValueViewModel vm, Boolean bindVisibility)
        {
            if(m_ControlsWithDataContext == null)
            {
                m_ControlsWithDataContext = new List<FrameworkElement>();
            }

            

            control.DataContext = vm;
            if (bindVisibility)
            {
                Binding visibilityBinding = new Binding("Visibility");
                control.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
            }
            
            m_ControlsWithDataContext.Add(control);

        }

        /// <summary>
        /// Resets search selection and results, detaches every recorded control from its view
        /// model, and unhooks AddNewItemEvent from every registered list. Both tracking fields
        /// return to null so the next build starts empty.
        /// </summary>
        private void ClearControlDataContext()
        {
            this.SelectedCategory = null;
            SetValue(FoundedCategoryCollectionPropertyKey, null);

            if (m_ControlsWithDataContext != null)
            {
                foreach (var item in m_ControlsWithDataContext)
                {
                    item.ClearValue(DataContextProperty);
                }

                m_ControlsWithDataContext = null;
            }

            if(m_CollectionItemsAndContainers != null)
            {
                foreach (var item in m_CollectionItemsAndContainers.Keys)
                {
                    item.AddNewItemEvent -= OnAddNewItemEvent;
                }

                m_CollectionItemsAndContainers = null;
            }



        }

        /// <summary>
        /// Appends a row for a new list item into the grid that was registered for its parent.
        /// Binary lists use the single-column layout. The enclosing expander, which is the grid's
        /// logical parent, is opened so the new item is visible. Parents without a registered grid
        /// are ignored.
        /// </summary>
        private void OnAddNewItemEvent(AttributeValueViewModel parent, AttributeValueViewModel newItem)
        {
            Grid container = null;
            if (CollectionItemsAndContainers.TryGetValue(parent, out container))
            {
                Expander exp = container.Parent as Expander;

                IAttributeListValueBinary listValueBinary = parent.AttributeValue as IAttributeListValueBinary;
                if (listValueBinary != null)
                {
                    AddLogicalItemForBinaryList(container, newItem);
                }
                else
                {
                    AddLogicalTreeItem(container, newItem);
                }

                if(exp != null)
                {
                    if(!exp.IsExpanded)
                    {
                        exp.IsExpanded = true;
                    }
                }


            }

          

        }

        /// <summary>
        /// Builds a two-column grid, with captions in an auto-sized column and values in the
        /// remaining width, and one row per visible item. Only Hierarchy mode sorts, because a flat
        /// list is already in depth-first order. Sorting it would separate children from their
        /// parents.
        /// </summary>
        private Grid GenerateLogicalTree(ICollection<AttributeValueViewModel> attributeValues)
        {
            Grid grid = new Grid();
            ColumnDefinition newColumn = new ColumnDefinition();
            newColumn.Width = GridLength.Auto;
            grid.ColumnDefinitions.Add(newColumn);
            newColumn = new ColumnDefinition();
            grid.ColumnDefinitions.Add(newColumn);


            var arrForSort = new List<AttributeValueViewModel>();

            foreach (var item in attributeValues)
            {
                if (item.IsVisible)
                {
                    arrForSort.Add(item);
                }
            }

            if (ViewMode == AttributeValueViewMode.Hierarchy)
            {
                arrForSort.Sort(CompareAttributeBySortOrder);
            }
           

            foreach (var item in arrForSort)
            {
                AddLogicalTreeItem(grid, item);
            }



            return grid;
        }

        /// <summary>
        /// Adds one Auto-height row to grid. In Hierarchy mode, or in Flat mode when there are
        /// children, a structure or structure list becomes an expander spanning both columns and
        /// holding a nested grid. Otherwise the item becomes a caption in column 0 and a styled
        /// value control in column 1.
        /// </summary>
        private void AddLogicalTreeItem(Grid grid, AttributeValueViewModel attributeValue)
        {

            Int32 rowIndex = grid.RowDefinitions.Count;
            RowDefinition rowDefinition = new RowDefinition();
            rowDefinition.Height = GridLength.Auto;
            grid.RowDefinitions.Add(rowDefinition);
           

            if (attributeValue.IsStructureList || attributeValue.IsStructure)
            {
                if (ViewMode == AttributeValueViewMode.Hierarchy || attributeValue.ChildItems.Count > 0)
                {
                    Expander expander = new Expander();
                    expander.Focusable = false;
                    expander.IsTabStop = false;
                    expander.Style = ExpanderStyle;
                    // These handlers keep the error binding on Tag in step with the expander's
                    // state and DataContext.
                    expander.DataContextChanged += Expander_DataContextChanged;
                    expander.Expanded += Expander_ExpandedOrCollapsed;
                    expander.Collapsed += Expander_ExpandedOrCollapsed;
                    SetControlDataContext(expander, attributeValue, true);

                    Control headerContent = null;

                    if (attributeValue.IsStructureList)
                    {
                        headerContent = new Control();
                        headerContent.Template = ExpanderListTempl;
                    }
                    else
                    {
                        IAttributeStructureValue structure = attributeValue.AttributeValue as IAttributeStructureValue;
                        if (structure.IsHasHeader)
                        {
                            headerContent = new Control();
                            headerContent.Focusable = false;
                            headerContent.Template = ExpanderTempl;
                            // ApplyTemplate must run before FindName, or the header template's
                            // parts do not exist yet and PART_HeaderContent would not be found.
                            headerContent.ApplyTemplate();
                            Control headerText = headerContent.Template.FindName("PART_HeaderContent", headerContent) as Control;
                            if (headerText != null)
                            {
                                headerText.Style = AttributeValueStyle;
                                headerText.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            headerContent = new Control();
                            headerContent.Template = ExpanderTempl;
                        }
                    }

                    if (headerContent != null)
                    {
                        headerContent.Focusable = false;
                        headerContent.IsTabStop = false;
                        expander.Header = headerContent;
                    }
                    expander.SetValue(Grid.RowProperty, rowIndex);
                    expander.SetValue(Grid.ColumnSpanProperty, 2);

                    grid.Children.Add(expander);





                    // "Main Panel"
                    Grid gContainer = null;

                    IAttributeListValueBinary listValueBinary = attributeValue.AttributeValue as IAttributeListValueBinary;
                    if (listValueBinary != null)
                    {
                        // Binary lists use their own one-column layout and start expanded only
                        // when they already hold items.
                        expander.IsExpanded = attributeValue.ChildItems.Count > 0;
                        gContainer = GenerateLogicalTreeForBinaryList(attributeValue.ChildItems);
                    }
                    else
                    {
                        gContainer = GenerateLogicalTree(attributeValue.ChildItems);
                    }
                    gContainer.Margin = new Thickness(10, 0, 2, 2);
                    expander.Content = gContainer;

                    if(attributeValue.IsStructureList)
                    {
                        // Only structure lists are registered, because only they raise
                        // AddNewItemEvent. ClearControlDataContext removes the subscription on the
                        // next rebuild.
                        CollectionItemsAndContainers.Add(attributeValue, gContainer);
                        attributeValue.AddNewItemEvent += OnAddNewItemEvent;
                    }                   

                    expander.Margin = new Thickness(0, 2, 0, 2);

                    // OneTime copies IsOutlineExpanded when the expander is created. Later changes
                    // to that property do not reach existing expanders, and user toggles stay
                    // local.
                    Binding heli = new Binding(IsOutlineExpandedProperty.Name);
                    heli.Source = this;
                    heli.Mode = BindingMode.OneTime;
                    expander.SetBinding(Expander.IsExpandedProperty, heli);

                    return;
                }
            }




            TextBlock attributeCaption = new TextBlock();
            Binding attrCaptBin = new Binding("Name");
            attrCaptBin.Mode = BindingMode.OneWay;
            attributeCaption.SetBinding(TextBlock.TextProperty, attrCaptBin);
            attributeCaption.TextWrapping = TextWrapping.Wrap;
            attributeCaption.MaxWidth = 250;
            // Multi-value editors are taller than one line, so their caption is aligned to the
            // top, with an offset of 3 for lists and multi-values and 6 for binary data.
            // Single-line values are centred.
            if(attributeValue.IsMultiList || attributeValue.IsStringMultiValues|| attributeValue.IsNumberMultiValues || attributeValue.IsDateMultiValues)
            {
                attributeCaption.VerticalAlignment = VerticalAlignment.Top;
                attributeCaption.Margin = new Thickness(0, 3, 0, 0);
            }
            else if(attributeValue.IsBynaryData)
            {
                attributeCaption.VerticalAlignment = VerticalAlignment.Top;
                attributeCaption.Margin = new Thickness(0, 6, 0, 0);
            }
            else
            {
                attributeCaption.VerticalAlignment = VerticalAlignment.Center;
                attributeCaption.Margin = new Thickness(0, 0, 0, 0);
            }


            attributeCaption.SnapsToDevicePixels = true;
            attributeCaption.SetValue(Grid.RowProperty, rowIndex);
            grid.Children.Add(attributeCaption);

            Control attributeValueControl = new Control();
            SetControlDataContext(attributeValueControl, attributeValue, true);
            attributeValueControl.Style = MainItemStyle;
            attributeValueControl.Margin = new Thickness(10, 3, 1, 3);
            attributeValueControl.Focusable = false;
            attributeValueControl.IsTabStop = false;
            attributeValueControl.SetValue(Grid.RowProperty, rowIndex);
            attributeValueControl.SetValue(Grid.ColumnProperty, 1);
            grid.Children.Add(attributeValueControl);

            // The caption gets the view model for its Name binding, but no Visibility binding of
            // its own. Its Visibility is bound to the value control below, so caption and value
            // hide together.
            SetControlDataContext(attributeCaption, attributeValue, false);

            Binding visibilityBinding = new Binding("Visibility");
            visibilityBinding.Source = attributeValueControl;
            attributeCaption.SetBinding(UIElement.VisibilityProperty, visibilityBinding);
        }

        void Expander_ExpandedOrCollapsed(object sender, RoutedEventArgs e)
        {
            Expander exp = (Expander)sender;
            SetExpanderValidationRule(exp);
        }

        void Expander_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Expander exp = (Expander)sender;
            SetExpanderValidationRule(exp);
        }

        /// <summary>
        /// Binds Tag to IsHasAnyErrors only while the expander is collapsed and has a DataContext,
        /// so a closed section can expose errors of hidden children. Clearing first removes the
        /// binding once the expander is opened.
        /// </summary>
        private void SetExpanderValidationRule(Expander expander)
        {
            BindingOperations.ClearBinding(expander, FrameworkElement.TagProperty);

            Object dataContext = expander.DataContext;
            if (dataContext != null && !expander.IsExpanded)
            {
                Binding b = new Binding("IsHasAnyErrors");                
                expander.SetBinding(FrameworkElement.TagProperty, b);
            }

        }

        /// <summary>
        /// Binary-list items get a single column with no caption, one row per item and in source
        /// order.
        /// </summary>
        private Grid GenerateLogicalTreeForBinaryList(ICollection<AttributeValueViewModel> attributeValues)
        {
            Grid grid = new Grid();
            ColumnDefinition newColumn = new ColumnDefinition();
            grid.ColumnDefinitions.Add(newColumn);

            foreach (var item in attributeValues)
            {
                AddLogicalItemForBinaryList(grid, item);
            }
            return grid;
        }

        /// <summary>
        /// Same row scheme as AddLogicalTreeItem but without a caption. It is also used by
        /// OnAddNewItemEvent to append one item.
        /// </summary>
        private void AddLogicalItemForBinaryList(Grid grid, AttributeValueViewModel attributeValue)
        {
            Int32 rowIndex = grid.RowDefinitions.Count;
            RowDefinition rowDefinition = new RowDefinition();
            rowDefinition.Height = GridLength.Auto;
            grid.RowDefinitions.Add(rowDefinition);

            Control attributeValueControl = new Control();
            SetControlDataContext(attributeValueControl, attributeValue, true);
            attributeValueControl.Margin = new Thickness(0, 1, 0, 0);
            attributeValueControl.Style = MainItemStyle;
            attributeValueControl.Focusable = false;
            attributeValueControl.SetValue(Grid.RowProperty, rowIndex);
            attributeValueControl.SetValue(Grid.ColumnProperty, 0);
            grid.Children.Add(attributeValueControl);
        }

        /// <summary>
        /// Возвращает контекстный объект шаблона данных значения атрибута.
        /// </summary>
        public Object GetContextObject()
        {
            // Returns the ScriptState of the IPhaseViewModel that is the DataContext of the
            // nearest RContentControl ancestor. It returns null when there is no such ancestor or
            // its DataContext is of another type.
            Object result = null;

            //Родительский контексный объект
            RContentControl rcontrol = Helper.FindVisualParent<RContentControl>(this);
            if (rcontrol != null)
            {
                //Выбранный скрипт
                IPhaseViewModel operation = rcontrol.DataContext as IPhaseViewModel;
                if (operation != null)
                {
                    result = operation.ScriptState;
                }
            }

            return result;
        }
        #endregion

        #region Private properties
        /// <summary>
        /// Created lazily on first registration and dropped by ClearControlDataContext, so each
        /// rebuild starts with an empty map.
        /// </summary>
        private Dictionary<AttributeValueViewModel, Grid> CollectionItemsAndContainers
        {
            get
            {
                if(m_CollectionItemsAndContainers == null)
                {
                    m_CollectionItemsAndContainers = new Dictionary<AttributeValueViewModel, Grid>();
                }

                return m_CollectionItemsAndContainers;
            }
        }
        #endregion

    }
}
