/*
 * Window that only loads its XAML layout and adds no logic of its own.
 */
using System.Windows;

namespace QUARATOR.CardNET.DALDAVEL.Application.Presentation
{
    /// <summary>
    /// Interaction logic for RCardLimitActivityView.xaml
    /// </summary>
    public partial class RCardLimitActivityView : Window
    {
        public RCardLimitActivityView()
        {
            InitializeComponent();
        }
    }
}
