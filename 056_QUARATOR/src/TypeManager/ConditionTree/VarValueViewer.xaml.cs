/*
 * Adds a bindable DescriptionVis flag whose property-changed callback switches
 * DescriptionTextBlock between Visible and Collapsed, while the constructor collapses the block to
 * match the flag's false default.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.TypeManager.ConditionTree {
  /// <summary>
  /// Interaction logic for VarValueViewer.xaml
  /// </summary>
  public partial class VarValueViewer : UserControl {
    public static readonly DependencyProperty DescriptionVisProperty =
      DependencyProperty.Register("DescriptionVis", typeof(bool),
      typeof(VarValueViewer),
      new FrameworkPropertyMetadata(false,
      new PropertyChangedCallback(OnDescriptionVisChanged)));

    public bool DescriptionVis {
      get { return (bool)GetValue(DescriptionVisProperty); }
      set { SetValue(DescriptionVisProperty, value); }
    }

    /// <summary>
    /// WPF calls this only when the value actually changes, not for the default, which is why the
    /// constructor sets the initial collapsed state itself.
    /// </summary>
    private static void OnDescriptionVisChanged(DependencyObject sender,
      DependencyPropertyChangedEventArgs e) {
      VarValueViewer obj = sender as VarValueViewer;
      if((bool)e.NewValue) {
        obj.DescriptionTextBlock.Visibility = Visibility.Visible;
      }
      else {
        obj.DescriptionTextBlock.Visibility = Visibility.Collapsed;
      }
    }

    public VarValueViewer() {
      InitializeComponent();
      this.DescriptionTextBlock.Visibility = Visibility.Collapsed;
    }
  }
}
