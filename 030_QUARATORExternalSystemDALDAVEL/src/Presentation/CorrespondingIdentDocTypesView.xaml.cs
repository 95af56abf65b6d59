using QUARATOR.View.Core;

namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the bank document types that correspond to an external document type.
    /// </summary>
    public partial class CorrespondingIdentDocTypesView : RContentControl
    {
        public CorrespondingIdentDocTypesView()
        {
            InitializeComponent();
        }
    }
}
