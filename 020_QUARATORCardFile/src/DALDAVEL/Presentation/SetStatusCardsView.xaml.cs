/*
 * Code-behind for a WPF view built on RContentControl, with its layout defined by its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
  public partial class SetStatusCardsView : RContentControl
  {
    /// <summary>
    /// Конструктор
    /// </summary>
    public SetStatusCardsView()
    {
      // Loads the XAML markup; named elements exist only after this call.
      InitializeComponent();
    }
  }
}
