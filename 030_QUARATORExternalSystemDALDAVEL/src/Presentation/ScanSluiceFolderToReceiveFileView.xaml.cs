/*
 * Code-behind for a XAML view derived from RContentControl; its constructor only builds its markup
 * content through InitializeComponent.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ScanSluiceFolderToReceiveFileView.xaml
    /// </summary>
    public partial class ScanSluiceFolderToReceiveFileView: QUARATOR.View.Core.RContentControl
    {
        public ScanSluiceFolderToReceiveFileView()
        {
            this.InitializeComponent();
        }
    }
}
