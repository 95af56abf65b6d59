/*
 * Code-behind for an RContentControl whose constructor only loads the markup-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.ReportGeneration
{
    public partial class EditSetOfValues : QUARATOR.View.Core.RContentControl
    {
        public EditSetOfValues()
        {
            InitializeComponent();
        }
    }
}
