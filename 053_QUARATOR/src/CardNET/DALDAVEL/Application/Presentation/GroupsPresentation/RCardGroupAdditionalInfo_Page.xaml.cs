/*
 * Additional-info page of the card group editor that only loads its XAML; CardGroupBaseView
 * creates one per click and sets the view model as its data context.
 */
using System.Windows.Controls;
using QUARATOR.Core.Presentation;
using QUARATOR.Common;

namespace QUARATOR.CardNET.DALDAVEL.Application.Presentation.GroupsPresentation
{
    /// <summary>
    /// Логика взаимодействия для RCardGroupAdditionalInfo_Page.xaml
    /// </summary>
    public partial class RCardGroupAdditionalInfo_Page : Page
    {
        public RCardGroupAdditionalInfo_Page()
        {
            InitializeComponent();
        }
    }
}
