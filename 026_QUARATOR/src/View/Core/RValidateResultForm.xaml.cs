/*
 * Lists validation errors and warnings and leads the user to the control that caused a selected
 * error. The constructors copy the errors into the form's own collection and set OnlyWarnings. If
 * real errors are present, they reduce the buttons to a single Close that returns false. Setting
 * SelectedError searches the owner view's visual and logical trees for a control whose validation
 * error text matches. It selects any enclosing tab items, then scrolls to and focuses that control
 * and records it in FocusedControl and on the owning MDI child. With no owner, as in ShowErrors,
 * no control is searched.
 */
using System;
using System.Windows;
using QUARATOR.Core;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Data;
using System.Collections.ObjectModel;
using QUARATOR.View.Core.Mdi;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// Interaction logic for ValidateResultForm.xaml
    /// </summary>
    public partial class RValidateResultForm : RContentControl
    {
        // Визуальное отображение исключительной ситуации возникающей в результате выполнения операции.
        public static bool ShowErrors(IErrorCollection errCollection)
        {
            // The dialog is created without an owner and without a caption, so it gets the default
            // title and has no controls to focus.
            RValidateResultForm dlg = new RValidateResultForm(errCollection, null);
            bool? res = dlg.ShowDialog();
            // A null dialog result counts as false, so only an explicit OK yields true.
            if (res == null)
                return false;
            return res.Value;
        }

        /// <summary>
        /// Created in the parameterless constructor, so it is never null when the other
        /// constructors add to it.
        /// </summary>
        private IErrorCollection m_Errors;
        /// <summary>
        /// Root of the control search in SetFocusOnError. It must be a UIElement for any control to
        /// be found.
        /// </summary>
        private IView m_Owner;
        private UIElement m_FocusedControl;

        // Коллекция ошибок
        public IErrorCollection Errors
        {
            get
            {
                return m_Errors;
            }
        }

        // Флаг того, что необходимо отображать только предупреждения.
        // В этом случае кнопкам текст "Да, Нет".
        public static readonly DependencyPropertyKey OnlyWarningsPropertyKey = DependencyProperty.RegisterReadOnly("OnlyWarnings", typeof(bool), typeof(RValidateResultForm), new UIPropertyMetadata(false));
        /// <summary>
        /// The public property is read-only. Only the constructor, which holds the key, sets the
        /// value.
        /// </summary>
        public static readonly DependencyProperty OnlyWarningsProperty = OnlyWarningsPropertyKey.DependencyProperty;

        public bool OnlyWarnings
        {
            get { return (bool)GetValue(OnlyWarningsProperty); }
        }

        /// <summary>
        /// The chained this() call runs first, so m_Errors exists before AddRange fills it.
        /// </summary>
        internal RValidateResultForm(IView owner, IErrorCollection errCollection, string caption)
            : this()
        {
            m_Owner = owner;
            if (errCollection != null)
                m_Errors.AddRange(errCollection);

            if (string.IsNullOrWhiteSpace(caption))
                Title = "Результаты проверки";
            else
                Title = caption;

            // Evaluated once, after the errors are copied in. Changes to Errors afterwards do not
            // update the flag or the buttons.
            SetValue(OnlyWarningsPropertyKey, m_Errors.ContainsOnlyWarnings);
            // Bindings on the form resolve against the form's own properties, such as Errors,
            // OnlyWarnings and SelectedError.
            DataContext = this;

            // Если есть ошибки - кнопки отображаютс как "Закрыть"
            if (!m_Errors.ContainsOnlyWarnings)
            {
                // Hidden rather than Collapsed, so the OK button keeps its layout space. Without
                // OK, the only way out sets a false result.
                btnOk.Visibility = Visibility.Hidden;
                btnCancel.Content = "Закрыть";
            }
        }

        internal RValidateResultForm(IErrorCollection errCollection, string caption)
            : this(null, errCollection, caption)
        {
        }

        /// <summary>
        /// Runs before the other constructors through the chain. It wires the buttons and creates
        /// the error container they rely on.
        /// </summary>
        internal RValidateResultForm()
        {
            InitializeComponent();
            btnOk.Click += new RoutedEventHandler(btnOk_Click);
            btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
            // Контейнер для ошибок
            m_Errors = new QUARATOR.Common.RErrorCollection();
        }

        #region Определение дочерних элементов

        /// <summary>
        /// Depth-first, pre-order walk that puts the element itself first. ApplyTemplate is called
        /// before children are counted, so template parts not yet built are included. For example,
        /// a TextBox yields itself, then its template border, then the border's descendants.
        /// </summary>
        private static List<UIElement> GetAllVisualChildren(UIElement control)
        {
            List<UIElement> list = new List<UIElement>();
            list.Add(control);
            FrameworkElement fwe = control as FrameworkElement;
            if (fwe != null)
                fwe.ApplyTemplate();
            int count = VisualTreeHelper.GetChildrenCount(control);
            for (int i = 0; i < count; i++)
            {
                DependencyObject o = VisualTreeHelper.GetChild(control, i);
                UIElement child = o as UIElement;
                if (child != null)
                {
                    list.AddRange(GetAllVisualChildren(child));
                }
            }

            return list;
        }

        /// <summary>
        /// Walks the logical tree but switches to the full visual walk for an AttributeValueViewer,
        /// or for any Control with no logical children. Those elements expose their content only
        /// through the template, so a purely logical walk would miss controls inside collapsed
        /// panels or templated items.
        /// </summary>
        private static List<UIElement> GetAllLogicalChildren(UIElement control)
        {
            List<UIElement> list = new List<UIElement>();
            bool visualChildren = false;

            AttributeValueViewer avv = control as AttributeValueViewer;
            if (avv != null)
                visualChildren = true;

            Control ctrl = control as Control;
            if (ctrl != null)
            {
                // Проверка на то, что контрол не развернут.
                // Пример - ToolWindow, DockManager свернут.
                // Кнопки TreeViewItem не отображаются
                bool hasChildrens = false;
                IEnumerable logChildren = LogicalTreeHelper.GetChildren(control);
                // The loop only tests whether at least one logical child exists and stops at the
                // first.
                foreach (var item in logChildren)
                {
                    hasChildrens = true;
                    break;
                }
                if (!hasChildrens)
                {
                    ctrl.ApplyTemplate();
                    visualChildren = true;
                }
            }


            if (visualChildren)
            {
                list.AddRange(GetAllVisualChildren(control));
            }
            else
            {
                // In the logical branch the element itself is added first, and then each UIElement
                // child is expanded recursively.
                list.Add(control);
                foreach (object o in LogicalTreeHelper.GetChildren(control))
                {
                    if (o is UIElement)
                        list.AddRange(GetAllLogicalChildren(o as UIElement));
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the direct children only: logical children first, then visual children that are
        /// not already in the list. An element that is both a logical and a visual child therefore
        /// appears once.
        /// </summary>
        private static List<UIElement> GetElementChildren(UIElement control, bool visualChildren)
        {
            List<UIElement> children = new List<UIElement>();

            AttributeValueViewer avv = control as AttributeValueViewer;
            if (avv != null)
                visualChildren = true;

            FrameworkElement fwe = control as FrameworkElement;
            if (fwe != null)
                fwe.ApplyTemplate();

            foreach (object o in LogicalTreeHelper.GetChildren(control))
            {
                if (o is UIElement)
                    children.Add(o as UIElement);
            }

            int count = VisualTreeHelper.GetChildrenCount(control);
            for (int i = 0; i < count; i++)
            {
                DependencyObject o = VisualTreeHelper.GetChild(control, i);
                UIElement element = o as UIElement;
                if ((element != null) && (children.Contains(element) == false))
                    children.Add(element);
            }

            return children;
        }

        private static ICollection<UIElement> GetAllControlsWithValidationError(UIElement control)
        {
            HashSet<UIElement> collection = new HashSet<UIElement>();
            // The HashSet keeps each control at most once even if the walk reaches it twice.
            List<UIElement> list = GetAllLogicalChildren(control as FrameworkElement);

            foreach (UIElement element in list)
            {
                if (System.Windows.Controls.Validation.GetHasError(element))
                    collection.Add(element);
            }

            return collection;
        }

        /// <summary>
        /// Matches when any validation error on the element has the same text as errorText after a
        /// single leading '#' is removed. For example, ErrorContent "#Required field" matches
        /// "Required field". The comparison is case-sensitive and culture-based, and a null
        /// ErrorContent converts to an empty string.
        /// </summary>
        private static bool IsUIElementHasError(UIElement element, string errorText)
        {
            bool errorFound = false;
            ReadOnlyObservableCollection<ValidationError> elementErrors = System.Windows.Controls.Validation.GetErrors(element);
            if (elementErrors != null)
            {
                string elementErrorText;
                foreach (var error in elementErrors)
                {
                    elementErrorText = Convert.ToString(error.ErrorContent);
                    if (string.IsNullOrWhiteSpace(elementErrorText) == false)
                    {
                        if (elementErrorText[0] == '#')
                            elementErrorText = elementErrorText.Substring(1);
                    }

                    if (string.Compare(errorText, elementErrorText) == 0)
                    {
                        errorFound = true;
                        break;
                    }
                }
            }

            return errorFound;
        }

        /// <summary>
        /// Searches level by level within each subtree. It checks the element, then all its direct
        /// children, and only then recurses into each child in order. A match closer to the top is
        /// preferred, and null is returned when nothing matches.
        /// </summary>
        private static UIElement GetUIElementWithError(UIElement control, string errorText, bool visualChildren)
        {
            UIElement errorElement = null;

            // Проверим сам элемент
            if (IsUIElementHasError(control, errorText))
            {
                errorElement = control;
            }
            if (errorElement == null)
            {
                List<UIElement> children = GetElementChildren(control, visualChildren);

                for (int i = 0; i < children.Count; ++i)
                {
                    if (IsUIElementHasError(children[i], errorText))
                    {
                        errorElement = children[i];
                        break;
                    }
                }
                if (errorElement == null)
                {
                    for (int i = 0; i < children.Count; ++i)
                    {
                        errorElement = GetUIElementWithError(children[i], errorText, visualChildren);
                        if (errorElement != null)
                            break;
                    }

                }
            }

            return errorElement;
        }
        #endregion

        #region Copy Cmd

        private void CopyCmdExecuted(object target, ExecutedRoutedEventArgs e)
        {
            // In a step the list is bound to the step's model, not to this form: its selection is read.
            IError err = lstErrors.SelectedItem as IError;
            if (err != null)
            {
                try
                {
                    // The copied text is the selected error's text only.
                    Clipboard.SetText(err.Text, TextDataFormat.Text);
                }
                catch (Exception ex)
                {
                    // Clipboard access can fail when another process holds the clipboard. The
                    // exception is logged instead of propagating out of the command.
                    QUARATOR.Common.REnvironment.Current.Protocol.PutExceptionMessage(ex);
                }
            }
        }

        private void CopyCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copy is available only while an error is selected in the list.
            e.CanExecute = (lstErrors.SelectedItem != null);
        }

        #endregion

        #region События na кнопкh

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        #endregion

        #region FocusedControl

        public UIElement FocusedControl
        {
            get
            {
                return m_FocusedControl;
            }
        }


        private IError m_SelectedError;
        /// <summary>
        /// Each assignment, including null, reruns the focus search. A null value therefore also
        /// clears FocusedControl.
        /// </summary>
        public IError SelectedError
        {
            get
            {
                return m_SelectedError;
            }
            set
            {
                m_SelectedError = value;
                SetFocusOnError(value);
            }
        }

        /// <summary>
        /// For each control with a validation error, the search looks for an error whose text
        /// matches error.Text after stripping '#'. A visible match is taken at once. An invisible
        /// match is kept only if no ancestor has a bound Visibility that is not Visible, which is
        /// the case of a control inside an unselected tab. Otherwise the search moves on. The
        /// result is focused, or is null if no match is found.
        /// </summary>
        private void SetFocusOnError(IError error)
        {
            FrameworkElement controlWithError = null;
            UIElement owner = m_Owner as UIElement;

            if (error != null && owner != null)
            {
                string errorText = error.Text;
                ICollection<UIElement> controls = GetAllControlsWithValidationError(owner);

                foreach (var control in controls)
                {
                    ReadOnlyObservableCollection<ValidationError> collecion = System.Windows.Controls.Validation.GetErrors(control);
                    if (collecion != null)
                    {
                        foreach (var valError in collecion)
                        {
                            string valErrorText = Convert.ToString(valError.ErrorContent);
                            if (string.IsNullOrWhiteSpace(valErrorText) == false)
                            {
                                if (valErrorText[0] == '#')
                                    valErrorText = valErrorText.Substring(1);
                            }

                            if (string.Compare(errorText, valErrorText) == 0)
                            {
                                controlWithError = control as FrameworkElement;
                                if (controlWithError != null)
                                {
                                    // This break leaves only the inner loop over the control's
                                    // errors. The check at 585 then ends the outer loop.
                                    if (controlWithError.IsVisible)
                                        break;                                    
                                    // При использовании TabControl после визуализации будет
                                    // Visibility = Collapsed - т.к. в момент разсчета
                                    // контроллы еще не были визуализированы - 
                                    // Visibility будет равно по умолчанию Hidden.
                                    FrameworkElement fw = controlWithError;
                                    // признак того, что где-то в предках будет Hidden 
                                    // таких случаяx:
                                    // 1. Будет использоватся Visibility c использованием 
                                    // bool Visibility преобразования
                                    // 2. Binding к c Visibility и Hidden в качестве
                                    // TargetNullValue
                                    bool nullValue = false;
                                    // Walks up through logical parents and falls back to the
                                    // visual parent where Parent is null, as for template parts.
                                    // This reaches the root.
                                    while (fw != null)
                                    {
                                        Binding visBinding = BindingOperations.GetBinding(fw, FrameworkElement.VisibilityProperty);
                                        if (visBinding != null)
                                        {
                                            if (fw.Visibility != Visibility.Visible)
                                            {
                                                // An ancestor hidden through a binding means the
                                                // control is intentionally hidden, so it is rejected
                                                // and the search continues.
                                                nullValue = true;
                                                break;
                                            }
                                        }
                                        if (fw.Parent == null)
                                            fw = VisualTreeHelper.GetParent(fw) as FrameworkElement;
                                        else
                                            fw = fw.Parent as FrameworkElement;
                                    }
                                    if (!nullValue)
                                        break;
                                    // Clearing the candidate keeps the outer loop looking at other
                                    // controls.
                                    controlWithError = null;
                                }
                            }
                        }
                    }
                    if (controlWithError != null)
                        break;
                }
            }            

            if (controlWithError != null)
            {
                // This tests the control's own Visibility setting, not IsVisible. A control in an
                // unselected tab passes this test, and SetVisible then selects that tab before
                // focusing.
                if (controlWithError.Visibility == Visibility.Visible)
                {
                    SetVisible(controlWithError);
                    controlWithError.BringIntoView();
                    controlWithError.Focus();
                }
            }
            // Stored even when null, so FocusedControl reflects the latest selection.
            m_FocusedControl = controlWithError;
            RContentControl mdiChild = m_Owner as RContentControl;
            // The owning view keeps the element, or null, as its PreFocusedElement.
            if (mdiChild != null)         
                 ((RMdiChild)mdiChild).PreFocusedElement = controlWithError;
        }

        /// <summary>
        /// Selects every TabItem above the control, so nested tabs all open. The first pass follows
        /// logical parents. The second pass follows visual parents and also checks each element's
        /// logical parent. This reaches tabs above template content, where the logical Parent chain
        /// stops.
        /// </summary>
        private void SetVisible(UIElement control)
        {
            TabItem tabItem = null;
            FrameworkElement feObject = control as FrameworkElement;
            while (feObject != null)
            {
                tabItem = feObject as TabItem;
                if (tabItem != null)
                    tabItem.IsSelected = true;
                feObject = feObject.Parent as FrameworkElement;
            }
            feObject = control as FrameworkElement;
            while (feObject != null)
            {
                tabItem = feObject.Parent as TabItem;
                if (tabItem != null)
                    tabItem.IsSelected = true;
                tabItem = feObject as TabItem;
                if (tabItem != null)
                    tabItem.IsSelected = true;
                feObject = VisualTreeHelper.GetParent(feObject) as FrameworkElement;
            }
        }

        #endregion
    }
}
