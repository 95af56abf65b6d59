using System.Windows;

namespace QUARATOR.Activity.TypeManager
{
    /// <summary>
    /// Dialog of a loaded phase that clashes with one in the database: the conflicts, the name and ID
    /// to save it under, and the add-new, overwrite and cancel buttons
    /// </summary>
    public partial class ConflictPhaseDialog : Window
    {
        public ConflictPhaseDialog()
        {
            InitializeComponent();
        }
    }
}
