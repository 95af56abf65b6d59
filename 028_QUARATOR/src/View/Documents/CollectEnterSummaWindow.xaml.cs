using QUARATOR.View.Core;

namespace QUARATOR.View.Documents
{
    /// <summary>
    /// Window of the collection's amount: the sum, the priority and the payment template
    /// </summary>
    public partial class CollectEnterSummaWindow : RContentControl
    {
        public CollectEnterSummaWindow()
        {
            InitializeComponent();
        }
    }
}
