using QUARATOR.View.Core;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the natural person's card: the name, birth date, INN, sex, residence and citizenship, the identity documents, addresses and contacts, the stop-lists the client is in, and the save and close buttons
    /// </summary>
    public partial class ClientView : RContentControl
    {
        public ClientView()
        {
            InitializeComponent();
        }
    }
}
