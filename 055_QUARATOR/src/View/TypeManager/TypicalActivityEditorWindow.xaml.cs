/*
 * Holds the code-behind for a content control whose layout is defined entirely in XAML; it adds no
 * behaviour of its own beyond loading that markup.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Activity.Core;
using QUARATOR.BankTopology;
using QUARATOR.Bookkeeping.Managing;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.CoreActivities;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.XamlControls.ActivityEditorForms;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Journal;
using QUARATOR.Protocol.Core;

namespace QUARATOR.View.TypeManager
{
	/// <summary>
	/// Interaction logic for ActivityEditorWindow.xaml
	/// </summary>
    public partial class TypicalActivityEditorWindow : QUARATOR.View.Core.RContentControl
    {

        public TypicalActivityEditorWindow()
        {
            // Loads the XAML content; named elements from the markup are unset until this has run.
            InitializeComponent();

        }

    }
}
