/*
 * Code-behind for a XAML view whose constructor only loads the content defined in its markup.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.Financial.DALDAVEL.Presentation;

/// <summary>
/// Логика взаимодействия для RegistersTreasureStateView.xaml
/// </summary>
public partial class RegistersTreasureStateView
{
  #region Constructors
  public RegistersTreasureStateView()
  {
    this.InitializeComponent();
  }
  #endregion
}
