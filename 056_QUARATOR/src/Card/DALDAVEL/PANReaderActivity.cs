/*
 * Supplies the base editable visual activity with a new PANReaderView and a PANReaderViewModel
 * built around this activity, and holds a settable CardNumber string.
 */
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL
{
    public class PANReaderActivity
        : RBaseEditableVisualActivity
    {
        #region Init
        protected override IView OnGetView()
        {
            return new PANReaderView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new PANReaderViewModel(this);
        }
        #endregion

        public string CardNumber { get; set; }
    }
}
