using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations
{
    /// <summary>
    /// View of a credit agreement's repayment schedule
    /// </summary>
    public partial class GraphCreditPaysView : RContentControl
    {
        public GraphCreditPaysView()
        {
            InitializeComponent();
        }
    }
}
