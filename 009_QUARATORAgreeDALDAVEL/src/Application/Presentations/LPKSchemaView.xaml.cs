using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations
{
    /// <summary>
    /// View of an interest accrual period scheme (LPK): its date and period types, the start of the fixing period and the date correction
    /// </summary>
    public partial class LPKSchemaView : RContentControl
    {
        public LPKSchemaView()
        {
            InitializeComponent();
        }
    }
}
