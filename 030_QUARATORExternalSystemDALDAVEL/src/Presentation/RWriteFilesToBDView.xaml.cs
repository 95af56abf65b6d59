/*
 * Code-behind for a XAML view derived from RContentControl; its constructor only loads the
 * markup-declared content.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for WriteFilesToBDView.xaml
    /// </summary>
    public partial class RWriteFilesToBDView: QUARATOR.View.Core.RContentControl
    {
        public RWriteFilesToBDView()
        {
            this.InitializeComponent();
        }
    }
}
