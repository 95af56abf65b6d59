/*
 * Describes a typical link type, loaded by ID through the business object factory, with its name,
 * access and edit tag IDs, flag bits and structure ID, each read through CheckLoad. Its roles and
 * members are loaded on first access, and the link-creation methods search those members for a
 * type pair that matches two objects, then build an RObjectLink that carries the member's roles.
 * Saving writes the link row only when its own fields changed, then cascades deletion, removes
 * deleted roles and members and saves the rest; NeedToSave also reports pending changes in
 * children. Reference listing and recovery walk the members whose state is not stStateNull to
 * collect or remap report short names and operation IDs.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Common;
using System.Xml.Serialization;
using QUARATOR.Collection;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.DocBase;
using System.Collections;
using QUARATOR.Business.TypeManager.Internal.Service;
using QUARATOR.Core.Security;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.TInformation;
using QUARATOR.Business.Manual;

using TypicalLinkMember = QUARATOR.Business.TypeManager.ITypicalLinkMember;
using LinkRole = QUARATOR.Business.TypeManager.ITypicalLinkRole;
using TypicalLsnk = QUARATOR.Business.TypeManager.RTypicalLink;




namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Name and ID map to the columns and parameters named here, and ID is passed as an input
    /// parameter to the load procedure.
    /// </summary>
    [RSavedClassProperty("c01name", "p_sName", "Name")]
    [RSavedClassProperty("LTYP", "p_nLTYP", "ID", LoadOraType = DbParameterType.TypicalObject, LoadDirection = System.Data.ParameterDirection.Input)]
    [RLoadProcedure("OBJECT_LINK.Get_TypicalLink")]
    [RBusinessFactoryCacheable(KeepForever=true)]
    public class RTypicalLink : RTypicalObject, ITypicalLink
    {
        #region поля
        /// <summary>
        /// These are bit values stored in the Flags column; only the Visible bit is read or written
        /// in this class.
        /// </summary>
        [Flags]
        private enum TypicalLinkFlags : uint
        {
            NoBits = 0,
            Visible = 1,
            AllBits = 0xFFFFFFFF
        }

        /// <summary>
        /// Consulted only while the link is new or still has ID 0; after that IsStandart is derived
        /// from the ID.
        /// </summary>
        private bool? _isStandart;

        private int? _accessTagId;
        private int? m_Flags;
        private int? _editTagId;
        #endregion

        #region свойства

        public bool IsStandart
        {
            get
            {
                // A saved link is standard when its ID is below 10000, so ID 512 gives true and ID
                // 10234 gives false; a new or zero-ID link returns the stored value, where null
                // counts as false.
                if (this.New || this.ID == 0)
                {
                    return _isStandart == true;
                }
                else
                {
                    return (this.ID < 10000);
                }
            }
            set
            {
                _isStandart = value;
            }
        }

        [XmlIgnore]
        public bool HasRight
        {
            get
            {
                // Checks the current user's right on the access tag in the tags user collection.
                return RightsHelper.IsHasRightOnTag(RUserCollectionTypes.id311_Tags, AccessTagID);
            }
        }
        /// <summary>
        /// Редактировать связь можно, если есть право доступа к ней и право на редактирование.
        /// </summary>
        [XmlIgnore]
        public bool HasRightOnEdit
        {
            get
            {
                // Both tags must grant a right: an edit right without the access right still gives
                // false.
                return HasRight &&
                        RightsHelper.IsHasRightOnTag(RUserCollectionTypes.id311_Tags, EditTagID);
            }
        }

        [RSavedProperty("c01tago", "p_nTAGO")]
        internal int? AccessTagID
        {
            get
            {
                // CheckLoad runs first so a lazily loaded link has its saved tag ID before it is
                // returned.
                CheckLoad();
                return _accessTagId;
            }
            set
            {
                _accessTagId = value;
                // Notifies AccessTag rather than the ID, so bindings on the resolved tag item
                // refresh when the raw ID changes.
                NotifyPropertyChanged(() => AccessTag);
            }
        }
        public IStandardCollectionItem AccessTag
        {
            get
            {
                IStandardCollectionItem accessTag = null;

                // A null ID gives a null tag; otherwise the item is looked up by ID in the tags
                // user collection.
                if (AccessTagID != null)
                {
                    accessTag = ((IStandardCollection)RUserCollectionPull.GetUserCollection(QUARATOR.Collection.RUserCollectionTypes.id311_Tags)).
                                       FindByID(Convert.ToInt32(AccessTagID.Value));
                }

                return accessTag;
            }
            set
            {
                if (value != null)
                {
                    // Only the item's ID is stored, and the ID setter raises the change
                    // notification.
                    AccessTagID = value.ID;
                }
                else
                {
                    AccessTagID = null;
                }
                NotifyPropertyChanged(() => AccessTag);
            }
        }

        [RSavedProperty("C01FLAG", "p_nFLAG")]
        internal int? Flags
        {
            get
            {
                CheckLoad();
                return m_Flags;
            }
            set
            {
                m_Flags = value;
            }
        }

        /// <summary>
        ///  Показывать или нет эту связь типов при поиске для перехода по ней.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                // Null flags count as 0, so a link is not visible until the bit is set; for
                // example Flags 3 has bit 1 set and gives true.
                return BitUtility.BitGet((TypicalLinkFlags)this.Flags.GetValueOrDefault(),  TypicalLinkFlags.Visible);
            }
            set
            {                
                // SetFlag changes only the Visible bit and keeps the others, so Flags 2 with value
                // true becomes 3 and Flags 3 with value false becomes 2.
                this.Flags = (int)BitUtility.SetFlag((TypicalLinkFlags)this.Flags.GetValueOrDefault(), TypicalLinkFlags.Visible, value);
                NotifyPropertyChanged(() => IsVisible);
            }
        }

        [RSavedProperty("c01tage", "p_nTAGE")]
        internal int? EditTagID
        {
            get
            {
                CheckLoad();
                return _editTagId;
            }
            set
            {
                _editTagId = value;
            }
        }
        public IStandardCollectionItem EditTag
        {
            get
            {
                IStandardCollectionItem editTag = null;

                // Same lookup as AccessTag, but against EditTagID.
                if (EditTagID != null)
                {
                    editTag = ((IStandardCollection)RUserCollectionPull.GetUserCollection(RUserCollectionTypes.id311_Tags)).
                                    FindByID(Convert.ToInt32(EditTagID.Value));

                }

                return editTag;
            }
            set
            {
                if (value != null)
                {
                    EditTagID = value.ID;
                }
                else
                {
                    EditTagID = null;
                }
                // The EditTagID setter raises no notification, so this setter raises it itself.
                NotifyPropertyChanged(() => EditTag);
            }
        }


        [RSavedProperty("C01XMLS", "p_nStructID")]
        public long StructID
        {
            get
            {
                CheckLoad();
                return this._structID;
            }
            set
            {
                this._structID = value;
            }
        }

        private long _structID;
        #endregion

        #region Фабрика

        /// <summary>
        /// Converts the enum value to its numeric ID and uses the decimal overload.
        /// </summary>
        public static ITypicalLink GetTypicalLink(StandardTypicalLink typicalLinkID)
        {
            return GetTypicalLink((decimal)typicalLinkID);
        }

        public static ITypicalLink GetTypicalLink(decimal typicalLinkID)
        {
            ITypicalLink result = null;
            // The object comes from the factory, and the as cast yields null if the result is not
            // an ITypicalLink.
            result = (RBusinessObjectFactory.Current.GetObject(typicalLinkID, typeof(RTypicalLink))) as  ITypicalLink;
            return result;
        }
        #endregion


        public RTypicalLink() { }

        public RTypicalLink(decimal typicalLinkID) { ID = typicalLinkID; }

        protected override void Initialize()
        {
            base.Initialize();
            // The type ID is set after base initialization.
            SetTypeID(RObjectStandardTypes.otTypicalLink);
        }



        private RTypicalLinkRoleCollection _objRoleCollection;
        [LoadedCollection]
        public ITypicalLinkRoleCollection RoleCollection
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the collection
                // exists, and the inner check stops a second thread from building it again.
                if (_objRoleCollection == null)
                {
                    lock (SyncObject)
                    {
                        if (_objRoleCollection == null)
                        {
                            RTypicalLinkRoleCollection roleCollection = new RTypicalLinkRoleCollection(this);

                            // A new link has no saved roles, so its collection starts empty.
                            if (!New)
                                roleCollection.Load();
                            // The field is assigned only after Load, so other threads never see a
                            // half-loaded collection.
                            _objRoleCollection = roleCollection;
                        }
                    }
                }
                return _objRoleCollection;
            }
        }


        private RTypicalLinkMemberCollection _objMemberCollection;
        [LoadedCollection]
        public ITypicalLinkMemberCollection MemberCollection
        {
            get
            {
                if (_objMemberCollection == null)
                {
                    lock (SyncObject)
                    {
                        if (_objMemberCollection == null)
                        {
                            RTypicalLinkMemberCollection memberCollection = new RTypicalLinkMemberCollection(this);

                            // As with roles, only a saved link loads its members.
                            if (!New)
                                memberCollection.Load();
                            _objMemberCollection = memberCollection;
                        }
                    }
                }
                return _objMemberCollection;
            }
        }


        /// <summary>
        /// An object ID of 0 means a new object of the given type is created and marked New; any
        /// other ID loads the existing object. EMID is loaded as the user, and STAT is cast to a
        /// member state.
        /// </summary>
        public IObjectLink GetLink(Int64 objectType1, decimal idObject1, Int64 оbjectType2, decimal idObject2,
                                    DateTime? DBEG, DateTime? DEND, decimal EMID, string COMM, int STAT)
        {
            IObjectLink linkPrimary = null;

            IObject primaryObject;
            IObject secondaryObject;

            if (idObject1 != 0)
            {
                primaryObject = RBusinessObjectFactory.Current.GetObject(idObject1, objectType1);                
            }
            else
            {
                primaryObject = RBusinessObjectFactory.Current.CreateObject(objectType1);
                primaryObject.New = true;
            }

            if (idObject2 != 0)
            {
                secondaryObject = RBusinessObjectFactory.Current.GetObject(idObject2, оbjectType2);
            }
            else
            {
                secondaryObject = RBusinessObjectFactory.Current.CreateObject(оbjectType2);
                secondaryObject.New = true;
            }

            // user is null when the loaded object is not an IUser.
            IUser user = RBusinessObjectFactory.Current.GetObject(EMID, typeof(IUser)) as IUser;

            linkPrimary = GetLink(primaryObject, secondaryObject, DBEG, DEND, user, COMM, (RTypicalLinkMemberState)STAT);
            return linkPrimary;
        }

        public IObjectLink GetLink(IObject firstObject, IObject secondObject, RTypicalLinkMemberState linkState)
        {
            return GetLink(firstObject, secondObject, null, null, REnvironment.Current.User, "Автогенерация", RTypicalLinkMemberState.stState_1);
        }

        public IObjectLink GetLink(IObject firstObject, IObject secondObject, DateTime? DBEG, DateTime? DEND,
                                    IUser user, string COMM, RTypicalLinkMemberState linkState)
        {
            // A null result means no member fits the two object types, and that case becomes an
            // exception naming both type IDs.
            IObjectLink linkPrimary = TryCreateLink(firstObject, secondObject, DBEG, DEND, user, COMM, linkState);
            if (linkPrimary == null)
            {
                throw new Exception(string.Format("Не правильно заданы типы обьектов для создания связи {0} или {1}", firstObject.TypeID, secondObject.TypeID));
            }
            else
            {
                return linkPrimary;
            }
        }

        public IObjectLink TryCreateLink(IObject firstObject, IObject secondObject,
                                            string comment)
        {
            // The link starts at the current operation date, has no end date, and is made by the
            // current user in state stState_1.
            return TryCreateLink(firstObject, secondObject, REnvironment.Current.OperDate, null, REnvironment.Current.User, comment, RTypicalLinkMemberState.stState_1);
        }

        public IObjectLink TryCreateLink(IObject firstObject, IObject secondObject,
                                            DateTime? DBEG, DateTime? DEND,
                                            IUser user, string comment, RTypicalLinkMemberState linkState)
        {
            // Members are checked in collection order, and for each one the direct order (first
            // object matches the primary type) is tried before the reversed order.
            RObjectLink result = null;
              
            //ищем правильную роль элемента МЕМБЕРА 
            foreach (TypicalLinkMember member in this.MemberCollection)
            {
            //ищем связь объектов по типу и выставляем им роль, выставляем роль в мембере
                if (member.PrimaryMemberType.ID == firstObject.TypeID
                    && member.SecondaryMemberType.ID == secondObject.TypeID)
                {
                    result = new RObjectLink();
                    result.Create(member, firstObject, member.PrimaryMemberRole, secondObject, member.SecondaryMemberRole, DBEG, DEND, user, comment, linkState);
                }
                else
                    if (member.PrimaryMemberType.ID == secondObject.TypeID
                        && member.SecondaryMemberType.ID == firstObject.TypeID)
                    {
                        result = new RObjectLink();
                        // In the reversed match the objects keep their positions, but each one
                        // gets the role that belongs to its own type.
                        result.Create(member, firstObject, member.SecondaryMemberRole, secondObject, member.PrimaryMemberRole, DBEG, DEND, user, comment, linkState);
                    }

                // Stops at the first match, so later members that fit the same type pair are
                // ignored.
                if (result != null) break;
            }
            // Null when no member matches both types in either order.
            return result;
        }

        public IObjectLink GetLink(IObject firstObject, IObject secondObject, 
                                   DateTime? DBEG, DateTime? DEND, 
                                   IUser user, string COMM, ITypicalLinkMember SecondMember)
        {
            // Only the member whose ID equals SecondMember's ID is considered, and the new link's
            // state is taken from SecondMember.
            RObjectLink linkPrimary = null;               
               foreach (RTypicalLinkMember linkmemberult in this.MemberCollection)
                {
                    if (SecondMember.ID == linkmemberult.ID)
                    {
                       if (linkmemberult.PrimaryMemberType.ID == firstObject.TypeID
                        && linkmemberult.SecondaryMemberType.ID == secondObject.TypeID)
                       {
                           linkPrimary = new RObjectLink();
                           linkPrimary.Create(linkmemberult, firstObject, linkmemberult.PrimaryMemberRole, secondObject, linkmemberult.SecondaryMemberRole, 
                                               DBEG, DEND, user, COMM, SecondMember.State); 
                       }
                        else
                            if (linkmemberult.PrimaryMemberType.ID == secondObject.TypeID
                             && linkmemberult.SecondaryMemberType.ID == firstObject.TypeID)
                            {
                                 linkPrimary = new RObjectLink();
                                 // In the reversed match the objects are swapped so they follow
                                 // the member's primary and secondary order.
                                 linkPrimary.Create(linkmemberult, secondObject, linkmemberult.PrimaryMemberRole, firstObject, linkmemberult.SecondaryMemberRole,
                                                    DBEG, DEND, user, COMM, SecondMember.State);

                            }
                        if (linkPrimary != null) break;
                    }
                }

                // Throws when no member has that ID or when its types fit neither order.
                if (linkPrimary == null)
                {
                    throw new Exception(string.Format("Не правильно заданы типы обьектов для создания связи {0} или {1}", firstObject.TypeID, secondObject.TypeID));
                }
                else
                    return linkPrimary;        
        }


        protected override void VirtDelete(IRSaveProvider provider)
        {
            // Deletion is a save with Deleted set, and VirtSave then cascades it to roles and
            // members.
            this.Deleted = true;
            VirtSave(provider);
        }

        public override bool NeedToSave
        {
            get
            {
                // Checks the link's own changes first, then its members, then its roles, and stops
                // at the first change it finds. Reading the collections here loads them if they
                // are not loaded yet.
                bool result = base.NeedToSave;

                if (result == false)
                {
                    foreach (TypicalLinkMember objMember in MemberCollection)
                    {
                        if (objMember.NeedToSave)
                        {
                            result = objMember.NeedToSave;
                            break;
                        }
                    }
                }

                if (result == false)
                {
                    foreach (LinkRole objLinkRole in RoleCollection)
                    {
                        if (objLinkRole.NeedToSave)
                        {
                            result = true;
                            break;
                        }
                    }
                }


                return result;
            }
        }


        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The link row is written only for its own changes. The adapter's ID is copied back so
            // a new link has its ID before its children are saved.
            if (base.NeedToSave)
            {
                SaveRTypicalLinkAdapter adapter = new SaveRTypicalLinkAdapter(this);
                adapter.Execute(pConnection);
                this.ID = adapter.ID;
            }

            // Deleting the link marks every role and member deleted so the steps below remove
            // them.
            if (Deleted)
            {
                foreach (LinkRole objRole in RoleCollection)
                {
                    objRole.Deleted = true;
                }
                foreach (TypicalLinkMember member in this.MemberCollection)
                {
                    member.Deleted = true;
                }
            }

            foreach (TypicalLinkMember member in this.MemberCollection)
            {
                if(!member.Deleted)
                {
                var el = member.PrimaryMemberRole;
                var element = member.SecondaryMemberRole;
                }
            }

            // Deleted roles are removed first, then each remaining role is pointed at this
            // instance so it saves with this link's current, possibly new, ID.
            ObjectHelper.DeleteAndRemoveDeleted<LinkRole>(pConnection, RoleCollection as RTypicalLinkRoleCollection);
            foreach (LinkRole objRole in RoleCollection)
            {
                (objRole as RTypicalLinkRole).TypicalLink = this;
                objRole.Save(pConnection);
            }

            // Members are handled the same way after the roles.
            ObjectHelper.DeleteAndRemoveDeleted<ITypicalLinkMember>(pConnection, MemberCollection as RTypicalLinkMemberCollection);
            foreach (TypicalLinkMember member in this.MemberCollection)
            {
                member.Save(pConnection);
            }
        }


        //ссылки на типовую связь
        public override IList<IBDObjectReference> GetReferencesOnUsedObjects()
        {
            // Each member whose state is not stStateNull contributes itself, its report short
            // names and its operation IDs, the last typed as operations. Every role is added
            // regardless of state.
            List<IBDObjectReference> list = new List<IBDObjectReference>();

            foreach (TypicalLinkMember member in MemberCollection)
            {
                if (member.State != RTypicalLinkMemberState.stStateNull)
                {
                    RTypicalLinkMember memberImpl = (member as RTypicalLinkMember);
                    list.Add(memberImpl);

                    if (!string.IsNullOrEmpty(memberImpl.PrimaryMemberReportShortName))
                    {
                        list.Add(new RLightRepotRefernce(memberImpl.PrimaryMemberReportShortName));
                    }
                    if (memberImpl.SecondaryMemberReportShortName != null)
                    {
                        list.Add(new RLightRepotRefernce(memberImpl.SecondaryMemberReportShortName));
                    }

                    if (memberImpl.FindPrimaryMemberOperationID != null)
                    {
                        list.Add(new RLightWeightObjectRefernce(memberImpl.FindPrimaryMemberOperationID.Value, (long)RObjectStandardTypes.otOperation) );
                    }
                    if (memberImpl.FindSecondaryMemberOperationID != null)
                    {
                        list.Add(new RLightWeightObjectRefernce(memberImpl.FindSecondaryMemberOperationID.Value, (long)RObjectStandardTypes.otOperation));
                    }

                    
                }
            }

            //на роли
            foreach (LinkRole objRole in RoleCollection)
            {
                list.Add(objRole);
            }
            


            return list;
        }

        public override void RecoveryUsedObjects(IList<RecoveryObjectStruct> allLoadedObjects, IRSaveProvider prov)
        {
            // For each replaced object, a report reference remaps member report short names; any
            // other reference remaps operation IDs, and only when the new object is an operation.
            base.RecoveryUsedObjects(allLoadedObjects, prov);

            foreach (RecoveryObjectStruct obj in allLoadedObjects)
            {
                string refRepShortName = null;
                IReportReference repRef = obj.PrevObjectRef as IReportReference;
                if (repRef != null)
                {
                    refRepShortName = repRef.ShortName;
                }


                foreach (TypicalLinkMember member in MemberCollection)
                {
                    if (member.State != RTypicalLinkMemberState.stStateNull)
                    {
                        RTypicalLinkMember memberImpl = (member as RTypicalLinkMember);
                        if (refRepShortName == null)
                        {
                            //если ссылка на операцию то заменяем ссылки на операциив типовых связях если они ссылаются ссылаются на заменяемую операцию
                            if (obj.NewObjectRef.TypeID == (long)RObjectStandardTypes.otOperation)
                            {
                                // A member's operation ID is replaced only when it is set and
                                // equals the replaced object's ID.
                                if (memberImpl.FindPrimaryMemberOperationID == obj.PrevObjectRef.ID && memberImpl.FindPrimaryMemberOperationID != null)
                                {
                                    memberImpl.FindPrimaryMemberOperationID = obj.NewObjectRef.ID;
                                }
                                if (memberImpl.FindSecondaryMemberOperationID == obj.PrevObjectRef.ID && memberImpl.FindSecondaryMemberOperationID != null)
                                {
                                    memberImpl.FindSecondaryMemberOperationID = obj.NewObjectRef.ID;
                                }
                            }
                        }
                        else
                        {
                            
                            // Report short names equal to the old one take the new reference's
                            // short name.
                            if (memberImpl.PrimaryMemberReportShortName == refRepShortName)
                            {
                                memberImpl.PrimaryMemberReportShortName = (obj.NewObjectRef as IReportReference).ShortName;

                            }
                            if (memberImpl.SecondaryMemberReportShortName == refRepShortName)
                            {
                                memberImpl.SecondaryMemberReportShortName = (obj.NewObjectRef as IReportReference).ShortName;
                            }

                        }
                    }

                }
            }
        }


        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            // After the base merge, every role is pointed back at this instance so it refers to
            // the merged link.
            base.VirtMerge(source, mode);
            foreach(ITypicalLinkRole lRole in this.RoleCollection)
            {
                (lRole as RTypicalLinkRole).TypicalLink = this;
            }
        }
    }

}
