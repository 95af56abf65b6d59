/*
 * Code-behind for a user control whose only added state is a boolean Editing dependency property,
 * registered with a default of false so that XAML can set it, bind it or style it.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.TypeManager.ConditionTree
{
    /// <summary>
    /// Interaction logic for ValueCondition.xaml
    /// </summary>
    public partial class ValueCondition : UserControl
    {
        public bool Editing
        {
            get { return (bool)GetValue(EditingProperty); }
            set { SetValue(EditingProperty, value); }
        }

        public static readonly DependencyProperty EditingProperty =
            DependencyProperty.Register("Editing", typeof(bool), typeof(ValueCondition), new FrameworkPropertyMetadata(false));

        public ValueCondition()
        {
            InitializeComponent();
        }
    }
}
