using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations
{
    /// <summary>
    /// View of the options of an agreement made by the constructor: the product, the client and the option string
    /// </summary>
    public partial class RSetUpAgreeOptionsView : RContentControl
    {
        public RSetUpAgreeOptionsView()
        {
            InitializeComponent();
        }
    }
}
