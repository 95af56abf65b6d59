/*
 * Code-behind that only loads the control's XAML layout.
 */
using QUARATOR.View.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    public partial class RScheduleTypeView : RContentControl
    {
        public RScheduleTypeView()
        {
            InitializeComponent();
        }
    }
}
