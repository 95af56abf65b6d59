/*
 * Code-behind for a XAML control derived from RObservableContentControl, whose constructor just
 * builds the content declared in its markup.
 */
using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
    /// <summary>
    /// Interaction logic for GeneralAgreeProperties.xaml
    /// </summary>
    public partial class GeneralAgreeProperties : RObservableContentControl
    {
        public GeneralAgreeProperties()
        {
            InitializeComponent();
        }
    }
}
