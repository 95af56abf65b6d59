/*
 * Code-behind for a WPF view whose constructor only calls InitializeComponent, loading the XAML
 * and wiring its named elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using QUARATOR.View.Core.ObjectSelectors;

namespace QUARATOR.BankTopology.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for UserView.xaml
    /// </summary>
    public partial class UserView
    {
        public UserView()
        {
            InitializeComponent();
        }
    }
}
