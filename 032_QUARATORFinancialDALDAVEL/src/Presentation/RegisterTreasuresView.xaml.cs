/*
 * Code-behind for a XAML view; construction only loads the markup-defined content, and no other
 * logic is in this part of the class.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using QUARATOR.Business.Financial;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.Financial.DALDAVEL.Presentation;

/// <summary>
/// Логика взаимодействия для RegisterTreasuresView.xaml
/// </summary>
public partial class RegisterTreasuresView
{
  #region Constructors

  public RegisterTreasuresView()
  {
    this.InitializeComponent();
  }
  #endregion
}
