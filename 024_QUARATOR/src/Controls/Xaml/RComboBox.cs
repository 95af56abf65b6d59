/*
 * Extends a combo box with an optional text filter over its items, a toggle button that switches
 * that filter on and off, and an edit mode that can follow double-clicks. OnApplyTemplate finds
 * template parts by name, wires their key, text and click handlers, and then applies the current
 * FilterTextBoxState. IsEditable decides which text box drives the filter: the template's editable
 * text box, or a search box inside the drop-down scroll viewer. FilterTextBoxState can be set in
 * code, by the filter button, or when an items source with more than 20 items arrives; each change
 * passes through _ChangedFilterState, which shows or hides the button and calls ShowFilter or
 * HideFilter. The filter object is cached together with the text box it was built for, and it is
 * discarded when the template or items source changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using QUARATOR.Collection;
using QUARATOR.Controls.Base;
using QUARATOR.Controls.Xaml.Interface;
using QUARATOR.Controls.Xaml.Search;


namespace QUARATOR.Controls.Xaml
{
    public class RComboBox : RBaseComboBox
    {
        #region .    Public Events   .

        /// <summary>
        /// Forwarded from textBox_TextChanged with the editable text box as sender, so it only
        /// fires in editable mode after the template has been applied.
        /// </summary>
        public event EventHandler TextChanged;

        #endregion

        #region .    Private Fields   .

        /// <summary>
        /// Found as PART_FilterButton in the drop-down scroll viewer's template; its checked state
        /// mirrors FilterTextBoxState through _ChangedFilterState and _FilterButton_Click.
        /// </summary>
        private ToggleButton _FilterButton;

        private RTextBox _SearchTextBox = null;  // Ссылка на TextBox фильтра

        private RTextBox _EditableTextBox = null; // Ссылка на TextBox поля набора из Template

        private ICollectionView _view; // Ссылка на данные - источник данных для коллекции

        /// <summary>
        /// Built in ShowFilter over _view; reset to null on template or items-source changes, so
        /// the next ShowFilter builds a new one against the current view.
        /// </summary>
        private RTextSearchFilter _textSearchFilter;

        /// <summary>
        /// Text box the current _textSearchFilter was built for; when IsEditable makes a different
        /// text box active, ShowFilter sees the mismatch and rebuilds the filter.
        /// </summary>
        private RTextBox oldRTextBox;

        /// <summary>
        /// Last non-null SelectedValue seen before an items-source change; a null selection never
        /// overwrites it, so it is restored into every later non-null source.
        /// </summary>
        private object _oldValue;

        private bool _FilterStateIsChanges;

        private string _oldFilterText = string.Empty;

        #endregion

        #region  .    Dependency Properties    .

        /// <summary>
        /// Default Edit; every change is translated into EditMode by OnEditModeExtendedChanded.
        /// </summary>
        public static readonly DependencyProperty EditModeExtendedProperty = 
                              DependencyProperty.Register(
                                        "EditModeExtended", 
                                          typeof(REditMode), 
                                            typeof(RComboBox), 
                                             new UIPropertyMetadata(REditMode.Edit,OnEditModeExtendedChanded));

        /// <summary>
        /// Default true; written by OnEditModeExtendedChanded, OnMouseDoubleClick and OnMouseLeave.
        /// </summary>
        public static readonly DependencyProperty EditModeProperty =
                              DependencyProperty.Register(
                                         "EditMode", 
                                          typeof(bool),
                                           typeof(RComboBox),
                                            new UIPropertyMetadata(true));

        /// <summary>
        /// Registered with null metadata, so its default is the bool default, false.
        /// </summary>
        public static readonly DependencyProperty ShowValueProperty = 
                              DependencyProperty.Register( 
                                        "ShowValue", 
                                          typeof(bool),
                                           typeof(RComboBox),
                                            null);

        public static readonly DependencyProperty WatermarkProperty = 
                              DependencyProperty.Register(
                                        "Watermark", 
                                          typeof(string), 
                                            typeof(RComboBox), 
                                             new UIPropertyMetadata(string.Empty, null));

        /// <summary>
        /// Set to true when the drop-down opens; nothing in this class sets it back to false.
        /// </summary>
        public static readonly DependencyProperty LoadPossibleValuesProperty =
                              DependencyProperty.Register(
                                         "LoadPossibleValues",
                                          typeof(bool),
                                            typeof(RComboBox),
                                              new UIPropertyMetadata(false));

        /// <summary>
        /// Registered under the name FilterTextBoxState with default DontShow; changes reach
        /// _ChangedFilterState through OnChangedFilterStateProperty.
        /// </summary>
        public static readonly DependencyProperty FilterStateProperty =
                              DependencyProperty.Register(
                                          "FilterTextBoxState",
                                             typeof(FilterStates),
                                                typeof(RComboBox),
                                                    new UIPropertyMetadata(FilterStates.DontShow, OnChangedFilterStateProperty));

        #endregion

        #region .   Constructors    .

        static RComboBox()
        {
            // Points the default style key at this type, so a style keyed by RComboBox supplies
            // the template and its named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RComboBox), new FrameworkPropertyMetadata(typeof(RComboBox)));
        }

        public RComboBox()
        {
        }

        #endregion

        #region .   Public Methods    .

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The previous filter was tied to text boxes of the old template, so it is switched
            // off before being dropped.
            if (_textSearchFilter != null)
            {
                _textSearchFilter.IsFiltered = false;
                _textSearchFilter = null;
            }

            // In non-editable mode the filter text comes from the search box in the drop-down, and
            // key handling on the scroll viewer moves focus between that box and the first item.
            if (IsEditable == false)  // Не-редактируемый
            {
                ScrollViewer m_scrollViewer = _GetScrollViewer();
                if (m_scrollViewer != null)
                {
                    m_scrollViewer.PreviewKeyDown += PoupUp_PreviewKeyDown;
                }

                _SearchTextBox = _GetSearchTextBox();
                if (_SearchTextBox != null)
                {
                    _SearchTextBox.PreviewKeyDown += txtSearchBox_PreviewKeyDown;
                }

                _FilterButton = _GetFilterButton();
                if (_FilterButton != null)
                {
                    _FilterButton.Click += _FilterButton_Click;
                }

                // Applied only after the button and text box are looked up; before that,
                // _ChangedFilterState returns early because they are null.
                _ChangedFilterState(FilterTextBoxState);
            }
            else
            {
                // get edit text box of the combo box
                _EditableTextBox = _GetEditableTextBox();
                // EditableTextBox is assigned only in this branch, so in non-editable mode it
                // keeps whatever it last held.
                EditableTextBox = _EditableTextBox;
                if (_EditableTextBox != null)
                {
                    _EditableTextBox.TextChanged += textBox_TextChanged;
                    _EditableTextBox.PreviewTextInput += _EditableTextBox_PreviewTextInput;
                    // Shares the search box's key handler, so Tab, Up and Down behave the same in
                    // both modes.
                    _EditableTextBox.PreviewKeyDown += txtSearchBox_PreviewKeyDown;
                }

                _FilterButton = _GetFilterButton();

                if (_FilterButton != null)
                {
                    _FilterButton.Click += _FilterButton_Click;
                }

                _ChangedFilterState(FilterTextBoxState);
            }
        }

        #endregion

        #region .    Public Properties    .

        #region EditableTextBox

        public TextBox EditableTextBox
        {
            get;
            private set;
        }
        #endregion

        #region EditModeExtended

        [Category("QuaratorProp")]
        public REditMode EditModeExtended
        {
            get
            {
                return (REditMode)GetValue(EditModeExtendedProperty);
            }
            set
            {
                SetValue(EditModeExtendedProperty, value);
            }
        }

        private static void OnEditModeExtendedChanded(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            RComboBox obj = d as RComboBox;
            REditMode newMode = (REditMode)e.NewValue;

            // EditByDoubleClick and View both start with editing off, and any other mode turns it
            // on; for EditByDoubleClick, OnMouseDoubleClick and OnMouseLeave later switch it.
            if (newMode == REditMode.EditByDoubleClick || newMode == REditMode.View)
                obj.EditMode = false;
            else
                obj.EditMode = true;
        }

        #endregion

        #region EditMode

        [Category("QuaratorProp")]
        public bool EditMode
        {
            get
            {
                return (bool)GetValue(EditModeProperty);
            }
            set
            {
                SetValue(EditModeProperty, value);
            }
        }

        #endregion

        #region ShowValue

        [Category("QuaratorProp")]
        public bool ShowValue
        {
            get
            {
                return (bool)GetValue(ShowValueProperty);
            }
            set
            {
                SetValue(ShowValueProperty, value);
            }
        }

        #endregion

        #region Watermark

        [Category("QuaratorProp")]
        public string Watermark
        {
            get
            {
                return (string)GetValue(WatermarkProperty);
            }
            set
            {
                SetValue(WatermarkProperty, value);
            }
        }

        #endregion

        #region LoadPossibleValues

        [Category("QuaratorProp")]
        public bool LoadPossibleValues
        {
            get
            {
                return (bool)GetValue(LoadPossibleValuesProperty);
            }
            set
            {
                SetValue(LoadPossibleValuesProperty, value);
            }
        }

        #endregion

        #region FilterTextBoxState

        public FilterStates FilterTextBoxState
        {
            get
            {
                return (FilterStates)GetValue(FilterStateProperty);
            }
            set
            {
                SetValue(FilterStateProperty, value);
            }
        }

        private static void OnChangedFilterStateProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Comparing old and new values keeps a same-value set from rebuilding or hiding the
            // filter.
            if ((FilterStates)e.NewValue != (FilterStates)e.OldValue)
            {
                RComboBox cb = (RComboBox)d;
                cb._ChangedFilterState((FilterStates)e.NewValue);
            }
        }

        #endregion

        #endregion

        #region .     Private and protected methods   .

        private void ShowFilter()
        {

            // The active text box is chosen by IsEditable, as in _ChangedFilterState.
            RTextBox CurrentRTextBox = IsEditable ? _EditableTextBox : _SearchTextBox;

            // Without items or a text box there is nothing to filter, so the call does nothing and
            // any existing filter keeps its state.
            if (ItemsSource == null || CurrentRTextBox == null)
            {
                return;
            }

            // Rebuilds only when no filter exists or the active text box differs from the one it
            // was built for; otherwise the cached filter is just switched on again.
            if (_textSearchFilter == null || oldRTextBox != CurrentRTextBox)
            {
                // Uses the source itself if it already is a CollectionView, otherwise its default
                // view; in WPF the default view is shared by every binding to the same source.
                _view = ItemsSource as CollectionView;
                if (_view == null)
                {
                    _view = CollectionViewSource.GetDefaultView(ItemsSource);
                }

                _textSearchFilter = new RTextSearchFilter(_view, CurrentRTextBox, DisplayMemberPath, true);

                // Если это фильтр строки поиска то переводим фокус
                if (CurrentRTextBox == _SearchTextBox)
                {
                    CurrentRTextBox.Focus();
                }

                oldRTextBox = CurrentRTextBox;
            }

            _textSearchFilter.IsFiltered = true;
        }

        private void HideFilter()
        {
            // The filter object is kept, so a later ShowFilter can switch it back on without
            // rebuilding it.
            if (_textSearchFilter != null)
            {
                _textSearchFilter.IsFiltered = false;
            }
        }

        private void popup_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.ShowFilter();
            }
        }

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(TextChanged != null)
            {
                TextChanged(sender, e);
            }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            
            // Captures the selection before base processing can change it; a null selection keeps
            // the previously remembered value.
            if (this.SelectedValue != null)
                _oldValue = this.SelectedValue;


            base.OnItemsSourceChanged(oldValue, newValue);

            // The cached filter belongs to the old view, so it is switched off and discarded, and
            // the current state is reapplied; under Show this builds a new filter over the new
            // source.
            if (_textSearchFilter != null)
            {
                _textSearchFilter.IsFiltered = false;
                _textSearchFilter = null;
                _ChangedFilterState(FilterTextBoxState);
            }

            // Проверка для автовозможностей комбобокса
            // Если, - список не пуст
            // - SelectedValue = null
            // тогда - позиционируем
            if (_oldValue != null & newValue != null)
            {
                this.SelectedValue = _oldValue;
            }

            // Counts at most 21 items; more than 20 switches the state to ShowByRequest. For
            // example, 25 items stop the loop at i = 21 and set ShowByRequest, while 20 items end
            // at i = 20 and leave the state as it was, so a small source never lowers an earlier
            // state.
            if (newValue != null)
            {
                try
                {
                    int i = 0;
                    IEnumerator loveEnum = newValue.GetEnumerator();
                    try
                    {
                        // Some enumerators throw on Reset; a freshly obtained enumerator already
                        // starts before the first item, so that exception is ignored.
                        loveEnum.Reset();
                    }
                    catch (Exception)
                    {
                    }
                    while (loveEnum.MoveNext())
                    {
                        i++;
                        if (i > 20)
                        {
                            break;
                        }
                    }

                    if (i > 20)
                    {
                        FilterTextBoxState = FilterStates.ShowByRequest;
                    }
                }
                catch (Exception)
                {
                    // Ошибка определения количества элементов.
                }
            }

        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            // Marks that the list has been opened once, before base handling raises the event.
            if (IsDropDownOpen)
            {
                LoadPossibleValues = true;
            }
            base.OnDropDownOpened(e);
        }
        
        // Метод обработки изменений состояния TextBoxStates
        private void _ChangedFilterState(FilterStates newState)
        {

            RTextBox CurrentRTextBox = IsEditable ? _EditableTextBox : _SearchTextBox;

            // Returns until both the filter button and the active text box exist, so a state set
            // before the template is applied takes effect only when OnApplyTemplate calls this
            // again.
            if (_FilterButton == null || CurrentRTextBox == null)
            {
                return;
            }
            switch (newState)
            {
                case FilterStates.DontShow:
                    {
                        _FilterButton.IsChecked = false;
                        // Hidden rather than Collapsed, so the button keeps its layout space while
                        // invisible.
                        _FilterButton.Visibility = Visibility.Hidden;

                        HideFilter();
                        break;
                    }
                case FilterStates.Show:
                    {
                        // The filter is built or re-enabled before the button is shown checked.
                        ShowFilter();
                        _FilterButton.Visibility = Visibility.Visible;

                        _FilterButton.IsChecked = true;
                        break;
                    }
                case FilterStates.ShowByRequest:
                    {
                        // The button is visible but unchecked and filtering is off; clicking it
                        // sets Show through _FilterButton_Click.
                        _FilterButton.Visibility = Visibility.Visible;
                        _FilterButton.IsChecked = false;

                        HideFilter();                        
                        break;
                    }
            }
        }

        private void txtSearchBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking the key handled keeps the text box from acting on it after focus has moved
            // to the combo box.
            if (e.Key == Key.Tab || e.Key == Key.Up)
            {
                // Отловили Tab и ключ Вверх
                e.Handled = true;

                // Переводим фокус на ComboBox
                this.Focus();
            }

            if (e.Key == Key.Down)
            {
                // Отловили Ключ Вниз
                e.Handled = true;

                // Устанавливаем фокус на первый элмент если он есть
                if (Items.Count > 0)
                {
                    // Достаем COntainer
                    ComboBoxItem objItemContainer =
                          ItemContainerGenerator.ContainerFromIndex(0) as ComboBoxItem;

                    // ContainerFromIndex gives null when the first item's container has not been
                    // generated yet, and then focus stays where it is.
                    if (objItemContainer != null)
                        objItemContainer.Focus();
                }
            }
        }

        private void PoupUp_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Up on the first item returns focus to a visible search box, the reverse of Down in
            // txtSearchBox_PreviewKeyDown; the key is not marked handled.
            if ((e.Key == Key.Up) && (_SearchTextBox != null) && (_SearchTextBox.Visibility == Visibility.Visible))
            {
                ComboBoxItem objItemContainer =
                   ItemContainerGenerator.ContainerFromIndex(0) as ComboBoxItem;

                if (Items.Count > 0 && objItemContainer != null && objItemContainer.IsFocused == true)
                {
                    _SearchTextBox.Focus();
                }
            }

            // Escape calls ShowFilter directly, without changing FilterTextBoxState or the
            // button's checked state.
            if (e.Key == Key.Escape)
            {
                this.ShowFilter();
            }
        }

        private void _FilterButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = (ToggleButton)sender;
            // A three-state button's indeterminate value leaves the state unchanged.
            if (btn.IsChecked == null)
            {
                return;
            }
            // Checked maps to Show and unchecked to ShowByRequest, never to DontShow, so the
            // button stays visible after any click.
            if (btn.IsChecked.Value == true)
            {
                FilterTextBoxState = FilterStates.Show;
            }
            else
            {
                FilterTextBoxState = FilterStates.ShowByRequest;
            }
        }

        /// <summary>
        /// Обработка ввода в редакторуемый TextBox
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Аргументы</param>
        private void _EditableTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only an editable box with text search off, a closed drop-down and state DontShow
            // reacts: the first typed input clears the selection and opens the list.
            if (IsEditable && !IsTextSearchEnabled && IsDropDownOpen == false && this.FilterTextBoxState == FilterStates.DontShow)
            {
                SelectedItem = null;
                IsDropDownOpen = true;
            }
        }

        #region Work with visual tree


        private ScrollViewer _GetScrollViewer()
        {
            // ApplyTemplate makes sure the template parts exist before FindName runs; the cast
            // throws if the named element is not a ScrollViewer.
            this.ApplyTemplate();

            if (this.Template != null)
            {
                string name = "DropDownScrollViewer";
                return (ScrollViewer)this.Template.FindName(name, this);
            }
            else return null;
        }

        private ScrollContentPresenter _GetScrollContentPresenter()
        {
            ScrollViewer sv = _GetScrollViewer();

            if (sv != null)
            {
                sv.ApplyTemplate();
                return (ScrollContentPresenter)sv.Template.FindName("PART_ScrollContentPresenter", sv);
            }
            else return null;
        }

        private RTextBox _GetSearchTextBox()
        {
            ScrollViewer sv = _GetScrollViewer();

            if (sv != null)
            {
                // The search box lives in the scroll viewer's own template, so that template is
                // applied and searched with the scroll viewer as templated parent.
                sv.ApplyTemplate();
                return (RTextBox)sv.Template.FindName("PART_SearchBox", sv);
            }
            else return null;
        }

        private RTextBox _GetEditableTextBox()
        {
            this.ApplyTemplate();
            if (this.Template != null)
            {
                // The cast throws if PART_EditableTextBox exists but is not an RTextBox.
                return (RTextBox)this.Template.FindName("PART_EditableTextBox", this);

            }
            else return null;
        }

        private ToggleButton _GetFilterButton()
        {
            ScrollViewer sv = _GetScrollViewer();

            if (sv != null)
            {
                sv.ApplyTemplate();
                // Same lookup as _GetSearchTextBox, inside the scroll viewer's template.
                return (ToggleButton)sv.Template.FindName("PART_FilterButton", sv);
            }
            else return null;
        }
        #endregion        
        #endregion

        #region .   Mouse Actions    .

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
        }

        protected override GeometryHitTestResult HitTestCore(GeometryHitTestParameters hitTestParameters)
        {
            return base.HitTestCore(hitTestParameters);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(this);

            // Hit-tests the click point with OnFilter and OnResult before normal left-button
            // handling runs.
            VisualTreeHelper.HitTest(this,
                                    new HitTestFilterCallback(OnFilter),
                                    new HitTestResultCallback(OnResult),
                                    new PointHitTestParameters(p));
            base.OnMouseLeftButtonDown(e);
        }

        private HitTestResultBehavior OnResult(HitTestResult result)
        {
            // Stops the hit test at the first result.
            return HitTestResultBehavior.Stop;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
        }

        public HitTestFilterBehavior OnFilter(DependencyObject o)
        {
            // The check compares exact types, so a Label and its children are skipped, while
            // elements of types derived from Label are still tested.
            if (o.GetType() == typeof(Label))
            {
                return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
            }
            else
            {
                return HitTestFilterBehavior.Continue;
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // A double-click turns editing on only in EditByDoubleClick mode; OnMouseLeave turns
            // it off again.
            if (this.EditModeExtended == REditMode.EditByDoubleClick)
            {
                this.EditMode = true;
            }
            base.OnMouseDoubleClick(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            // Leaving the control with the pointer ends an edit started by double-click.
            if (this.EditModeExtended == REditMode.EditByDoubleClick)
            {
                this.EditMode = false;
            }
        }

        #endregion
    }
}
