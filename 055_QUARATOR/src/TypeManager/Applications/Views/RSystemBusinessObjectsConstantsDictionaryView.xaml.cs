using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.Applications.Views
{
    /// <summary>
    /// View of the dictionary of the system business objects' constants: the dictionaries and the constants of the one chosen
    /// </summary>
    public partial class RSystemBusinessObjectsConstantsDictionaryView : RContentControl
    {
        public RSystemBusinessObjectsConstantsDictionaryView()
        {
            InitializeComponent();
        }
    }
}
