/*
 * Code-behind for a WPF view based on RContentControl; beyond the constructor that loads the
 * elements its XAML declares, it holds no logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using QUARATOR.View.Core;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.DataExport.DALDAVEL.Applications.Views
{
    public partial class RExportToTaxInspectionView : RContentControl
    {
        
        public RExportToTaxInspectionView()
        {
            this.InitializeComponent();
        }
    }
}
