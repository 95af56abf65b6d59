using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The stop-list of the stop-list editing step: a new one in insert mode, otherwise the one of
    /// the step's ID; saved when the step is confirmed, or deleted in delete mode.
    /// </summary>
    public class StoplistEditViewModel : RBaseEditablePhaseViewModel
    {
        private readonly StoplistEditActivity m_Activity;
        private IStoplist m_Stoplist;

        public StoplistEditViewModel(StoplistEditActivity activity)
            : base(activity)
        {
            m_Activity = activity;
            EditMode = activity.WorkingMode;
            UseStandardUserConfirmFramework = EditMode != ViewModelEditMode.ViewObject;
        }

        /// <summary>
        /// Редактируемый стоп-лист
        /// </summary>
        public IStoplist Stoplist
        {
            get
            {
                if (m_Stoplist == null)
                {
                    m_Stoplist = EditMode == ViewModelEditMode.Insert
                        ? new RStoplist { New = true }
                        : RBusinessObjectFactory.Current.GetObject<IStoplist>(m_Activity.StoplistId.Value);
                }
                return m_Stoplist;
            }
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            RObject stoplist = (RObject)Stoplist;
            if (EditMode == ViewModelEditMode.DeleteObject)
            {
                stoplist.Delete(provider);
            }
            else
            {
                stoplist.Save(provider);
                if (m_Activity.StoplistIdProperty != null)
                    m_Activity.StoplistId = stoplist.ID;
            }
        }
    }
}
