/*
 * Hosts a frame that switches between the card group editor's pages: base parameters, limits and
 * additional info. The constructor puts a kept-alive BaseParametersPage into the frame and sets
 * the given view model as its data context. Once that page loads, its NavigationService is
 * captured and used by every button handler. The limits and additional-info buttons create a fresh
 * page on each click with the same view model, while the base-parameters button returns to the
 * single start page.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using QUARATOR.Dictionaries.CurrencyManager;
using QUARATOR.Business.Card;
using QUARATOR.Business.TECHNOLOGICAL;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.Presentation;
using QUARATOR.Common;
using QUARATOR.CardNET.DALDAVEL.Application.ViewModel;
using QUARATOR.Controls.Win;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.Core.Core;
using QUARATOR.Core.Display;
using QUARATOR.Core.XamlTypes;
using QUARATOR.ActivityViewManager;
using QUARATOR.Business.TechnologicalProcess;
using QUARATOR.View.Core;

namespace QUARATOR.CardNET.DALDAVEL.Application.Presentation.GroupsPresentation
{
    /// <summary>
    /// Interaction logic for CardGroupBaseView.xaml
    /// </summary>
    public partial class CardGroupBaseView : RContentControl
    {
        public CardGroupBaseView(RCardGroupEditViewModel viewModel)
        {
            InitializeComponent();
            startPage = new BaseParametersPage();
            // KeepAlive keeps this instance in the navigation journal, so returning to it reuses
            // the same page.
            startPage.KeepAlive = true;
            this.PageFrame.Content = startPage;
            startPage.Loaded += new RoutedEventHandler(pg_Loaded);
            internalViewModel = viewModel;
            startPage.DataContext = internalViewModel;
        }

        private void pg_Loaded(object sender, RoutedEventArgs e)
        {
            if (startPage != null)
            {
                // navi stays null until the start page has loaded, and all three button handlers
                // call through it.
                navi = startPage.NavigationService;
            }
        }

        private ICardGroup _cardGroup;

        private NavigationService navi;

        private void BaseParameters_Button_OnClick(object sender, RoutedEventArgs e)
        {
            navi.Navigate(startPage);
        }

        private void Limits_Button_OnClick(object sender, RoutedEventArgs e)
        {
            GroupLimitsActivity_Page page = new GroupLimitsActivity_Page();
            page.DataContext = internalViewModel;
            navi.Navigate(page);
        }

        private void AdditionalInfo_Button_OnClick(object sender, RoutedEventArgs e)
        {
            RCardGroupAdditionalInfo_Page page = new RCardGroupAdditionalInfo_Page();
            page.DataContext = internalViewModel;
            navi.Navigate(page);
        }

        private Page startPage;

        private RCardGroupEditViewModel internalViewModel;
    }
}
