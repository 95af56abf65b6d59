using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the client's property: its description, dates and pledges
    /// </summary>
    public partial class HavingsView : RContentControl
    {
        public HavingsView()
        {
            InitializeComponent();
        }
    }
}
