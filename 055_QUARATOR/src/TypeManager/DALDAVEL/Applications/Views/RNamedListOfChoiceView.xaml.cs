using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of the named list of choice form: the list's and the branch's names, the branch
    /// condition, the tree with its edit buttons, and the test, save, delete and exit buttons
    /// </summary>
    public partial class RNamedListOfChoiceView : RContentControl
    {
        public RNamedListOfChoiceView()
        {
            InitializeComponent();
        }
    }
}
