/*
 * WPF control that takes its model through a Model dependency property; each change fires a
 * callback passing the new value to the inner content element as its DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.TypeManager.ConditionTree
{
    public partial class RParserView : UserControl
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(RParserModel), typeof(RParserView),
            new FrameworkPropertyMetadata(OnModelChanged));

        public RParserModel Model
        {
            get { return (RParserModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }
        private static void OnModelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var mv = sender as RParserView;
            // The control's own DataContext stays untouched; only the inner element rebinds.
            mv.content.DataContext = mv.Model;
        }
        public RParserView()
        {
            InitializeComponent();
        }
    }
}
