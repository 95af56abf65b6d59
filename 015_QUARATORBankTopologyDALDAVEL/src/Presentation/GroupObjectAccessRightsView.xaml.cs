namespace QUARATOR.BankTopology.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the access rights of a group of objects: the right types, and the rights that are checked or unchecked.
    /// </summary>
    public partial class GroupObjectAccessRightsView
    {
        public GroupObjectAccessRightsView()
        {
            InitializeComponent();
        }
    }
}
