using System.Windows;

namespace QUARATOR.Activity.TypeManager
{
    /// <summary>
    /// Dialog of a loaded operation that clashes with one in the database: the conflicts, the name, ID
    /// and system name to save it under, and the add-new, overwrite and cancel buttons
    /// </summary>
    public partial class ConflictOperationDialog : Window
    {
        public ConflictOperationDialog()
        {
            InitializeComponent();
        }
    }
}
