using QUARATOR.Component.Commons;
using QUARATOR.DataExport;
using QUARATOR.Controls.Xaml;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Interfaces;

namespace QUARATOR.CoreActivities
{
    /// <summary>
    /// Interaction logic for SqlEditor.xaml
    /// </summary>
    public partial class SqlEditorView : QUARATOR.View.Core.RContentControl
    {
        public SqlEditorView()
        {
            // Assigns Interput, Next, Cancel and TextEditor from the XAML; they stay null until
            // this runs.
            InitializeComponent();
        }
    }
}
