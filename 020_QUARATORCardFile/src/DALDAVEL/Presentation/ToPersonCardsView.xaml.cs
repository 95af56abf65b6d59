/*
 * Code-behind for a WPF view on RContentControl that adds nothing beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
  public partial class ToPersonCardsView : RContentControl
  {
    public ToPersonCardsView()
    {
      // Loads the XAML markup before the view is shown.
      InitializeComponent();
    }
  }
}
