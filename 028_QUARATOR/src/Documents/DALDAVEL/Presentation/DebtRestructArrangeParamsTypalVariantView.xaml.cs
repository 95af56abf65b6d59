using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// View of a typical variant of the debt restructuring arrangement's parameters
    /// </summary>
    public partial class DebtRestructArrangeParamsTypalVariantView : RContentControl
    {
        public DebtRestructArrangeParamsTypalVariantView()
        {
            InitializeComponent();
        }
    }
}
