using QUARATOR.Activity.Core;
using QUARATOR.Card.DALDAVEL.Application.Activities;
using QUARATOR.Legal;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Model of the screen of a query to the global card assistance service: the query and the mode
    /// the activity opens it in
    /// </summary>
    public class RGCASQueryViewModel : RBaseEditablePhaseViewModel
    {
        public RGCASQueryViewModel(IActivity activity, ModeOfWork modeOfWork, RBaseGCASQuery gcasQuery)
            : base(activity)
        {
            ModeOfWork = modeOfWork;
            GcasQuery = gcasQuery;
        }

        /// <summary>
        /// Режим работы
        /// </summary>
        public ModeOfWork ModeOfWork { get; private set; }

        /// <summary>
        /// Запрос в ГЧС
        /// </summary>
        public RBaseGCASQuery GcasQuery { get; private set; }
    }
}
