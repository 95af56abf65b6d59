/*
 * Backs a WPF user control whose inputs and outputs are dependency properties: the object it
 * belongs to, a collection view, the selected value, a command and a debug flag. Bindings from the
 * hosting view set these properties. The mouse double-click handler is the one point where the
 * control acts: it sends the current SelectedAccountType value to DoubleClickListCommand.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUARATOR.AccountPlan.Applications.ViewModels;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.AccountPlan.DALDAVEL.Controls
{
    /// <summary>
    /// Interaction logic for AcgnListControl.xaml
    /// </summary>
    public partial class AcgnListControl : UserControl
    {
        public AcgnListControl()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty MemberObjectProperty =
            DependencyProperty.Register("MemberObject", typeof(StdObjectWithAccount), typeof(AcgnListControl), new PropertyMetadata(null));

        public StdObjectWithAccount MemberObject
        {
            get { return (StdObjectWithAccount)GetValue(MemberObjectProperty); }
            set { SetValue(MemberObjectProperty, value); }
        }

        /// <summary>
        /// Registered with a change callback that has an empty body, so replacing the view runs no
        /// extra logic in this class.
        /// </summary>
        public static readonly DependencyProperty AcgnCollectionViewProperty =
            DependencyProperty.Register("AcgnCollectionView", typeof(ICollectionView), typeof(AcgnListControl), new PropertyMetadata(onAcgnCollectionViewChanged));

        public ICollectionView AcgnCollectionView
        {
            get { return (ICollectionView)GetValue(AcgnCollectionViewProperty); }
            set { SetValue(AcgnCollectionViewProperty, value); }
        }

        private static void onAcgnCollectionViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Registered without metadata, so the value starts as null, and a double click before
        /// anything is selected passes null to the command.
        /// </summary>
        public static readonly DependencyProperty SelectedAccountTypeProperty =
            DependencyProperty.Register(nameof(SelectedAccountType), typeof(object), typeof(AcgnListControl));

        public object SelectedAccountType
        {
            get { return GetValue(SelectedAccountTypeProperty); }
            set { SetValue(SelectedAccountTypeProperty, value); }
        }


        /// <summary>
        /// Optional: while it is null, the double-click handler returns without doing anything.
        /// </summary>
        public static readonly DependencyProperty DoubleClickListCommandProperty =
            DependencyProperty.Register(nameof(DoubleClickListCommand), typeof(ICommand), typeof(AcgnListControl));

        public ICommand DoubleClickListCommand
        {
            get { return (ICommand)GetValue(DoubleClickListCommandProperty); }
            set { SetValue(DoubleClickListCommandProperty, value); }
        }



        public static readonly DependencyProperty IsDebugModeProperty =
            DependencyProperty.Register("IsDebugMode", typeof(bool), typeof(AcgnListControl), new PropertyMetadata(false));

        public bool IsDebugMode
        {
            get { return (bool)GetValue(IsDebugModeProperty); }
            set { SetValue(IsDebugModeProperty, value); }
        }


        #region INotifyPropertyChanged

        /// <summary>
        /// The delegate is copied to a local first, so a handler removed between the null check and
        /// the call cannot cause a null invocation.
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



        private void GridAcgnElements_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only left-button double clicks count; right or middle double clicks fall through
            // without running the command.
            if (DoubleClickListCommand != null && e.LeftButton == MouseButtonState.Pressed)
            {
                object orgObject = e.OriginalSource;

                // OriginalSource is the innermost element under the pointer, so only clicks that
                // land on a TextBlock run the command, and clicks on other element types are
                // ignored.
                if (orgObject is TextBlock)
                {
                    // The parameter is whatever SelectedAccountType holds at that moment, not the
                    // clicked element itself.
                    DoubleClickListCommand.Execute(SelectedAccountType);
                }
            }
        }
    }
}
