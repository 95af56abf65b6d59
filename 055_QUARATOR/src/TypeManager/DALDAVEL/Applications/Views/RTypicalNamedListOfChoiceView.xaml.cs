using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of the typical named list of choice form: its title, the OK and close buttons
    /// </summary>
    public partial class RTypicalNamedListOfChoiceView : RContentControl
    {
        public RTypicalNamedListOfChoiceView()
        {
            InitializeComponent();
        }
    }
}
