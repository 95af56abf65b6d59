using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications
{
    /// <summary>
    /// View of the protocol record form: its title and the close button
    /// </summary>
    public partial class ProtocolRecordView : RContentControl
    {
        public ProtocolRecordView()
        {
            InitializeComponent();
        }
    }
}
