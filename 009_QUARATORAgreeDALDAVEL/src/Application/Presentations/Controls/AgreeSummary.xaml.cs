using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
    /// <summary>
    /// The line above an agreement screen's tabs: the agreement's state, its current or initial rate and, for a
    /// dependent agreement, its base agreement (the screen's RBaseAgreeViewModel)
    /// </summary>
    public partial class AgreeSummary : RObservableContentControl
    {
        public AgreeSummary()
        {
            InitializeComponent();
        }
    }
}
