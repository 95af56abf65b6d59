/*
 * WPF code-behind that adds no behaviour beyond the paired XAML and its base class.
 */
using System.Windows.Controls;
namespace QUARATOR.DataExport.DALDAVEL.Applications.Views
{
    public partial class RSWIFTCancelMessageLinkWithAnswerView : QUARATOR.View.Core.RContentControl
    {
        public RSWIFTCancelMessageLinkWithAnswerView()
        {
            // Loads the paired XAML so that its named elements exist.
            InitializeComponent();
        }
    }
}
