/*
 * Code-behind for a WPF control deriving from RContentControl, with its content defined in XAML
 * markup.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using QUARATOR.View.Core;

namespace QUARATOR.Controls.Xaml.FilterForm
{
    /// <summary>
    /// Interaction logic for Filter_Base.xaml
    /// </summary>
    public partial class Filter_Base : RContentControl, IComponentConnector
    {
        public Filter_Base()
        {
            // Loads the XAML markup; the markup's named elements are null until this runs.
            InitializeComponent();
        }
    }
}
