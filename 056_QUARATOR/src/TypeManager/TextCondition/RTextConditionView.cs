/*
 * Code-behind for a text-condition user control that keeps its ConditionText dependency property
 * in step with the ConditionText of a lazily created RTextConditionModel_old, which also becomes
 * the control's DataContext. Text flows both ways: a new property value is written into the model,
 * and the model's change notifications copy the text back into the property, with the insade flag
 * keeping that copy from being written into the model again. The control also exposes a bindable
 * AvailableVariables collection and a cached parent window.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using QUARATOR.View.Core;
using QUARATOR.Business.TypeManager;
using System.Windows;
using System.ComponentModel;

namespace QUARATOR.TypeManager.TextCondition
{
    /// <summary>
    /// Interaction logic for TextConditionView.xaml
    /// </summary>
    public partial class RTextConditionView : UserControl
    {
        /// <summary>
        /// Filled on the first successful lookup in ParentWindow, or assigned directly through its
        /// setter.
        /// </summary>
        private Window _parentWindow;
        private RTextConditionModel_old _modelOld;
        private bool insade = false;

        public Window ParentWindow
        {
            get
            {
                // A lookup that throws or finds nothing leaves the field null, so the search runs
                // again on the next read.
                if (_parentWindow == null)
                {
                    try
                    {
                        _parentWindow = Helper.GetParent<Window>(this);
                    }
                    catch { }
                }
                return _parentWindow;
            }
            set
            {
                _parentWindow = value;
            }
        }

        public RTextConditionModel_old ModelOld
        {
            get
            {
                // The model is built here on first access only, so the DataContext stays unset
                // until something reads ModelOld, such as the first change of ConditionText.
                if (_modelOld == null)
                {
                    _modelOld = new RTextConditionModel_old();
                    _modelOld.PropertyChanged += ModelOldPropertyChanged;
                    this.DataContext = _modelOld;
                }
                return _modelOld;
            }
        }

        private void ModelOldPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ConditionText")
            {
                // Set only while the model's text is copied into the dependency property, so
                // OnConditionTextChanged does not push it back into the model.
                insade = true;
                ConditionText = ModelOld.ConditionText;
                insade = false;
            }
        }

        public string ConditionText
        {
            get { return (string)GetValue(ConditionTextProperty); }
            set { SetValue(ConditionTextProperty, value); }
        }

        public static readonly DependencyProperty ConditionTextProperty =
            DependencyProperty.Register("ConditionText", typeof(string), typeof(RTextConditionView), new FrameworkPropertyMetadata(string.Empty, OnConditionTextChanged));

        /// <summary>
        /// The default of string.Empty does not raise this callback, so the model is first touched
        /// when ConditionText changes to a different value; for example, a null value is stored in
        /// the model as an empty string.
        /// </summary>
        private static void OnConditionTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var iserControl = (RTextConditionView)sender;
            if (!iserControl.insade)
            {
                if (e.NewValue != null)
                    iserControl.ModelOld.ConditionText = e.NewValue.ToString();
                else
                    iserControl.ModelOld.ConditionText = string.Empty;
            }
        }

        public ICollection<IVariableDescription> AvailableVariables
        {
            get { return (ICollection<IVariableDescription>)GetValue(AvailableVariablesProperty); }
            set { SetValue(AvailableVariablesProperty, value); }
        }

        /// <summary>
        /// The default is null, so code that reads AvailableVariables must handle an unset
        /// collection.
        /// </summary>
        public static readonly DependencyProperty AvailableVariablesProperty =
            DependencyProperty.Register("AvailableVariables", typeof(ICollection<IVariableDescription>), typeof(RTextConditionView), new FrameworkPropertyMetadata(null, OnAvailableVariablesChanged));

        private static void OnAvailableVariablesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var datax = (RTextConditionView)sender;
        }

        /// <summary>
        /// The model is not created here; it appears on the first read of ModelOld.
        /// </summary>
        public RTextConditionView()
        {
            InitializeComponent();
        }
    }
}
