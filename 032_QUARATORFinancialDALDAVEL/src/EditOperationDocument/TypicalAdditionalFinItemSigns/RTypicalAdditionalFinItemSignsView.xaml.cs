namespace QUARATOR.Financial.DALDAVEL.EditOperationDocument.TypicalAdditionalFinItemSigns
{
    /// <summary>
    /// View of the typical additional item signs of an operation document.
    /// </summary>
    public partial class RTypicalAdditionalFinItemSignsView
    {
        public RTypicalAdditionalFinItemSignsView()
        {
            InitializeComponent();
        }
    }
}
