/*
 * Code-behind for RFMRequestView that only builds the XAML-defined content; the screen's logic
 * comes from bindings, not from this class.
 */
using QUARATOR.View.Core;
using QUARATOR.Controls;
using QUARATOR.Controls.Xaml;
using System.Windows.Controls;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для RFMRequestView.xaml
    /// </summary>
    public partial class RFMRequestView : RContentControl
    {
        public RFMRequestView()
        {
            InitializeComponent();
        }
    }
}
