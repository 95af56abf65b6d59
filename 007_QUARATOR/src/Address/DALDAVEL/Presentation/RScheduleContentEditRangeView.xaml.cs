/*
 * Code-behind for a XAML-defined view with no logic beyond loading its markup.
 */
namespace QUARATOR.Address.DALDAVEL.Presentation
{
    public partial class RScheduleContentEditRangeView : QUARATOR.View.Core.RContentControl
    {
        public RScheduleContentEditRangeView()
        {
            // Builds the content declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
