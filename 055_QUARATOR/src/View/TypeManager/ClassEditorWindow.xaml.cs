/*
 * Code-behind for the class editor view; its constructor only loads the XAML-defined layout
 * through InitializeComponent.
 */
using System.Windows.Controls;
using QUARATOR.ViewModel.TypeManager;
using QUARATOR.ViewModel.Core;
using QUARATOR.XamlControls.Converter;

namespace QUARATOR.View.TypeManager
{
    public partial class ClassEditorWindow : QUARATOR.View.Core.RContentControl
    {
        
        public ClassEditorWindow()
        {
            this.InitializeComponent();
       }
    }
}
