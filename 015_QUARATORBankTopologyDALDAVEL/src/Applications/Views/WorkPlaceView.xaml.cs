/*
 * Code-behind for a WPF view; its constructor only calls InitializeComponent to load and wire the
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.Views
{
    /// <summary>
    /// Interaction logic for WorkPlaceView.xaml
    /// </summary>
    public partial class WorkPlaceView
    {
        public WorkPlaceView()
        {
            InitializeComponent();
        }
    }
}
