/*
 * Code-behind for a user control whose only work is loading its XAML layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.View.Core.RViewResources
{
    /// <summary>
    /// Interaction logic for RHiddenElementRedactPanel.xaml
    /// </summary>
    public partial class RHiddenElementRedactPanel : UserControl
    {
        public RHiddenElementRedactPanel()
        {
            InitializeComponent();
        }
    }
}
