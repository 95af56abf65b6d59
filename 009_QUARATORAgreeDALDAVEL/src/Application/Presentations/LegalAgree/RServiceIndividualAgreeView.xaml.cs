using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.LegalAgree
{
    /// <summary>
    /// View of the client organisation and insurance agreements: the agreement's main fields and its accounts
    /// </summary>
    public partial class RServiceIndividualAgreeView : RContentControl
    {
        public RServiceIndividualAgreeView()
        {
            InitializeComponent();
        }
    }
}
