namespace QUARATOR.Address.DALDAVEL.Presentation
{
  using QUARATOR.View.Core;
  using System.Windows.Controls;
  using QUARATOR.Provider.Data;
  using System.Windows;
  using QUARATOR.Collection.ViewModel;

  public partial class RCalendarDateView : RContentControl
  {
    public RCalendarDateView()
    {
      InitializeComponent();
    }

    private void calendar1_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
    {
      // Taking and releasing mouse capture pulls it away from the calendar, so the next click
      // elsewhere reaches its target.
      this.CaptureMouse();
      this.ReleaseMouseCapture();
    }
  }
}
