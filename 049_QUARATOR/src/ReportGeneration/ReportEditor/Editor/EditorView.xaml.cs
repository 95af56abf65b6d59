using QUARATOR.View.Core;

namespace QUARATOR.ReportGeneration.ReportEditor.Editor
{
    /// <summary>
    /// View of the report editor: the report's main fields, query, columns, parameters, forms and
    /// transitions, with the execute, save and close commands
    /// </summary>
    public partial class EditorView : RContentControl
    {
        public EditorView()
        {
            InitializeComponent();
        }
    }
}
