namespace QUARATOR.Financial.DALDAVEL.Counter
{
    /// <summary>
    /// View of a counter: its types and analytical codes.
    /// </summary>
    public partial class CounterView
    {
        public CounterView()
        {
            InitializeComponent();
        }
    }
}
