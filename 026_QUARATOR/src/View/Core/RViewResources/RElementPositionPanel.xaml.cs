/*
 * Code-behind for a WPF user control; its constructor only loads the XAML-defined layout through
 * InitializeComponent and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.PresentationCore.RViewModelResources;
using QUARATOR.Core.RibbonMenu;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.View.Core.RViewResources
{
    public partial class RElementPositionPanel : UserControl
    {
        public RElementPositionPanel()
        {
            InitializeComponent();            
        }
    }
}
