/*
 * WPF code-behind for a view; all of its content and layout come from the paired XAML.
 */
using System.Windows.Controls;
namespace QUARATOR.DataExport.DALDAVEL.Applications.Views
{
    public partial class RObscureSumsAccountDocumentsView : QUARATOR.View.Core.RContentControl
    {
        public RObscureSumsAccountDocumentsView()
        {
            // Builds the element tree declared in the paired XAML.
            InitializeComponent();
        }
    }
}
