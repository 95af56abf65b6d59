/*
 * Code-behind for the option selection view returned by RSelectCasePhaseVisualActivity.OnGetView.
 * It is internal and has no logic beyond loading its XAML layout in the constructor; the activity
 * pairs it with an RSelectCaseViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;
using QUARATOR.View.Core.RViewResources;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.XamlControls.Client;
using QUARATOR.View.Core;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Common;
using QUARATOR.TypeManager;
using QUARATOR.Core;
using Microsoft.Win32;
using QUARATOR.Core.MetaData;
namespace QUARATOR.View.Core
{
    /// <summary>
    /// Interaction logic for SelectCaseView.xaml
    /// </summary>
    internal partial class SelectCaseView : RContentControl
    {
        public SelectCaseView()
        {
            InitializeComponent();
        }
    }
}
