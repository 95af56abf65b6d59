namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the choice of a treasure register: the department, the recipient and the storing place.
    /// </summary>
    public partial class RSelectRegisterView
    {
        public RSelectRegisterView()
        {
            InitializeComponent();
        }
    }
}
