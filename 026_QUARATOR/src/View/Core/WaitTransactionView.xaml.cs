namespace QUARATOR.View.Core
{
    /// <summary>
    /// Окно ожидания окончания транзакции (RWaitTransactionActivity).
    /// </summary>
    internal partial class WaitTransactionView : RContentControl
    {
        public WaitTransactionView()
        {
            InitializeComponent();
        }
    }
}
