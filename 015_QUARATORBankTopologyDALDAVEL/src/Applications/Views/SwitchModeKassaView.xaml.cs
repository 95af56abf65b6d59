/*
 * Code-behind for a WPF view whose constructor only calls InitializeComponent, which loads the
 * XAML and wires its named elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.Views
{
    /// <summary>
    /// Interaction logic for SwitchModeKassaView.xaml
    /// </summary>
    public partial class SwitchModeKassaView
    {
        public SwitchModeKassaView()
        {
            this.InitializeComponent();
        }
    }
}
