using QUARATOR.View.Core;

namespace QUARATOR.Card.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the external analytic indicators: the external system, its state, the changed attributes and the answer
    /// </summary>
    public partial class RExternalAnaliticIndicatorActivityView : RContentControl
    {
        public RExternalAnaliticIndicatorActivityView()
        {
            InitializeComponent();
        }
    }
}
