using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the account restriction document: the account, the restriction, its dates and sum
    /// </summary>
    public partial class RAccountRestrictionDocumentView : RContentControl
    {
        public RAccountRestrictionDocumentView()
        {
            InitializeComponent();
        }
    }
}
