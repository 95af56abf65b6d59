using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.Client;
using QUARATOR.Business.Money;
using QUARATOR.Client.DALDAVEL.Presentation;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;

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
}
