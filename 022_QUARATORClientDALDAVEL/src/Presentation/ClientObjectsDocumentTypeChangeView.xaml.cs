using QUARATOR.View.Core;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the choice of a document type for the client's agreements and cards.
    /// </summary>
    public partial class ClientObjectsDocumentTypeChangeView : RContentControl
    {
        public ClientObjectsDocumentTypeChangeView()
        {
            InitializeComponent();
        }
    }
}
