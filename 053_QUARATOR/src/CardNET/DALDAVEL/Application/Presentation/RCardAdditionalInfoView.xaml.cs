/*
 * Window whose code-behind only loads its XAML layout in the constructor.
 */
using System.Windows;

namespace QUARATOR.CardNET.DALDAVEL.Application.Presentation
{
    /// <summary>
    /// Interaction logic for RCardAdditionalInfoView.xaml
    /// </summary>
    public partial class RCardAdditionalInfo : Window
    {
        public RCardAdditionalInfo()
        {
            InitializeComponent();
        }
    }
}
