using QUARATOR.Activity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Core.Objects;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications
{
    /// <summary>
    /// View model of the protocol record form: the process-log record that the activity's
    /// IdProtocolRecord names, shown read only
    /// </summary>
    public class ProtocolRecordViewModel : RBaseEditablePhaseViewModel
    {
        public ProtocolRecordViewModel(IActivity activity)
            : base(activity)
        {
            ProtocolRecord = RBusinessObjectFactory.Current.GetObject<RProtocolRecord>(((ProtocolRecordActivity)activity).IdProtocolRecord.Value.Value);
        }

        /// <summary>
        /// Запись протокола
        /// </summary>
        public RProtocolRecord ProtocolRecord { get; private set; }
    }
}
