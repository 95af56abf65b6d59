namespace QUARATOR.Financial.DALDAVEL.TypicalOperationDocument
{
    /// <summary>
    /// View of the load of an accounting scheme from a file: the file, what to load and the load's error.
    /// </summary>
    public partial class LoadFinansialShemaView
    {
        public LoadFinansialShemaView()
        {
            InitializeComponent();
        }
    }
}
