/*
 * Code-behind for a WPF view; the constructor just calls InitializeComponent to load the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace QUARATOR.BankTopology.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for RoleView.xaml
    /// </summary>
    public partial class RoleView
    {
        public RoleView()
        {
            InitializeComponent();
        }
    }
}
