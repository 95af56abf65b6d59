namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the treasures of a cash operation: the treasures with their nominals and counts, the register's treasures, and the totals.
    /// </summary>
    public partial class CashOperationTreasuresView
    {
        public CashOperationTreasuresView()
        {
            InitializeComponent();
        }
    }
}
