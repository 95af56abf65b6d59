/*
 * Backs a form control for one RAccountingPlanAccount, passed in through the Element dependency
 * property, with debug and read-only flags. It raises its own PropertyChanged for plain
 * properties. IsEnableAll notifies on every set. NumberMaxLength is computed from Element and is
 * announced again whenever Element changes, so bindings read it afresh. The IDataErrorInfo members
 * report no error for any lookup.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.AccountPlan.Models;

namespace QUARATOR.AccountPlan.DALDAVEL.Controls
{
    public partial class ElementAccPlanCommonControl : UserControl, INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Backing field for IsEnableAll; it starts as true, so everything is enabled until a
        /// caller sets it otherwise.
        /// </summary>
        private bool _isEnableAll = true;

        public ElementAccPlanCommonControl()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty ElementProperty =
            DependencyProperty.Register("Element", typeof(RAccountingPlanAccount), typeof(ElementAccPlanCommonControl), new PropertyMetadata(null, ElementPropertyChangedCallback));

        public RAccountingPlanAccount Element
        {
            get { return (RAccountingPlanAccount)GetValue(ElementProperty); }
            set { SetValue(ElementProperty, value); }
        }

        /// <summary>
        /// NumberMaxLength has no storage of its own, so this callback is the only place in the
        /// class that announces a change to it.
        /// </summary>
        private static void ElementPropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (dependencyObject is ElementAccPlanCommonControl control)
            {
                // Also fires when the new Element is null, which sets NumberMaxLength back to 250.
                control.OnPropertyChanged(nameof(NumberMaxLength));                
            }
        }

        public static readonly DependencyProperty IsDebugModeProperty =
            DependencyProperty.Register("IsDebugMode", typeof(bool), typeof(ElementAccPlanCommonControl), new PropertyMetadata(false));

        public bool IsDebugMode
        {
            get { return (bool)GetValue(IsDebugModeProperty); }
            set { SetValue(IsDebugModeProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so the control starts read-only unless a binding sets it to false.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyModeProperty =
            DependencyProperty.Register("IsReadOnlyMode", typeof(bool), typeof(ElementAccPlanCommonControl), new PropertyMetadata(true));

        public bool IsReadOnlyMode
        {
            get { return (bool)GetValue(IsReadOnlyModeProperty); }
            set { SetValue(IsReadOnlyModeProperty, value); }
        }


        public bool IsEnableAll
        {
            get { return _isEnableAll; }
            set
            {
                // Notifies even when the new value equals the old one.
                _isEnableAll = value;
                OnPropertyChanged(nameof(IsEnableAll));
            }
        }


        /// <summary>
        /// Example: an Element with IntElementLevel 5 gives 5, while any other level, or no
        /// Element, gives 250. This class does not notify again if IntElementLevel changes on the
        /// same Element instance.
        /// </summary>
        public int NumberMaxLength
        {
            get
            {
                return (Element != null && Element.IntElementLevel == 5)
                    ? 5
                    : 250;
            }
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Takes a local copy of the handler before the null check, so a concurrent unsubscribe
        /// cannot null it between the check and the call.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion INotifyPropertyChanged

        #region IDataErrorInfo

        public string Error
        {
            // Returning null means the object as a whole reports no error.
            get { return null; }
        }

        /// <summary>
        /// Returns null for every column name, which WPF validation treats as no error on that
        /// field.
        /// </summary>
        public string this[string columnName]
        {
            get { return null; }
        }

        #endregion IDataErrorInfo
    }
}
