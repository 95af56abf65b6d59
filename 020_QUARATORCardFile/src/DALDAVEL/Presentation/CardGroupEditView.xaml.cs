using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// View of a card group: its name, BIN range and design
    /// </summary>
    public partial class CardGroupEditView : RContentControl
    {
        public CardGroupEditView()
        {
            InitializeComponent();
        }
    }
}
