/*
 * Code-behind that copies the view model's calendar days off into the calendar control's selected
 * dates when the data context changes, and hands the user's selection back to the calendar.
 */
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
      DataContextChanged += RCalendarDateView_DataContextChanged;
    }

    /// <summary>
    /// Set while the calendar's days off are put into the control, so that they are not handed back.
    /// </summary>
    private bool showingDaysOff;

    private void RCalendarDateView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      RCalendarDateViewModel viewModel = DataContext as RCalendarDateViewModel;
      if (viewModel == null)
        return;
      // Clear and each Add raise SelectedDatesChanged; without the flag every step would push a
      // partial selection back through SetDaysOff.
      showingDaysOff = true;
      calendar1.SelectedDates.Clear();
      foreach (System.DateTime day in viewModel.Calendar.DaysOff)
        calendar1.SelectedDates.Add(day);
      showingDaysOff = false;
    }

    private void calendar1_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
    {
      // Capturing and at once releasing the mouse takes capture away from the calendar control
      // after each selection change.
      this.CaptureMouse();
      this.ReleaseMouseCapture();
      RCalendarDateViewModel viewModel = DataContext as RCalendarDateViewModel;
      // The whole current selection is passed, not just the change in e.
      if (viewModel != null && !showingDaysOff)
        viewModel.Calendar.SetDaysOff(calendar1.SelectedDates);
    }
  }
}
