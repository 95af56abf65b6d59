/*
 * Code-behind for a WPF view based on RContentControl, whose constructor only builds the elements
 * declared in its paired XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using QUARATOR.View.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.Views
{
    public partial class RExportImportFileViewer : RContentControl
    {
        
        public RExportImportFileViewer()
        {
            this.InitializeComponent();
        }
    }
}
