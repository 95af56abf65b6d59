/*
 * Code-behind for the view that shows available operations, a content control based on
 * RContentControl. It holds no logic beyond loading its XAML markup.
 */
namespace QUARATOR.BankProduct.Views
{
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Controls;

    using QUARATOR.BankProduct.DALDAVEL.ViewModels;
    using QUARATOR.Common;
    using QUARATOR.UserInterface;
    using QUARATOR.UserInterface.Context;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.General;
    using QUARATOR.ViewModel.Workspace;
    using QUARATOR.XamlControls.Grid;
    using QUARATOR.XamlControls.ObjectSelector;
    using QUARATOR.XamlControls.ObjectViewer;
    using QUARATOR.XamlControls.PropertyGrid;
    using QUARATOR.XamlControls.Service;

    /// <summary>
    /// Визуализация информации о доступных операциях
    /// </summary>
    public partial class RAvailableOperationsView: RContentControl
    {
        #region construction
        public RAvailableOperationsView()
        {
            // InitializeComponent is generated from the XAML and must run before any element
            // declared in the markup is used.
            InitializeComponent();
        }
        #endregion
    }
}
