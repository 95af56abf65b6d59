using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.Applications.Views
{
    /// <summary>
    /// View of the audit profiles of a type: the types, the type's profiles with their report, and the add, delete and save buttons
    /// </summary>
    public partial class AuditableProfilesView : RContentControl
    {
        public AuditableProfilesView()
        {
            InitializeComponent();
        }
    }
}
