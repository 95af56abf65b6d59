using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of the standard configuration parameters of a constant type: the type's name, its values, and the clear and close buttons
    /// </summary>
    public partial class StandartConfigParametersView : RContentControl
    {
        public StandartConfigParametersView()
        {
            InitializeComponent();
        }
    }
}
