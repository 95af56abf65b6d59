using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of the rating indicator values of a correspondent account, with the calculate, save and cancel buttons
    /// </summary>
    public partial class ValueIndikatorOfRatingCorAccountView : RContentControl
    {
        public ValueIndikatorOfRatingCorAccountView()
        {
            InitializeComponent();
        }
    }
}
