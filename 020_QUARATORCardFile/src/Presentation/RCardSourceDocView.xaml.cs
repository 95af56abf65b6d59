using QUARATOR.View.Core;

namespace QUARATOR.CardFile.Presentation
{
    /// <summary>
    /// View of a card source document that the operation creates and selects
    /// </summary>
    public partial class RCardSourceDocView : RContentControl
    {
        public RCardSourceDocView()
        {
            InitializeComponent();
        }
    }
}
