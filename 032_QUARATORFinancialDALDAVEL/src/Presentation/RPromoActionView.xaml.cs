namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// View of a promo action: its comment.
    /// </summary>
    public partial class RPromoActionView
    {
        public RPromoActionView()
        {
            InitializeComponent();
        }
    }
}
