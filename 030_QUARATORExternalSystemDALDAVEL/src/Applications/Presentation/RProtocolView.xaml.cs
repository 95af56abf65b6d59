/*
 * Code-behind for a XAML-defined view derived from RContentControl; the constructor only builds
 * the markup-declared content through InitializeComponent.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Presentation
{
    using System.Windows;
    using System.Windows.Controls;
    using QUARATOR.ExternalSystem.DALDAVEL.Applications;

    /// <summary>
    /// Interaction logic for ProtocolView.xaml
    /// </summary>
    public partial class RProtocolView: QUARATOR.View.Core.RContentControl
    {
        public RProtocolView()
        {
            this.InitializeComponent();
        }
    }
}
