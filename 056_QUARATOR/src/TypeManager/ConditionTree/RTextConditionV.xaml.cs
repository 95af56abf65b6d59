/*
 * Ties visibility to the data context: whenever DataContext changes, a null value collapses and
 * disables the control, and any other value shows and enables it.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.TypeManager.Common;
using QUARATOR.Wpf.Core;
using QUARATOR.Wpf.DragDrop;
using QUARATOR.XamlControls;

namespace QUARATOR.TypeManager.ConditionTree {
  /// <summary>
  /// Interaction logic for TextConditionV.xaml
  /// </summary>
  public partial class RTextConditionV : UserControl {
    public RTextConditionV() {
      // The handler runs only on a change, so a control whose DataContext is never set keeps its
      // default visible, enabled state.
      this.DataContextChanged += RTextConditionV_DataContextChanged;
      InitializeComponent();
    }

    private void RTextConditionV_DataContextChanged(object sender,
      DependencyPropertyChangedEventArgs e) {
      if(this.DataContext == null) {
        this.Visibility = Visibility.Collapsed;
        this.IsEnabled = false;
      }
      else {
        this.Visibility = Visibility.Visible;
        this.IsEnabled = true;
      }
    }
  }
}
