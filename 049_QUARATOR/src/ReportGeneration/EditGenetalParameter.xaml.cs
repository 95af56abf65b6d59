/*
 * Code-behind with no logic of its own beyond loading its XAML-declared content through
 * InitializeComponent at construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.ReportGeneration
{
    public partial class EditGenetalParameter : QUARATOR.View.Core.RContentControl
    {
        public EditGenetalParameter()
        {
            InitializeComponent();
        }
    }
}
