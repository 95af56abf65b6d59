/*
 * Code-behind for a content control that calls RResourceDictionary.Init, builds its XAML content
 * and then uses a new EditFunctionModel, created with a null argument, as its DataContext.
 */
using System.Windows;
using QUARATOR.Controls;
using QUARATOR.PresentationCore;
using QUARATOR.View.Core;
using QUARATOR.TypeManager.Common;
using QUARATOR.Core.Interactivity;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.TypeManager;
using QUARATOR.Common;

namespace QUARATOR.SpecialControls.ConditionBuilder
{
	public partial class EditFunctionList : RContentControl
	{
        public EditFunctionList()
		{
            // Runs before InitializeComponent, so anything it sets up is in place while the XAML
            // is being built.
            RResourceDictionary.Init();
            EditFunctionModel model = new EditFunctionModel(null);
			this.InitializeComponent();
            this.DataContext = model;		
		}
	}
}
