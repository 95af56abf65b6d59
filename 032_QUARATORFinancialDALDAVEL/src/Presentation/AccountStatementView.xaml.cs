namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// Frame of an account statement: the statement grid sits in its report area.
    /// </summary>
    public partial class AccountStatementView
    {
        public AccountStatementView()
        {
            InitializeComponent();
        }
    }
}
