using System.Windows;

namespace QUARATOR.Activity.TypeManager
{
    /// <summary>
    /// Dialog of a condition tree that clashes with one in the database: the name and ID to save it
    /// under, the repeat flag, and the add-new, overwrite and cancel buttons
    /// </summary>
    public partial class ConflictConditionTreeDialog : Window
    {
        public ConflictConditionTreeDialog()
        {
            InitializeComponent();
        }
    }
}
