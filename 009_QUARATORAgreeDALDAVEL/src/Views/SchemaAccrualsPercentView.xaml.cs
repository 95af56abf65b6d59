/*
 * WPF view code-behind whose click handler makes its view model raise change notifications for
 * ListTariffs and Method, so bound controls re-read both.
 */
using System.Windows;
using System.Windows.Controls;

using QUARATOR.Agree.DALDAVEL.ViewModels;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.XamlControls;

namespace QUARATOR.Agree.DALDAVEL.Views {
  public partial class SchemaAccrualsPercentView : RContentControl {
    public SchemaAccrualsPercentView() {
      InitializeComponent();
    }

    private void OnClickCheckBoxTypeTariff(object sender, RoutedEventArgs e) {
      // The cast expects a SchemaAccrualsPercentViewModel as DataContext; any other type throws
      // here, and a null DataContext fails on the next call.
      var vm = (SchemaAccrualsPercentViewModel)DataContext;
      vm.RaisePropertyChanged(() => vm.ListTariffs);
      vm.RaisePropertyChanged(() => vm.Method);
    }
  }
}
