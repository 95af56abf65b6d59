using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations
{
    /// <summary>
    /// View of a minimum mandatory payment (MOP) scheme, shown by the MOP control
    /// </summary>
    public partial class MOPSchemaView : RContentControl
    {
        public MOPSchemaView()
        {
            InitializeComponent();
        }
    }
}
