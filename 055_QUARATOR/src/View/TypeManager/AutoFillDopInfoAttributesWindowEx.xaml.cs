/*
 * Code-behind for the extended auto-fill window: the constructor only runs InitializeComponent to
 * load the XAML-defined content and adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.TypeManager;
using QUARATOR.ViewModel.BankTopology;
using QUARATOR.Business.Core;

namespace QUARATOR.View.TypeManager
{
    /// <summary>
    /// Interaction logic for AutoFillDopInfoAttributesWindowEx.xaml
    /// </summary>
    public partial class AutoFillDopInfoAttributesWindowEx : RContentControl
    {
        public AutoFillDopInfoAttributesWindowEx()
        {
            InitializeComponent();
        }
    }
}
