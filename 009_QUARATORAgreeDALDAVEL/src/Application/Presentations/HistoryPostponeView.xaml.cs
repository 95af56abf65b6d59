using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations
{
    /// <summary>
    /// View of the history of an agreement's postponed payments and days
    /// </summary>
    public partial class HistoryPostponeView : RContentControl
    {
        public HistoryPostponeView()
        {
            InitializeComponent();
        }
    }
}
