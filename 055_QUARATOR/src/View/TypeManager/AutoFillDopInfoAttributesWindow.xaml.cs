/*
 * Code-behind for the auto-fill window: its constructor only calls InitializeComponent to build
 * the XAML-defined content, and it has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.TypeManager;
using QUARATOR.ViewModel.BankTopology;

namespace QUARATOR.View.TypeManager
{
    /// <summary>
    /// Interaction logic for AutoFillDopInfoAttributesWindow.xaml
    /// </summary>
    public partial class AutoFillDopInfoAttributesWindow : RContentControl
    {
        public AutoFillDopInfoAttributesWindow()
        {
            InitializeComponent();
        }
    }
}
