using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Папка (type 604) that gathers the payment orders and registers being matched; a payroll
    /// register links to it under role 171.
    /// </summary>
    public class RClip : RBusinessObject
    {
        /// <summary>
        /// Name of the value function of the automatic folder for differences in commissions;
        /// set from the matching screen's settings.
        /// </summary>
        public static string DifferentSummComFunction { get; set; }

        /// <summary>
        /// Name of the value function of the automatic folder for differences in payment orders.
        /// </summary>
        public static string DifferentSummPlFunction { get; set; }

        public RClip()
        {
            TypeID = 604;
        }

        /// <summary>
        /// Loads an existing folder by its id.
        /// </summary>
        public RClip(decimal id) : this()
        {
            ID = id;
            New = false;
            Load();
        }

        private IObject m_Owner;

        /// <summary>
        /// The client (legal unit) whose payment orders and registers the folder gathers.
        /// </summary>
        public IObject Owner
        {
            get { return m_Owner; }
            set
            {
                m_Owner = value;
                NotifyPropertyChanged(() => Owner);
            }
        }

        public RClipStates RState
        {
            get { return (RClipStates)ApplicationStateID; }
        }

        /// <summary>
        /// Drops the cached blocking state, so the next IsBlocked read asks the server again.
        /// </summary>
        public void RefreshBlocked()
        {
            ResetIsBlocked();
        }
    }
}
