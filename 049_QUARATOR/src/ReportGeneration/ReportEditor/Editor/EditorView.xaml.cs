using System.Collections;
using System.Windows.Controls;
using QUARATOR.Collection;
using QUARATOR.Reports;
using QUARATOR.View.Core;

namespace QUARATOR.ReportGeneration.ReportEditor.Editor
{
    /// <summary>
    /// View of the report editor: the report's main fields, query, columns, parameters (with the
    /// selected parameter's labels, dependencies, values and child mappings), forms and transitions
    /// (with the selected one's settings, mappings and condition), with the commands on each, the
    /// check, execute, save and close commands
    /// </summary>
    public partial class EditorView : RContentControl
    {
        public EditorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A grid's selected rows can't be bound: the rows chosen are handed to the model as they are selected.
        /// </summary>
        private void Grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ReporEditorViewModel model = DataContext as ReporEditorViewModel;
            // A list inside a row raises the event too; only the grid's own selection counts.
            if (model == null || e.OriginalSource != sender)
                return;
            IList rows = new ArrayList(((DataGrid)sender).SelectedItems);
            if (sender == ColumnsGrid)
                model.SelectedColumnCollection = rows;
            else if (sender == ParametersGrid)
                model.SelectedParameterCollection = rows;
            else if (sender == LabelsGrid)
                model.SelectedLabelCollection = rows;
            else if (sender == DependedLabelsGrid)
                model.SelectedDependedLabelCollection = rows;
            else if (sender == DefaultDependedLabelsGrid)
                model.SelectedDefaultDependedLabelCollection = rows;
            else if (sender == MinDependedLabelsGrid)
                model.MinSelectedDependedLabelCollection = rows;
            else if (sender == MaxDependedLabelsGrid)
                model.MaxSelectedDependedLabelCollection = rows;
            else if (sender == ChildMappingsGrid)
                model.SelectedChaildParameterMappingCollection = rows;
            else if (sender == FormsGrid)
                model.SelectedFormCollection = rows;
            else if (sender == TransitionsGrid)
                model.SelectedTransitionCollection = rows;
            else if (sender == MappingsGrid)
                model.SelectedMappingCollection = rows;
        }

        /// <summary>
        /// The type chosen goes into the parameter's report short name or type ID as the type's ID. The box shows the
        /// value one way: a report's short name matches no type, and a two-way box would write its empty choice back.
        /// </summary>
        private void ParamType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ReporEditorViewModel model = DataContext as ReporEditorViewModel;
            IStandardCollectionItem type = ((ComboBox)sender).SelectedItem as IStandardCollectionItem;
            if (model != null && model.SelectedParameter != null && type != null && model.SelectedParameter.ParamReportShortNameOrTypeId != type.StringID)
                model.SelectedParameter.ParamReportShortNameOrTypeId = type.StringID;
        }
    }
}
