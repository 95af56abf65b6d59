/*
 * Represents a payroll register with TypeID 206, a default currency, a lazily resolved owner legal
 * unit, and a clip found among its object links by member type 604 and role 171. Setting RState
 * changes the application state and forces NeedToSave to report true.
 */
#region using
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Legal;
using QUARATOR.Business.Document;
using QUARATOR.Business.TypeManager;

#endregion

namespace QUARATOR.Business
{
    public class RPayRoll : RBaseRegisterOfSourceDocument
    {
        #region CurrencyID

        protected override decimal CurrencyID
        {
            get
            {
                // A zero currency is replaced by 810 on first read and written into base, so later
                // reads and saves see 810.
                if (base.CurrencyID == 0)
                    base.CurrencyID = 810;
                return base.CurrencyID;
            }
            set { base.CurrencyID = value; }
        }
        #endregion

        #region Owner

        private RLegalUnit _owner;
        public RLegalUnit Owner
        {
            get
            {
                // The owner is fetched once CMPC is positive and then cached. While CMPC is null
                // or non-positive, every read returns null.
                if (_owner == null && CMPC != null && CMPC > 0)
                    _owner = RBusinessObjectFactory.Current.GetObject<RLegalUnit>((decimal)CMPC);

                return _owner;
            }
        }

        #endregion

        #region Ctors
        public RPayRoll()
        {
            TypeID = 206;
        }
        #endregion

        #region Clip

        private RClip _clip;
        public RClip Clip
        {
            get
            {
                if (_clip == null)
                {
                    // The loop has no break, so if several live links match, the last one becomes
                    // the clip. A null result is not cached, so the next read scans again.
                    foreach(RObjectLink link in ObjectLinkCollection)
                    {
                        if (link.Deleted != true && link.Member.TypeID == 604 && link.MemberTypicalRole.ID == 171)
                            _clip = link.Member as RClip;
                    }
                }
                return _clip;
            }
        }

        internal void RemoveClip()
        {
            foreach (RObjectLink link in ObjectLinkCollection)
            {
                // Matching links are marked deleted whether or not they already were. Clearing
                // _clip makes Clip rescan, and that scan skips the now-deleted links.
                if (link.Member.TypeID == 604 && link.MemberTypicalRole.ID == 171)
                    link.Deleted = true;
            }
            _clip = null;
        }

        #endregion

        #region props

        public ReestrStates RState
        {
            get { return (ReestrStates)ApplicationStateID; }
            set
            {
                // The state object is looked up in metadata by the enum's integer value. The save
                // flag is then set, so NeedToSave reports true regardless of base.NeedToSave.
                State = MetadataObject.ApplicationStates.FindByApplicationStateID((int)value);
                SetNeedToSave();
                RaisePropertyChanged(() => State);
            }
        }

        #endregion

        #region NeedToSave

        private bool _save;

        private void SetNeedToSave()
        {
            _save = true;
        }

        public override bool NeedToSave
        {
            get
            {
                if (_save)
                    return true;
                return base.NeedToSave;
            }
        }
        #endregion
    }
}
