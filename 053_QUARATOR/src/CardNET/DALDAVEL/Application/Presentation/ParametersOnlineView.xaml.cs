/*
 * Window whose code-behind only loads its XAML layout; any behavior comes from the markup and from
 * whatever data context the caller assigns.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Presentation;
using QUARATOR.Core.Core;
using QUARATOR.Core.Display;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.XamlTypes;
using QUARATOR.Dictionaries.CurrencyManager;
using QUARATOR.ActivityViewManager;
using QUARATOR.Business.TechnologicalProcess;

namespace QUARATOR.CardNET.DALDAVEL.Application.Presentation
{
    /// <summary>
    /// Interaction logic for ParametersOnlineView.xaml
    /// </summary>
    public partial class ParametersOnlineView : Window
    {
        public ParametersOnlineView()
        {
            InitializeComponent();
        }
    }
}
