using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.PhysicAgree
{
    /// <summary>
    /// View of a natural person's precious ingots agreement: the agreement's main fields and its accounts
    /// </summary>
    public partial class RPhysicAgreeView : RContentControl
    {
        public RPhysicAgreeView()
        {
            InitializeComponent();
        }
    }
}
