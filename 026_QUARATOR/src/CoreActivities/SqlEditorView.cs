using QUARATOR.Component.Commons;
using QUARATOR.DataExport;
using QUARATOR.Controls.Xaml;
using QUARATOR.CoreActivities.SqlEditor;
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
            // The editor's text is no bindable property: the query is put in when the model comes
            // and taken back, with the selection that runs instead of it, as they change.
            DataContextChanged += (sender, e) =>
            {
                SqlEditorModel model = DataContext as SqlEditorModel;
                if (model != null)
                    TextEditor.Text = model.Query;
            };
            TextEditor.TextChanged += (sender, e) =>
            {
                SqlEditorModel model = DataContext as SqlEditorModel;
                if (model != null)
                    model.Query = TextEditor.Text;
            };
            TextEditor.TextArea.SelectionChanged += (sender, e) =>
            {
                SqlEditorModel model = DataContext as SqlEditorModel;
                if (model != null)
                    model.SelectedText = TextEditor.SelectedText;
            };
        }
    }
}
