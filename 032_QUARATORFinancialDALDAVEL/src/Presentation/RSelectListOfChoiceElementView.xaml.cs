namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the choice of elements of a named list: the available and the chosen values.
    /// </summary>
    public partial class RSelectListOfChoiceElementView
    {
        public RSelectListOfChoiceElementView()
        {
            InitializeComponent();
        }
    }
}
