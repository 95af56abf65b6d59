using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the creation of non-personal cards: range, count, design, dates, currency and departments
    /// </summary>
    public partial class NonpersonalCardCreateView : RContentControl
    {
        public NonpersonalCardCreateView()
        {
            InitializeComponent();
        }
    }
}
