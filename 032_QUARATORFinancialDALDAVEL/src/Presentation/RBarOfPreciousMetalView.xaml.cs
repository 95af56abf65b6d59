/*
 * Code-behind for a XAML view; its constructor only loads the content defined in the markup
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.Client;
using QUARATOR.Business.Financial;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.Financial.DALDAVEL.Presentation;

/// <summary>
/// Логика взаимодействия для RBarOfPreciousMetalView.xaml
/// </summary>
public partial class RBarOfPreciousMetalView
{
  #region Constructors

  public RBarOfPreciousMetalView()
  {
    this.InitializeComponent();
  }
  #endregion
}
