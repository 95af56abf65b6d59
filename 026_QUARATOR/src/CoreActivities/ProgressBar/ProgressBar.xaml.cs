/*
 * Content control whose constructor builds itself from its paired XAML markup.
 */
using System.Windows.Markup;
using QUARATOR.TypeManager;
using QUARATOR.View.Core;

namespace QUARATOR.CoreActivities.ProgressBar
{
    public partial class ProgressBarView : RContentControl
    {
        public ProgressBarView()
        {
            // Without this call, the XAML-declared content is never created.
            InitializeComponent();
        }
    }
}
