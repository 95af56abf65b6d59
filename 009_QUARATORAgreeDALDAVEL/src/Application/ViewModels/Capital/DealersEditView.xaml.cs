using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels.Capital
{
    /// <summary>
    /// View of the dealers of an agreement
    /// </summary>
    public partial class DealersEditView : RContentControl
    {
        public DealersEditView()
        {
            InitializeComponent();
        }
    }
}
