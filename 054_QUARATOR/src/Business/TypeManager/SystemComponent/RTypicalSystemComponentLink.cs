/*
 * Represents a link from an owning typical system component to another component, stored as a
 * metadata record. It loads its ID, type, flags and state from a data record. On save it first
 * saves the linked component, then runs an insert or update service filled from the owner, the
 * linked component and its own fields; a delete service removes a link that was already stored.
 * Enabled and standard are bits in one flags value, and the link counts as deleted once it, its
 * owner or its target is deleted. It listens to the target's property changes so that the target's
 * deletion raises change notifications on this link too.
 */
using System;
using System.Data;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core;

using QUARATOR.Business.TypeManager.SystemComponent;
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    [RSavedClassProperty("P19NAME", "Name")]
    [RSavedProcedure("DUMMY")]
    internal class RTypicalSystemComponentLink :
                                        RMetadataObject,
                                        ITypicalSystemComponentLink
    {
        #region Variable declarations
        #region private

        /// <summary>
        /// Bitmask saved in the P19FLAG column; the bits are independent, so a link that is both
        /// standard and enabled holds 0x0003.
        /// </summary>
        [Flags]
        private enum RComponentLinkFlags : uint
        {
            NoBits = 0x0000,
            Standard = 0x0001,
            Enabled  = 0x0002
        }

        private RComponentLinkFlags m_nFlags;
        private int m_nStateID;

        /// <summary>
        /// The setter moves the PropertyChanged subscription whenever this reference changes.
        /// </summary>
        private ITypicalSystemComponent m_LinkedComponent = null;
        #endregion

        #region protected

        #endregion

        #region public

        #endregion
        #endregion

        #region Object constructors
        protected RTypicalSystemComponentLink(ITypicalSystemComponent owner)
            : base(owner)
        {

        }

        internal RTypicalSystemComponentLink(ITypicalSystemComponent owner, bool editMode)
            : base(owner, editMode)
        {
        }

        /// <summary>
        /// Assigns through the LinkedComponent property so the change handler gets attached, and
        /// copies the target's name to this link; a null target leaves Name as it was.
        /// </summary>
        internal RTypicalSystemComponentLink(ITypicalSystemComponent owner, ITypicalSystemComponent linkComponent, bool editMode)
            : base(owner, editMode)
        {
            LinkedComponent = linkComponent;
            if (linkComponent != null)
                Name = linkComponent.Name;
        }
        #endregion

        #region Object properties

        #region private

        #endregion

        #region protected
        protected override void Initialize()
        {
            base.Initialize();

            _IsLoad = true;
            // The Enabled bit starts set, and VirtLoad later overwrites all flags with the stored
            // value when a record is read.
            IsEnabled = true;
        }

        /// <summary>
        /// Deleted when the base says so, when the owner is deleted, or when a target exists and is
        /// deleted; a null target on its own does not count as deleted.
        /// </summary>
        protected override bool IsDeleted()
        {
            bool bRes = base.IsDeleted();

            if (!bRes)
                bRes = OwnedObject.Deleted;

            if (!bRes)
                bRes = LinkedComponent != null && LinkedComponent.Deleted;
            
            return bRes;
        }

        protected override bool IsStandardOwners
        {
            get
            { 
                return true;
            }
        }
        #endregion

        #region public
        #endregion
        #endregion

        #region Object properties.Set & Get methode

        #region private

        [RSavedProperty("P19FLAG")]
        private RComponentLinkFlags Flags
        {
            get
            {
                return m_nFlags;
            }

            set 
            {
                m_nFlags = value;
            }
        }

        [RSavedProperty("P19STAT")]
        internal int StateID
        {
            set
            {
                m_nStateID = value;

                NotifyPropertyChanged(() => StateID);
            }
            get { return m_nStateID; }
        }

        [RSavedProperty("P19MBID")]
        public decimal LinkedComponentID
        {
            get
            {
                // Zero is written to P19MBID when there is no target.
                return LinkedComponent == null ? 0 : LinkedComponent.ID;
            }
        }

        [RSavedProperty("P19MBST")]
        private decimal LinkedComponentTypeID
        {
            get
            {
                return LinkedComponent == null ? 0 : LinkedComponent.TypeID;
            }
        }
        #endregion

        #region protected
        #endregion

        #region public
        public bool IsEnabled
        {
            get
            {
                // Needs both the Enabled bit and a target that is present and not deleted; flags
                // 0x0002 with a deleted target give false.
                bool bRes = BitUtility.BitGet<RComponentLinkFlags>(Flags, RComponentLinkFlags.Enabled);
                if (bRes)
                    bRes = LinkedComponent != null && !LinkedComponent.Deleted;

                return bRes;
            }

            internal set
            {
                // Only the Enabled bit is set or cleared by value, so the Standard bit keeps its
                // state.
                Flags = BitUtility.SetFlag<RComponentLinkFlags>(Flags,
                                                                RComponentLinkFlags.Enabled,
                                                                value);

                NotifyPropertyChanged(() => IsEnabled);
            }
        }

        public bool IsGroup
        {
            get
            {
                return false;
            }
        }

        public bool IsStandard
        {
            get
            {
                return BitUtility.BitGet<RComponentLinkFlags>(Flags, RComponentLinkFlags.Standard);
            }

            internal set
            {
                Flags = BitUtility.SetFlag<RComponentLinkFlags>(Flags,
                                                                RComponentLinkFlags.Standard,
                                                                value);

                NotifyPropertyChanged(() => IsStandard);
            }
        }

        public ITypicalSystemComponent LinkedComponent
        {
            get
            {
                return m_LinkedComponent;
            }

            set
            {
                // Assigning the same reference does nothing; otherwise the old target is
                // unsubscribed first so it no longer raises notifications on this link.
                if (m_LinkedComponent != value)
                {
                    if (m_LinkedComponent != null)
                        m_LinkedComponent.PropertyChanged -= LinkedComponent_PropertyChanged;

                    m_LinkedComponent = value;
                    NotifyPropertyChanged(() => LinkedComponent);

                    if (m_LinkedComponent != null)
                        m_LinkedComponent.PropertyChanged += LinkedComponent_PropertyChanged;
                }
            }
        }

        void LinkedComponent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Property names are compared without regard to case; only deletion matters here
            // because both Deleted and IsEnabled on this link depend on the target's Deleted
            // state.
            if (String.Compare(e.PropertyName, "Deleted", true) == 0)
            {
                NotifyPropertyChanged(() => Deleted);
                NotifyPropertyChanged(() => IsEnabled);
            }
        }
        #endregion
        #endregion

        #region Object methodes

        #region private

        #endregion

        #region protected
        protected override void VirtLoad(IDataRecord reader)
        {
            SetID(Convert.ToDecimal(reader["P19OBID"]));
            SetTypeID(Convert.ToInt64(reader["P19OBTP"]));

            // The stored column is read as a 16-bit integer and cast through uint to the flags
            // type.
            Flags = (RComponentLinkFlags)(uint)Convert.ToInt16(reader["P19FLAG"]);

            StateID = Convert.ToInt32(reader["P19STAT"]);

            if (IsEditMode)
            {
                SavedPropColl.SetDinProp(this);
            }
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            // The target is saved before this link, so the ID and type read from it into the
            // service below reflect its saved state.
            if (LinkedComponent!=null)
                LinkedComponent.Save(provider);

            if (New || Changed)
            {
                RComponentLinkInsertService service = null;

                // The update service is assigned to a variable of the insert service type, so both
                // take the same fields and share one Execute call.
                if (New)
                    service = new RComponentLinkInsertService();
                else
                    service = new RComponentLinkUpdateService();

                service.ComponentLinkID = ID;
                service.OwnerID = OwnedObject.ID;
                service.OwnerTypeID = OwnedObject.TypeID;
                service.DestObjectID = LinkedComponentID;
                service.DestObjectTypeID = LinkedComponentTypeID;
                service.StateID = StateID;
                service.Name = Name;
                service.Flags = (Int32)Flags;
                service.TypeID = TypeID;

                service.Execute(provider);
                // After an insert the service holds the ID of the new record, which becomes this
                // object's ID.
                if (New)
                    SetID(service.ComponentLinkID);
            }
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            // A link that was never saved has no stored row, so deleting it runs no service.
            if (New == false)
            {
                RComponentLinkDeleteService service = new RComponentLinkDeleteService();
                service.ComponentLinkID = ID;
                service.Execute(provider);
            }
        }
        #endregion

        #region public
        #endregion
        #endregion
    }
}
