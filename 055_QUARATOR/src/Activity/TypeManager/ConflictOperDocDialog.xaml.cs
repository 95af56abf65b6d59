using System.Windows;

namespace QUARATOR.Activity.TypeManager
{
    /// <summary>
    /// Dialog of a loaded operation document that clashes with one in the database: the name and ID
    /// to save it under, and the add-new, overwrite and cancel buttons
    /// </summary>
    public partial class ConflictOperDocDialog : Window
    {
        public ConflictOperDocDialog()
        {
            InitializeComponent();
        }
    }
}
