using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of a metric: its name, procedures, tree of choice and analytical signs (chosen or added by hand), and the tree
    /// choice, add, delete, save and close buttons
    /// </summary>
    public partial class MetricView : RContentControl
    {
        public MetricView()
        {
            InitializeComponent();
        }
    }
}
