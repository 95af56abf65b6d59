/*
 * Limits page of the card group editor that only loads its XAML; CardGroupBaseView supplies its
 * data context.
 */
using System.Windows.Controls;

namespace QUARATOR.CardNET.DALDAVEL.Application.Presentation.GroupsPresentation
{
    /// <summary>
    /// Interaction logic for GroupLimitsActivity_Page.xaml
    /// </summary>
    public partial class GroupLimitsActivity_Page : Page
    {
        public GroupLimitsActivity_Page()
        {
            InitializeComponent();
        }
    }
}
