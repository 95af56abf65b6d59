/*
 * Code-behind whose only job is to load its paired XAML markup into an RContentControl subclass.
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
	public partial class TypicalRestrictEditorWindow : RContentControl
	{
		public TypicalRestrictEditorWindow()
		{
			// Builds the elements declared in XAML; they do not exist until this call runs.
			this.InitializeComponent();
		}
	}
}
