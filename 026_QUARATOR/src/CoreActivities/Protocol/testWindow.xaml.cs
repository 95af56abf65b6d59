/*
 * Code-behind for a XAML-defined control that only loads its markup when constructed.
 */
namespace QUARATOR.CoreActivities.Protocol
{
    /// <summary>
    /// testWindow
    /// </summary>
    public partial class testWindow : QUARATOR.View.Core.RContentControl
    {
        public testWindow()
        {
            // Builds the content declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
