using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations
{
    /// <summary>
    /// View of the choice of a register: its department, type and register
    /// </summary>
    public partial class GetRegistrView : RContentControl
    {
        public GetRegistrView()
        {
            InitializeComponent();
        }
    }
}
