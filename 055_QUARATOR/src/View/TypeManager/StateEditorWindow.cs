/*
 * WPF control code-behind whose constructor builds its content from the paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.View.TypeManager
{
    public partial class StateEditorWindow : Core.RContentControl
    {
        public StateEditorWindow()
        {
            // Without this call the control shows none of its XAML-defined content.
            InitializeComponent();
        }
    }
}
