using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// View of a document of the client's dossier: its type, comment and attached files
    /// </summary>
    public partial class DossierDocumentEditView : RContentControl
    {
        public DossierDocumentEditView()
        {
            InitializeComponent();
        }
    }
}
