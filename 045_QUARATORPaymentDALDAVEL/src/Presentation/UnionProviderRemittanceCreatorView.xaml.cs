/*
 * Code-behind for a WPF view whose content comes from its XAML; the class adds nothing beyond
 * loading it.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.Core.DataLoader;
using QUARATOR.Core.RViewManager;
using System.ServiceModel;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for UnionProviderRemittanceCreatorView.xaml
    /// </summary>
    public partial class UnionProviderRemittanceCreatorView : RContentControl
    {
        public UnionProviderRemittanceCreatorView()
        {
            // Runs in the constructor so the XAML-declared elements exist before any binding or
            // host touches them.
            InitializeComponent();
        }
    }
}
