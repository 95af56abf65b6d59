using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.PhysicAgree
{
    /// <summary>
    /// View of a natural person's insurance agreement: the agreement's main fields and its accounts
    /// </summary>
    public partial class RInshuranceAgreeView : RContentControl
    {
        public RInshuranceAgreeView()
        {
            InitializeComponent();
        }
    }
}
