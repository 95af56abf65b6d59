/*
 * Code-behind for a XAML view derived from RContentControl; its constructor only builds the
 * markup-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for ScheduleContentEditView.xaml
    /// </summary>
    public partial class RScheduleContentEditView : RContentControl
    {
        public RScheduleContentEditView()
        {
            InitializeComponent();
        }
    }
}
