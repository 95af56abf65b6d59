/*
 * Code-behind for a XAML-declared control derived from RContentControl, adding no behavior beyond
 * loading its markup.
 */
using System.Windows;
using System.Windows.Controls;

using QUARATOR.Interfaces;
using QUARATOR.Core;
using QUARATOR.Core.TypeManager;
using QUARATOR.XamlControls;
using QUARATOR.View.TypeManager;
using QUARATOR.View.Controls;
using QUARATOR.Controls;
using QUARATOR.View.Core;

using AdapterXAML;

namespace QUARATOR.View.TypeManager
{
    public partial class TypicalReglamentEditorWindow : RContentControl
	{
		public TypicalReglamentEditorWindow()
		{
			// Loads the paired XAML; skipping it leaves the control with no content.
			this.InitializeComponent();
		}
    }
}
