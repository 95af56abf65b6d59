/*
 * Code-behind for the SelectOperDoc view; it only loads its XAML.
 */
using QUARATOR.View.Core;

namespace QUARATOR.CoreActivities.SelectOperDoc
{
    public partial class SelectOperDocView : RContentControl
    {
        public SelectOperDocView()
        {
            InitializeComponent();
        }
    }
}
