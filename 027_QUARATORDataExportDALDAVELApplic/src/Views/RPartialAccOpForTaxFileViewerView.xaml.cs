/*
 * WPF code-behind whose only work is loading its paired XAML markup on construction.
 */
using System.Windows.Controls;
namespace QUARATOR.DataExport.DALDAVEL.Applications.Views
{
    public partial class RPartialAccOpForTaxFileViewerView : QUARATOR.View.Core.RContentControl
    {
        public RPartialAccOpForTaxFileViewerView()
        {
            // Without this call, the view would show none of its XAML content.
            InitializeComponent();
        }
    }
}
