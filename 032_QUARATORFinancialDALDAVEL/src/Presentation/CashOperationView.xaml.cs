namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// View of a cash operation: the operation, the amount type, the valuables taken in and given out with their sums, the assignment.
    /// </summary>
    public partial class CashOperationView
    {
        public CashOperationView()
        {
            InitializeComponent();
        }
    }
}
