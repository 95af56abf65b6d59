using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.Client;
using QUARATOR.Business.Money;
using QUARATOR.Client.DALDAVEL.Presentation;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Financial.DALDAVEL.Presentation;

/// <summary>
/// Логика взаимодействия для RDealView.xaml
/// </summary>
public partial class RDealView
{
  #region Constructors

  /// <summary>
  /// Deal form layout, tabs and named controls are defined entirely in the XAML.
  /// </summary>
  public RDealView()
  {
    this.InitializeComponent();
  }
  #endregion

  /// <summary>
  /// Hands the rows chosen in the treasures' grid to the model, whose removal command reads them.
  /// </summary>
  private void OnTreasuresSelectionChanged(object sender, SelectionChangedEventArgs e)
  {
    RDealViewModel model = DataContext as RDealViewModel;
    if (model != null)
      model.SelectedTreasures = gridTreasures.SelectedItems;
  }
}
