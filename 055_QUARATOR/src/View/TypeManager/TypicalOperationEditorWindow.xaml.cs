/*
 * Code-behind for a XAML-defined window control whose constructor only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.View.TypeManager
{
    public partial class TypicalOperationEditorWindow : QUARATOR.View.Core.RContentControl
    {
        public TypicalOperationEditorWindow()
        {
            // Named XAML elements stay null until this call runs.
            this.InitializeComponent();
        }
    }
}
