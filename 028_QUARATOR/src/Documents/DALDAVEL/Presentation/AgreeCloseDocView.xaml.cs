using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the document that closes an agreement: the client, the accounts, the reason and the return of the funds
    /// </summary>
    public partial class AgreeCloseDocView : RContentControl
    {
        public AgreeCloseDocView()
        {
            InitializeComponent();
        }
    }
}
