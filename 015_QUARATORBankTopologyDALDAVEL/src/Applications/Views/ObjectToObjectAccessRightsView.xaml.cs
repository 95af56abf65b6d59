/*
 * Code-behind for a WPF view whose constructor only loads the markup-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.View.Core;
using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels; 
using QUARATOR.Business.BankTopology;
using QUARATOR.DB.Framework.LogicalDBManager;
using QUARATOR.Business;
using QUARATOR.Core;
using QUARATOR.Legal.Interfaces;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.Views
{
    /// <summary>
    /// Interaction logic for ObjectToObjectAccessRightsView.xaml
    /// </summary>
    public partial class ObjectToObjectAccessRightsView : RContentControl
    {
        public ObjectToObjectAccessRightsView()
        {
            // Builds the controls declared in the XAML; without this call the view stays empty and
            // any named elements remain null.
            InitializeComponent();
        }
    }
}
