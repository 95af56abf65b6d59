/*
 * Code-behind for the first page of the card group editor that only loads its XAML;
 * CardGroupBaseView creates it, keeps it alive and gives it the view model as data context.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Dictionaries.CurrencyManager;
using QUARATOR.Business.Card;
using QUARATOR.Business.TECHNOLOGICAL;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.Presentation;
using QUARATOR.Common;
using QUARATOR.Controls.Win;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.Core.Core;
using QUARATOR.Core.Display;
using QUARATOR.Core.XamlTypes;
using QUARATOR.ActivityViewManager;
using QUARATOR.Business.TechnologicalProcess;

namespace QUARATOR.CardNET.DALDAVEL.Application.Presentation.GroupsPresentation
{
    /// <summary>
    /// Interaction logic for BaseParametersPage.xaml
    /// </summary>
    public partial class BaseParametersPage : Page
    {

        public BaseParametersPage()
        {
            InitializeComponent();
        }

    }
}
