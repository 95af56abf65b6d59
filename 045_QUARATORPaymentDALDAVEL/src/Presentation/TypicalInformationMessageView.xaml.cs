/*
 * Code-behind for a WPF view defined wholly in XAML, with no properties or handlers of its own.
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
    /// Interaction logic for TypicalInformationMessageView.xaml
    /// </summary>
    public partial class TypicalInformationMessageView : RContentControl
    {
        public TypicalInformationMessageView()
        {
            // Loads the markup so the view's declared content exists once construction returns.
            InitializeComponent();
        }
    }
}
