/*
 * Code-behind for the AccountsProduct view, a content control built on RObservableContentControl.
 * It adds no logic beyond loading its XAML markup.
 */
namespace QUARATOR.BankProduct.Views
{
    using System.Windows;
    using System.Windows.Controls;

    using QUARATOR.BankProduct.Product;
    using QUARATOR.BankProduct.DALDAVEL.ViewModels;
    using QUARATOR.Business.Core;
    using QUARATOR.Core;
    using QUARATOR.Core.Metadata.Reflection;
    using QUARATOR.Interfaces;
    using QUARATOR.UserInterface;
    using QUARATOR.UserInterface.Context;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.General;
    using QUARATOR.ViewModel.Workspace;
    using QUARATOR.XamlControls.Grid;
    using QUARATOR.XamlControls.ObjectSelector;
    using QUARATOR.XamlControls.ObjectViewer;
    using QUARATOR.XamlControls.PropertyGrid;

    /// <summary>
    /// AccountsProduct.xaml
    /// </summary>
    public partial class AccountsProduct : RObservableContentControl
    {
        #region construction
        public AccountsProduct()
        {
            // InitializeComponent is generated from the XAML and must run before any element
            // declared in the markup is used.
            InitializeComponent();
        }
        #endregion
    }
}
