/*
 * Code-behind for a XAML view derived from RContentControl; its constructor only builds the
 * markup-declared content through InitializeComponent.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using System.Windows;
    using System.Windows.Controls;
    using QUARATOR.ExternalSystem.DALDAVEL.Presentation;

    /// <summary>
    /// Interaction logic for ObjectSubscriptionView.xaml
    /// </summary>
    public partial class RObjectSubscriptionView : QUARATOR.View.Core.RContentControl
    {
        public RObjectSubscriptionView()
        {
            InitializeComponent();
        }
    }
}
