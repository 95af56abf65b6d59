/*
 * Code-behind for a WPF view; the constructor runs the base constructor, then InitializeComponent
 * to load the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.Views
{
    /// <summary>
    /// Interaction logic for TerminalListFNSView.xaml
    /// </summary>
    public partial class TerminalListFNSView
    {
        public TerminalListFNSView() : base()
        {
            InitializeComponent();
        }
    }
}
