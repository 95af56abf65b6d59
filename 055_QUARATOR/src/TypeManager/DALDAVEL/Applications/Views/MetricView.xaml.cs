using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of a metric: its name, procedure and analytical signs, and the add, delete, save and close buttons
    /// </summary>
    public partial class MetricView : RContentControl
    {
        public MetricView()
        {
            InitializeComponent();
        }
    }
}
