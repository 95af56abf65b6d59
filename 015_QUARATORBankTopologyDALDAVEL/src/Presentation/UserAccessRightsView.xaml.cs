/*
 * Code-behind for a WPF view whose constructor only runs InitializeComponent to load the XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace QUARATOR.BankTopology.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for UserAccessRightsView.xaml
    /// </summary>
    public partial class UserAccessRightsView
    {
        public UserAccessRightsView()
        {
            InitializeComponent();
        }
    }
}
