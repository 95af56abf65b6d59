/*
 * Code-behind for a content control whose layout is declared in XAML and built at construction.
 */
#pragma warning disable 1591

#pragma warning restore 1591

using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.View.TypeManager {
    /// <summary>
    /// PhaseEditorWindow.xaml
    /// </summary>
    public partial class TypicalPhaseEditorWindow : QUARATOR.View.Core.RContentControl {

        public TypicalPhaseEditorWindow() {
            // Loads the XAML-declared elements, so named controls stay null until this call runs.
            InitializeComponent();
        }
    }
}
