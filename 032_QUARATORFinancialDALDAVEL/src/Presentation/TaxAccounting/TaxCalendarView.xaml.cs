namespace QUARATOR.Financial.DALDAVEL.Presentation.TaxAccounting
{
    /// <summary>
    /// View of a record of the tax calendar.
    /// </summary>
    public partial class TaxCalendarView
    {
        public TaxCalendarView()
        {
            InitializeComponent();
        }
    }
}
