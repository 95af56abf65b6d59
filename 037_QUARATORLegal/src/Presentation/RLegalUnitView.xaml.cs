/*
 * Code-behind for a second XAML view derived from RContentControl that only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;
using QUARATOR.Core;
namespace QUARATOR.Legal.Presentation
{
    /// <summary>
    /// Interaction logic for LegalUnitView.xaml
    /// </summary>
    public partial class RLegalUnitView : RContentControl
    {
        public RLegalUnitView()
        {
            // Element fields generated from the markup can be used only after this runs.
            InitializeComponent();
        }
    }
}
