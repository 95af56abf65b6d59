/*
 * Window whose button click handler closes it; the rest comes from its markup.
 */
using System.Windows;


namespace QUARATOR.Financial.DALDAVEL
{
  public partial class RAcgnService : Window
  {
    public RAcgnService()
    {
      InitializeComponent();
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
      this.Close();
    }
  }
}
