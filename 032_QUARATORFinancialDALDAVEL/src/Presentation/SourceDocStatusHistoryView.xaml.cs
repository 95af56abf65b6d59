namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// View of a source document's status history: the report's content.
    /// </summary>
    public partial class SourceDocStatusHistoryView
    {
        public SourceDocStatusHistoryView()
        {
            InitializeComponent();
        }
    }
}
