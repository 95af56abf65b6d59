namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the correspondent accounts' positions by department, with the search over them.
    /// </summary>
    public partial class CorrAccountPositionView
    {
        public CorrAccountPositionView()
        {
            InitializeComponent();
        }
    }
}
