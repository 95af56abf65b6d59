using QUARATOR.View.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    public partial class RScheduleTemplateView : RContentControl
    {
        public RScheduleTemplateView()
        {
            InitializeComponent();
        }
    }
}
