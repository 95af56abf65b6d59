using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the notarial testament: the owner, the bequeathed agreements, the heirs and the agreements paid off
    /// </summary>
    public partial class NotarialTestamentView : RContentControl
    {
        public NotarialTestamentView()
        {
            InitializeComponent();
        }
    }
}
