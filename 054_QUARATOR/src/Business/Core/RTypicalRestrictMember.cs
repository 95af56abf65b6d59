/*
 * Represents one member of a typical restriction owned by an RTypicalRestrict: it loads its type
 * ID and serialized selector text from a data record, validates them, and saves or deletes itself
 * through the member services. The text is kept as loaded until an RTypicalRestrictObjectSelector
 * is created on demand; after that, in edit mode, the selector produces the text that is saved.
 * Mapping validation runs before saving, and the insert path adopts the generated ID through
 * SetID.
 */
using System;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.Cache;
using QUARATOR.Business.Core.Internal;
using System.Collections.Generic;

namespace QUARATOR.Business.Core
{
    internal class RTypicalRestrictMember : ROwnedObject, ITypicalRestrictMember
    {
        private long m_nMemberTypeID;
        /// <summary>
        /// Serialized selector text as loaded; it is never null, because a database null becomes an
        /// empty string.
        /// </summary>
        private string m_sMemberDefineObjectCollection;
        /// <summary>
        /// Created lazily by GetTypicalRestrictObjectSelector and null until first requested.
        /// </summary>
        private RTypicalRestrictObjectSelector m_ObjectSelector;

        public RTypicalRestrictMember(RTypicalRestrict typicalRestrict, bool editMode)
            : base(typicalRestrict, editMode)
        {
            m_nMemberTypeID = 0;

            m_sMemberDefineObjectCollection = string.Empty;
        }

        protected override void VirtLoad(IDataRecord reader)
        {
            // C06OBID, C06OWST and C06MDOC supply the ID, member type and selector text; C06MDOC
            // may be database null, so nvl handles it before conversion.
            ID = Convert.ToDecimal(reader["C06OBID"]);

            MemberTypeID = Convert.ToInt64(reader["C06OWST"]);
            MemberDefineObjectCollection = Convert.ToString(RParamConverter.nvl(reader["C06MDOC"], typeof(string)));

            // Runs only in edit mode, after every field is set, so SetDinProp receives the loaded
            // values.
            if (this.IsEditMode)
            {
                SavedPropColl.SetDinProp(this);
            }
        }

        #region ITypicalRestrictMember Members

        /// <remarks/>
        [RSavedProperty("C06OWST")]
        public long MemberTypeID 
        {
            get { return m_nMemberTypeID; }
            private set { m_nMemberTypeID = value; }
        }

        [QUARATOR.Core.Metadata.Reflection.RValidateProperty]
        public IObject MemberTypeObject 
        {
            get
            {
                IObject retVal = null;

                // Zero means no type is set, so no metadata lookup is made and null is returned.
                if (MemberTypeID != 0)
                {
                    retVal = REnvironment.Current.SystemPreferences.MetadataManager
                        .GetBusinessMetadataType(MemberTypeID);
                }

                return retVal;
            }
            set
            {
                long memberTypeID = 0;

                // A non-null value must implement IBDObjectReference or the cast throws; null
                // stores zero, which the getter maps back to null.
                if (value != null)
                {
                    memberTypeID = Convert.ToInt64(((IBDObjectReference)value).ID);
                }

                MemberTypeID = memberTypeID;

                RaisePropertyChanged(() => MemberTypeObject);
            }
        }

        protected override bool IsNew()
        {
            // A member also reports itself new while its owner is new.
            return base.IsNew() ||
                (OwnedObject != null && OwnedObject.New);
        }

        [RSavedProperty("C06MDOC")]
        public string MemberDefineObjectCollection 
        {
            get
            {
                string retVal = m_sMemberDefineObjectCollection;

                // An existing selector takes precedence in edit mode, so its edits reach the saved
                // text without being copied into the field.
                if (IsEditMode && m_ObjectSelector != null)
                {
                    retVal = m_ObjectSelector.GetSerialized();
                }

                return retVal;
            }

            private set 
            {
                m_sMemberDefineObjectCollection = value;
            }
        }

        private ITypicalRestrictObjectSelector GetTypicalRestrictObjectSelector()
        {
            // Double-checked creation: the unlocked read skips the lock once a selector exists,
            // and the second read under SyncObject stops two threads from each building one.
            RTypicalRestrictObjectSelector objectSelector = m_ObjectSelector;

            if (objectSelector == null)
            {
                var memberDefineObjectCollection = MemberDefineObjectCollection;

                // Outside edit mode, blank text yields no selector and the method returns null; in
                // edit mode an empty selector is built so a definition can be entered.
                if (!string.IsNullOrWhiteSpace(memberDefineObjectCollection) ||
                    IsEditMode)
                {
                    lock (SyncObject)
                    {
                        objectSelector = m_ObjectSelector;

                        if (objectSelector == null)
                        {
                            objectSelector = new RTypicalRestrictObjectSelector(this, memberDefineObjectCollection);

                            m_ObjectSelector = objectSelector;
                        }
                    }
                }
            }

            return objectSelector;
        }
        
        public ITypicalRestrictObjectSelector TypicalRestrictObjectSelector
        {
            get
            {
                return GetTypicalRestrictObjectSelector();
            }
        }

        #endregion

        #region ISaveable Members

        protected override void VirtDelete(IRSaveProvider provider)
        {
            // Deletion needs only the member's own ID.
            RTypicalRestrictMemberDeleteService svc = new RTypicalRestrictMemberDeleteService()
            {
                RestrictMemberID = this.ID
            };

            svc.Execute(provider);
        }

        #endregion

        #region IValidatableObject Members

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);

            // Names are compared case-insensitively; a null or non-IObject value yields null from
            // the as-cast and adds the error.
            if (String.Compare(propName, GetPropertyName(() => MemberTypeObject), true) == 0)
            {
                IObject memberTypeObject = propValue as IObject;

                if (memberTypeObject == null)
                {
                    errors.Add(new RError(
                        RError.TEXT,
                        "Не задан тип участника типового ограничения"));
                }
            }

            return errors;
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection errors = base.VirtValidateBeforeSaving(provider);

            // Only a selector that has been created can hold edits, and mappings flagged Deleted
            // are not validated, matching how GetSerialized skips them.
            if (IsEditMode && m_ObjectSelector != null)
            {
                foreach (RTypicalRestrictObjectSelectorMapping mapping in m_ObjectSelector.Mappings)
                {
                    if (!mapping.Deleted)
                    {
                        errors.AddRange(mapping.Validate(provider));
                    }
                }
            }

            return errors;
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            if (New || Changed)
            {
                // The update service derives from the insert service, so one variable holds either
                // and both share the parameter filling below.
                RTypicalRestrictMemberInsertService svc = null;

                if (New)
                {
                    svc = new RTypicalRestrictMemberInsertService();
                }
                else
                {
                    svc = new RTypicalRestrictMemberUpdateService();
                }

                svc.RestrictMemberID = this.ID;
                svc.RestrictID = OwnedObjectID;
                svc.MemberTypeID = MemberTypeID;
                // Reading MemberDefineObjectCollection here serializes the current selector state
                // in edit mode.
                svc.ObjectFindMethod = MemberDefineObjectCollection;

                svc.Execute(provider);

                // RestrictMemberID is InputOutput, so after the insert it holds the ID the routine
                // returned, which becomes this object's ID.
                if (New)
                {
                    SetID(svc.RestrictMemberID);
                }
            }
        }

        #endregion
    }
}
