using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations
{
    /// <summary>
    /// View of a client's visit to a safe deposit cell: the cell, the identity document and the times of the visit
    /// </summary>
    public partial class VisitSafeCellView : RContentControl
    {
        public VisitSafeCellView()
        {
            InitializeComponent();
        }
    }
}
