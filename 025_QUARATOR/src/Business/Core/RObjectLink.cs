/*
 * Stores a link between an owner object and a member object, each in a role taken from a typical
 * link member, and loads, saves and deletes it through the stored procedures named in the class
 * attributes. The saved state is a set of scalar identifiers: typical link, typical link member,
 * owner, member, their types and roles. The object properties are resolved lazily from those
 * identifiers and, when assigned, write them back. Saving writes a changed member first, stamps
 * the employee ID and serializes the optional structure into the XML info before the base save.
 * The recovery methods list and remap the referenced identifiers, and Same compares two links in
 * either direction.
 */
using System;

using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using System.Runtime.Serialization;
using System.Linq.Expressions;
using QUARATOR.Core;
using System.Xml;
using QUARATOR.Business.BankTopology;
using System.Collections.Generic;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Interfaces;
using QUARATOR.TypeManager;
using System.Data;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// The attributes map properties to procedure parameters. The ID goes to the save procedure as
    /// InputOutput, so the procedure can return an identifier, and the session, PHID and OPID
    /// context values are added to the calls.
    /// </summary>
    [DataContract]
    [RSavedClassProperty("", "p_bNew", "New")]
    [RSavedClassProperty("STAT", "p_nSTAT", "ApplicationStateID")]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", SavedOraType = DbParameterType.OraReference, LoadOraType = DbParameterType.OraReference, SavedDirection = ParameterDirection.InputOutput, DeleteName = "p_nOBID", LoadDirection = ParameterDirection.Input)]
    [RLoadProcedure("OBJECT_LINK.Link_GetCRS", AutoAddErrorParam = false)]
    [RSavedProcedure("OBJECT_LINK.SAVE_LINK_WithHistory")]
    [RDeleteProcedure("OBJECT_LINK.DELETELINK_WithHistory", AutoAddErrorParam = false)]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    public class RObjectLink : RBusinessObject<RTypicalLinkMemberState>, IObjectLink, IUsedObjectBinder
    {
        #region Инициализация
        public RObjectLink() : base(false) { }

        protected override void Initialize()
        {
            base.Initialize();
            // Marks instances with the standard object-link type, which is the only type Bind
            // accepts in a reference.
            SetTypeID(RObjectStandardTypes.ObjectLink);
        }
        #endregion

        #region Типовая связь
        /// <summary>
        /// Cache for TypicalLinkMember. Null means the next read looks the member up again from
        /// nLinkMemberID.
        /// </summary>
        private ITypicalLinkMember m_TypicalLinkMember;

        private Decimal nLinkMemberID;
        /// <summary>
        /// The private setter is used by recovery. It drops the cached member, so the next
        /// TypicalLinkMember read resolves the new ID.
        /// </summary>
        [RSavedProperty("LTYP", "p_nLinkMemberID")]
        [DataMember]
        internal Decimal TypicalLinkMemberID
        {
            get
            {
                CheckLoad();
                return nLinkMemberID;
            }
            private set
            {
                nLinkMemberID = value;
                // Объект должен перезачитаться при следующем обращении
                m_TypicalLinkMember = null;
                // Уведомляем об обновлении всех объектов зависимых от типовой связи
                this.NotifyPropertyChanged(() => TypicalLinkMember);
            }
        }

        private Decimal m_TypicalLinkID;

        /// <summary>
        /// The setter does not clear the cached member. It only raises a change for TypicalLink,
        /// which has no cache of its own.
        /// </summary>
        [RSavedProperty("TLID", "")]
        [IgnoreDataMember]
        internal Decimal TypicalLinkID
        {
            get
            {
                CheckLoad();
                return m_TypicalLinkID;
            }
            private set
            {
                m_TypicalLinkID = value;
                //Возможно коллекции зависмых типовых ролей закэшировались до изменения типового участника связи, и теперь их нужно обновить
                NotifyPropertyChanged(() => TypicalLink);
            }
        }

        public ITypicalLink TypicalLink
        {
            // Not cached: each read resolves the typical link from TypicalLinkID, so a changed ID
            // takes effect on the next access.
            get { return RTypicalLink.GetTypicalLink(TypicalLinkID); }
        }

        /// <summary>
        /// True when the owner sits on the primary side: both the primary role and the primary type
        /// must match the owner's. The roles are compared with == on an interface type, which is a
        /// reference comparison. Example: primary role R and type 10 with an owner in role R and
        /// type 10 gives true. An owner in role R with type 20 gives false, so the owner is treated
        /// as the secondary side.
        /// </summary>
        bool IsLeftSideOwnerTypicalLinkMember
        {
            get
            {
                if (TypicalLinkMember.PrimaryMemberRole == OwnerTypicalRole
                    && TypicalLinkMember.PrimaryMemberTypeID == OwnerTypeID)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Builds a new half from the primary-side fields on each call, so callers get a copy, not
        /// a live view of the typical link member.
        /// </summary>
        TypicalLinkMemberHalf GetPrimaryMemberHalf()
        {
            var memberHalf = new TypicalLinkMemberHalf
            {
                MemberTypeID = TypicalLinkMember.PrimaryMemberTypeID,
                MemberAdjacentFilter = TypicalLinkMember.PrimaryMemberAdjacentFilter,
                MemberFlags = TypicalLinkMember.PrimaryMemberFlags,
                MemberAdjacent = TypicalLinkMember.PrimaryMemberAdjacent,
                MemberRole = TypicalLinkMember.PrimaryMemberRole
            };
            return memberHalf;
        }

        TypicalLinkMemberHalf GetSecondaryMemberHalf()
        {
            var memberHalf = new TypicalLinkMemberHalf
            {
                MemberTypeID = TypicalLinkMember.SecondaryMemberTypeID,
                MemberAdjacentFilter = TypicalLinkMember.SecondaryMemberAdjacentFilter,
                MemberFlags = TypicalLinkMember.SecondaryMemberFlags,
                MemberAdjacent = TypicalLinkMember.SecondaryMemberAdjacent,
                MemberRole = TypicalLinkMember.SecondaryMemberRole
            };
            return memberHalf;
        }
        
        /// <summary>
        /// Returns the primary half when the owner matches the primary side, otherwise the
        /// secondary half. MemberTypicalProperties always returns the opposite half.
        /// </summary>
        public ITypicalLinkMemberHalf OwnerTypicalProperties
        {
            get
            {
                TypicalLinkMemberHalf result = null;
                if (IsLeftSideOwnerTypicalLinkMember)
                {
                    result = GetPrimaryMemberHalf();
                }
                else
                {
                    result = GetSecondaryMemberHalf();
                }
                return result;
            }
        }

        public ITypicalLinkMemberHalf MemberTypicalProperties
        {
            get
            {
                TypicalLinkMemberHalf result = null;
                if (IsLeftSideOwnerTypicalLinkMember)
                {
                    result = GetSecondaryMemberHalf();
                }
                else
                {
                    result = GetPrimaryMemberHalf();
                }
                return result;
            }
        }

        [IgnoreDataMember]
        public ITypicalLinkMember TypicalLinkMember
        {
            get
            {
                // Получение объекта и его загрузка только когда он необходим
                if (m_TypicalLinkMember == null)
                {
                    // Double-checked locking on SyncObject, so concurrent readers resolve the
                    // member only once. The lookup goes through TypicalLink, found by
                    // TypicalLinkID, and then its member collection by TypicalLinkMemberID, so
                    // both IDs must belong together. A failed lookup leaves null, and the lookup
                    // is repeated on the next read.
                    lock (SyncObject)
                    {
                        if (m_TypicalLinkMember == null)
                        {
                            m_TypicalLinkMember = TypicalLink.MemberCollection.FindLinkMember(TypicalLinkMemberID);
                        }
                    }
                }
                return m_TypicalLinkMember;
            }
            // Acts only on a different reference. nLinkMemberID is written directly instead of
            // through its private setter, which would throw away the cache just set. TypicalLinkID
            // is written through its setter so its change is raised. Null resets both IDs to 0.
            set
            {
                // Сохраняем объект только если была произведена замена объекта, иначе только
                // проверяем необходимость его сохранения
                if (m_TypicalLinkMember != value)
                {
                    m_TypicalLinkMember = value;

                    if (m_TypicalLinkMember != null)
                    {
                        // Устанавливаем ссылку на новый объект
                        nLinkMemberID = m_TypicalLinkMember.ID;
                        TypicalLinkID = m_TypicalLinkMember.TypicalLink.ID;
                    }
                    else
                    {
                        nLinkMemberID = 0;
                        TypicalLinkID = 0;
                    }

                    NotifyPropertyChanged(() => TypicalLinkMember);
                }
            }
        }
        #endregion

        #region Owner
        #region IsDeleted
        /// <summary>
        /// The link also counts as deleted when its member is deleted. The check uses the field, so
        /// an unloaded member is not fetched just to answer this.
        /// </summary>
        protected override bool IsDeleted()
        {
            if (base.IsDeleted()) return true;
            else
            {
                if (m_objMember != null && Member.Deleted) return true;
            }
            return false;
        }
        #endregion

        #region NeedToSave
        /// <summary>
        /// Свойство необходимости сохранения объекта.
        /// Объект необходимо сохранить если был изменён хоть один
        /// параметр этого объекта (включая его членов), описания объекта  
        /// или его дочерних структур.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                // A member's pending changes count only when the member is already loaded and the
                // link is not a denial. Reading StructObj can build the structure and parse
                // XMLInfo.
                if (base.NeedToSave) return true;
                else
                {
                    if (m_objMember != null && !IsDenied && Member.NeedToSave) return true;
                }
                return StructObj != null && StructObj.NeedToSave;
            }
        }
        #endregion

        /// <summary>
        /// Backing fields for the owner reference. Their getters re-sync them from m_objOwner
        /// whenever it is set, so the saved values follow the owner's current ID and type, for
        /// example after the owner itself was saved.
        /// </summary>
        private decimal nOwnerID;
        private long nOwnerTypeID;

        //Назначение обратной ссылки
        [DataMember]
        [RSavedProperty("OWID", "p_nOwnerID")]
        private decimal OwnerID
        {
            get
            {
                CheckLoad();
                // Takes the live owner's ID over the stored one when they differ. While an owner
                // object is attached, the stored value cannot drift from it.
                if (m_objOwner != null && nOwnerID != m_objOwner.ID)
                    nOwnerID = m_objOwner.ID;
                return nOwnerID;
            }
            set
            {
                nOwnerID = value;
                NotifyPropertyChanged(() => OwnerID);
            }
        }

        [RSavedProperty("OWST", "p_nOwnerTypeID")]
        [DataMember]
        private long OwnerTypeID
        {
            get
            {
                CheckLoad();
                if (m_objOwner != null && nOwnerTypeID != m_objOwner.TypeID)
                    nOwnerTypeID = m_objOwner.TypeID;
                return nOwnerTypeID;
            }
            set
            {
                nOwnerTypeID = value;
                NotifyPropertyChanged(() => OwnerTypeID);
            }
        }


        /// <summary>
        /// Saved under OWRL_NAME with no parameter name. The getter turns null into an empty
        /// string.
        /// </summary>
        [RSavedProperty("OWRL_NAME")]
        private String OwnerName
        {
            get
            {
                CheckLoad();
                if (sOwnerName == null) sOwnerName = String.Empty;
                return sOwnerName;
            }
            set
            {
                sOwnerName = value;
                NotifyPropertyChanged(() => OwnerName);
            }
        }

        private String sOwnerName;

        private IObject m_objOwner;

        [IgnoreDataMember]
        public IObject Owner
        {
            get
            {
                // Resolves the owner by ID and type through the factory. The result is cast with
                // as RObject, so any other IObject implementation gives null, and the lookup runs
                // again on the next read.
                if (m_objOwner == null)
                    m_objOwner = RBusinessObjectFactory.Current.GetObject(OwnerID, OwnerTypeID) as RObject;
                return m_objOwner;
            }
            set
            {
                // The name is copied only when the owner is new or has a positive ID. Example: an
                // owner with ID 0 that is not new keeps the previous OwnerName. A null owner
                // resets the ID, type and name.
                m_objOwner = value;
                if (value != null)
                {
                    OwnerID = value.ID;
                    OwnerTypeID = value.TypeID;
                    if (value.New ||
                       value.ID > 0)
                        OwnerName = value.Name;
                }
                else
                {
                    OwnerID = 0;
                    OwnerTypeID = 0;
                    OwnerName = string.Empty;
                }
                NotifyPropertyChanged(() => Owner);
            }
        }

        /// <summary>
        /// Changing the role ID drops the cached role, so the next OwnerTypicalRole read looks up
        /// the new ID in the typical link's roles.
        /// </summary>
        [RSavedProperty("OWRL", "p_nOwnerRoleID")]
        [DataMember]
        private Decimal OwnerRoleID
        {
            get
            {
                CheckLoad();
                return nOwnerRoleID;
            }
            set
            {
                nOwnerRoleID = value;
                m_objOwnerTypicalRole = null;
                NotifyPropertyChanged(() => OwnerTypicalRole);
            }
        }

        private Decimal nOwnerRoleID;
        private ITypicalLinkRole m_objOwnerTypicalRole;

        [IgnoreDataMember]
        public ITypicalLinkRole OwnerTypicalRole
        {
            get
            {
                // Lazy lookup in the role collection of the current TypicalLink. Unlike Member and
                // TypicalLinkMember, this lookup is not locked.
                if (m_objOwnerTypicalRole == null)
                {
                    m_objOwnerTypicalRole = TypicalLink.RoleCollection.FindLinkRole(OwnerRoleID);
                }
                return m_objOwnerTypicalRole;
            }
            set
            {
                // Writes nOwnerRoleID directly, because the OwnerRoleID setter would clear the
                // role just assigned. Null sets the ID to 0.
                if (m_objOwnerTypicalRole != value)
                {
                    m_objOwnerTypicalRole = value;
                    if (m_objOwnerTypicalRole != null)
                    {
                        // Устанавливаем ссылку на новый объект
                        nOwnerRoleID = m_objOwnerTypicalRole.ID;
                    }
                    else
                    {
                        nOwnerRoleID = 0;
                    }
                    NotifyPropertyChanged(() => OwnerTypicalRole);
                }
            }
        }
        #endregion

        #region Member
        private Decimal nMemberID;
        /// <summary>
        /// The private setter is used by recovery. Member, VirtSave and the MemberID check in
        /// IsDenied depend on this value.
        /// </summary>
        [RSavedProperty("MBID", "p_nMemberID")]
        [DataMember]
        internal Decimal MemberID
        {
            get
            {
                CheckLoad();
                return nMemberID;
            }
            private set
            {
                nMemberID = value;
                NotifyPropertyChanged(() => MemberID);
            }
        }


        private String sMemberName;

        /// <summary>
        /// Saved under MBST_NAME. The getter turns null into an empty string. VirtSave refreshes it
        /// from the saved member.
        /// </summary>
        [RSavedProperty("MBST_NAME")]
        private string MemberName
        {
            get
            {
                CheckLoad();
                if (sMemberName == null) sMemberName = String.Empty;
                return sMemberName;
            }
            set
            {
                sMemberName = value;
                NotifyPropertyChanged(() => MemberName);
            }
        }

        long nMemberTypeID;
        [DataMember]
        [RSavedProperty("MBST", "p_nMemberTypeID")]
        internal long MemberTypeID
        {
            get
            {
                CheckLoad();
                return nMemberTypeID;
            }
            private set
            {
                nMemberTypeID = value;
                NotifyPropertyChanged(() => MemberTypeID);
            }
        }

        /// <summary>
        /// A member ID of -1 marks a denial link. For such a link the member is never loaded and
        /// its pending changes are ignored.
        /// </summary>
        public Boolean IsDenied
        {
            get
            {
                return (MemberID == -1);
            }
        }

        private IObject m_objMember;
        [IgnoreDataMember]
        public IObject Member
        {
            get
            {
                if (m_objMember == null)
                {
                    // Builds the member under SyncObject with double-checked locking. If the type
                    // declaration is missing, or the link is a denial, nothing is loaded and the
                    // fallback below supplies a placeholder. After this block the field is never
                    // null, so the getter never returns null.
                    lock (SyncObject)
                    {
                        if (m_objMember == null)
                        {
                            IType decl = null;
                            try
                            {
                                // A missing type declaration is treated as no declaration, so the
                                // member is not loaded from the factory.
                                decl = RTypePull.GetTypeDeclaration(MemberTypeID);
                            }
                            catch (RTypeDeclarationNotFoundException)
                            {
                                decl = null;
                            }

                            if ((decl != null) && (!IsDenied))
                            {
                                try
                                {
                                    m_objMember = RBusinessObjectFactory.Current.GetObject(MemberID, MemberTypeID);
                                    // Forces the load inside the try block, so a load failure
                                    // reported as RDBSavedException is caught just below.
                                    if (m_objMember != null)
                                        ((m_objMember as RBaseObject)).CheckLoad();
                                }
                                catch (RDBSavedException e)
                                {
                                    // Logs the failure and keeps a placeholder that carries the
                                    // error message as its name, so the link can still be shown.
                                    REnvironment.Current.Protocol.PutExceptionMessage(e);
                                    m_objMember = new RObject(MemberID, MemberTypeID, e.Message, true);
                                }
                                catch (RIncorrectAssemblyOrClassException) { }
                            }

                            if (m_objMember == null)
                            {
                                String strFullObjectTypeName = String.Empty;
                                // Only a denial link gets the marker text, which reads as a
                                // prohibition of link creation. Every other unresolved member gets
                                // an empty name.
                                if (IsDenied) strFullObjectTypeName = "<Запрет создания связи>";
                                m_objMember = new RObject(MemberID, MemberTypeID, strFullObjectTypeName, true);
                            }

                        }
                    }

                }
                return m_objMember;
            }
            set
            {
                // Copies the member's ID, type and name into the saved fields, or resets them to 0
                // and empty for null. IsDenied is also raised because MemberID may have moved to
                // or away from -1.
                m_objMember = value;
                if (value != null)
                {
                    MemberID = value.ID;
                    MemberTypeID = value.TypeID;
                    MemberName = value.Name;
                }
                else
                {
                    MemberID = 0;
                    MemberTypeID = 0;
                    MemberName = String.Empty;
                }
                NotifyPropertyChanged(() => Member);
                NotifyPropertyChanged(() => IsDenied);
            }
        }

        private Decimal nMemberRoleID;

        [RSavedProperty("MBRL", "p_nMemberRoleID")]
        [DataMember]
        internal Decimal MemberRoleID
        {
            get
            {
                CheckLoad();
                return nMemberRoleID;
            }
            private set
            {
                // Drops the cached member role, so the next MemberTypicalRole read resolves the
                // new ID.
                nMemberRoleID = value;
                m_objMemberTypicalRole = null;
                NotifyPropertyChanged(() => MemberTypicalRole);
            }
        }

        private ITypicalLinkRole m_objMemberTypicalRole;
        [IgnoreDataMember]
        public ITypicalLinkRole MemberTypicalRole
        {
            get
            {
                if (m_objMemberTypicalRole == null)
                {
                    // Looks the role up in the current TypicalLink's roles when the cache is
                    // empty. The lookup is not locked.
                    m_objMemberTypicalRole = TypicalLink.RoleCollection.FindLinkRole(MemberRoleID);
                }
                return m_objMemberTypicalRole;
            }
            set
            {
                // Same pattern as OwnerTypicalRole: the backing ID is written directly so the
                // assigned role stays cached, and null gives ID 0.
                if (m_objMemberTypicalRole != value)
                {
                    m_objMemberTypicalRole = value;
                    if (m_objMemberTypicalRole != null)
                    {
                        // Устанавливаем ссылку на новый объект
                        nMemberRoleID = m_objMemberTypicalRole.ID;
                    }
                    else
                    {
                        nMemberRoleID = 0;
                    }
                    NotifyPropertyChanged(() => MemberTypicalRole);
                }
            }
        }


        #endregion

        #region StartDate
        private DateTime? dtStart;

        [RSavedProperty("DBEG", "p_dtStart")]
        [DataMember]
        public DateTime? StartDate
        {
            get
            {
                CheckLoad();
                return dtStart;
            }
            set
            {
                dtStart = value;
                NotifyPropertyChanged(() => StartDate);
            }
        }
        #endregion

        #region EndDate
        private DateTime? dtEnd;

        [RSavedProperty("DEND", "p_dtEnd")]
        [DataMember]
        public DateTime? EndDate
        {
            get
            {
                CheckLoad();
                return dtEnd;
            }
            set
            {
                dtEnd = value;
                NotifyPropertyChanged(() => EndDate);
            }
        }
        #endregion

        #region User
        /// <summary>
        /// Cache for User. It is filled from EMID on first read.
        /// </summary>
        private IUser m_Creator;

        /// <summary>
        /// The employee ID is passed to save and delete under p_nEMID and serialized as EmployeeID.
        /// VirtSave and VirtDelete overwrite it from the script state.
        /// </summary>
        [RSavedProperty("EMID", "p_nEMID", DeleteName = "p_nEMID")]
        [DataMember(Name = "EmployeeID")]
        private Decimal? EMID
        {
            get
            {
                CheckLoad();
                return m_EMID;
            }
            set { m_EMID = value; }
        }

        private Decimal? m_EMID;

        [IgnoreDataMember]
        public IUser User
        {
            get
            {
                if (m_Creator == null)
                {
                    // Looks the user up only when EMID has a value. Otherwise the result stays
                    // null and the check repeats on each read.
                    if (EMID != null) m_Creator = RBusinessObjectFactory.Current.GetObject<IUser>(EMID.Value);
                }
                return m_Creator;
            }
            set
            {
                // Writes m_EMID directly, so VirtSave keeps this employee for a new link. A null
                // user clears EMID.
                m_Creator = value;
                if (m_Creator != null)
                {
                    m_EMID = m_Creator.ID;
                }
                else m_EMID = null;
                NotifyPropertyChanged(() => User);
            }
        }

        #endregion

        #region Comment

        private String sComment;

        [RSavedProperty("COMM", "p_sComment")]
        [DataMember]
        public String Comment
        {
            get
            {
                CheckLoad();
                return sComment;
            }
            set
            {
                // A null comment is stored as an empty string.
                sComment = value;
                if (sComment == null) sComment = String.Empty;
                NotifyPropertyChanged(() => Comment);
            }
        }
        #endregion

        #region Additional info
        private String s_xmlInfo;
        /// <summary>
        /// Holds the optional structure as XML text, written by VirtSave and parsed by StructObj.
        /// </summary>
        [RSavedProperty("XINF", "p_XINF")]
        protected String XMLInfo
        {
            get
            {
                CheckLoad();
                if (String.IsNullOrEmpty(s_xmlInfo)) s_xmlInfo = String.Empty;
                return s_xmlInfo;
            }
            set
            {
                s_xmlInfo = value;
                RaisePropertyChanged(() => XMLInfo);
            }
        }

        private RStructureBaseObject _structObj;

        public IStructureBaseObject StructObj
        {
            get
            {
                // A structure exists only when the typical link has a positive StructID. It is
                // created once and filled from XMLInfo if text is present. Without a StructID the
                // property returns null and the check runs again on each read.
                if (_structObj == null && TypicalLink.StructID > 0)
                {
                    _structObj = new RStructureBaseObject(TypicalLink.StructID);
                    if (!String.IsNullOrEmpty(XMLInfo)) //Структура с данными
                    {
                        // Whitespace is dropped, and a null XmlResolver stops external resources
                        // from being fetched while the text is parsed.
                        var doc = new XmlDocument
                            {
                                PreserveWhitespace = false,
                                XmlResolver = null
                            };
                        doc.LoadXml(XMLInfo);
                        _structObj.LoadFromXML(doc.FirstChild);
                    }
                }
                return _structObj;
            }
        }
        #endregion
        
        #region Service
        /// <summary>
        /// Метод установки объекта при создании нового
        /// </summary>
        public void Create(ITypicalLinkMember objTypicalLinkMember, IObject objOwner, ITypicalLinkRole objOwnerRole, IObject objMember, ITypicalLinkRole objMemberRole, DateTime? dtStart, DateTime? dtEnd, IUser objUser, String comment, RTypicalLinkMemberState objState)
        {
            // Sets New first, then assigns every value through the public setters, so each object
            // also writes its ID fields. A null object resets its IDs to 0, and a null user resets
            // EMID to null.
            this.New = true;
            this.TypicalLinkMember = objTypicalLinkMember;
            this.Owner = objOwner;
            this.OwnerTypicalRole = objOwnerRole;
            this.Member = objMember;
            this.MemberTypicalRole = objMemberRole;
            this.StartDate = dtStart;
            this.EndDate = dtEnd;
            this.User = objUser;
            this.Comment = comment;
            this.ApplicationState = objState;
        }
        #endregion

        #region Save

        /// <summary>
        /// Определяет действия по сохранению объекта в БД
        /// </summary>
        /// <param name="pConnection">Провайдер</param>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The member is saved first, so its ID, type and name, which may be new, are copied
            // into the link's fields before the link row is written. These fields are set
            // directly, without change notifications.
            if (m_objMember != null && !IsDenied)
            {
                if (Member.NeedToSave)
                {
                    Member.Save(pConnection);
                    nMemberID = Member.ID;
                    nMemberTypeID = Member.TypeID;
                    sMemberName = Member.Name;
                }
            }
            // The link row is written only when it is new or changed. Changes include the member
            // and the structure.
            if (New || NeedToSave)
            {
                // An existing link always takes the current script-state employee. A new link
                // takes it only when no user was set. Example: a new link created with a user of
                // ID 5 keeps 5, while an edited link gets the current employee.
                if(!New || EMID == null)
                    EMID = pConnection.ScriptState.EMID;
                if (StructObj != null)
                {
                    // The structure is validated first. If there are any errors, they are added to
                    // the provider's collection and the link is not saved at all.
                    IErrorCollection errors = _structObj.Validate(pConnection);
                    if (errors.Count == 0)
                    {
                        // Serializes the structure with LongFormat and stores the text in XMLInfo
                        // before the base save, so the saved XINF value is current.
                        XmlNode node = ((IXmlSerialaze)StructObj).AppendToXML(null);
                        using (var sw = new System.IO.StringWriter())
                        {
                            using (var xw = new RXmlTextWriter(sw) { LongFormat = true })
                            {
                                node.WriteTo(xw);
                            }
                            XMLInfo = sw.ToString();
                        }
                        base.VirtSave(pConnection);
                    }
                    else pConnection.ErrorCollection.AddRange(errors);
                }
                else
                    base.VirtSave(pConnection);
            }
        }

        /// <summary>
        /// Определяет действия по удалению объекта из БД
        /// </summary>
        /// <param name="pConnection">Провайдер</param>
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            //Любое изменение в связях, в том числе и изменения в подчиненных объектах TypicalLink и User
            //сопровождаются изменением параметра EMID.
            EMID = pConnection.ScriptState.EMID;

            // The link is deleted before its member. The member is deleted only when it is loaded
            // and already marked deleted.
            base.VirtDelete(pConnection);
            if (m_objMember != null && Member.Deleted)
            {
                Member.Delete(pConnection);
            }
        }
        #endregion

        #region IUsedObjectBinder Members
        /// <summary>
        /// Метод привязки объектов 
        /// </summary>
        public void Bind(IBDObjectReference usedObjectReference, IBDObjectReference obj, IRSaveProvider prov)
        {
            // Only references of the object-link type are accepted. Any other type raises
            // NotImplementedException.
            if (usedObjectReference.TypeID != (long)RObjectStandardTypes.ObjectLink)
            {
                throw new NotImplementedException(
                    "RRoleBinder предназначен только для привязывания связи(TypeID=" + (long)RObjectStandardTypes.ObjectLink +
                    ")  передан TypeID=" + usedObjectReference.TypeID);
            }
            // Loads every link of the target object and takes the link object carried by the cut
            // reference.
            var links = new RObjectLinkCollection(obj.TypeID, obj.ID);
            links.Load();
            var thisLink = ((CutObject) usedObjectReference).TagObject as RObjectLink;

            //Добавляем в динамическую коллекцию, только если такой связи нет
            if (links.ExistLink(thisLink))
                return;
                //Создаем новый объект связи на основе старого
                //Устанавливаем флаг изменения данных и запоминаем объект как новый
            thisLink.New = true;
            // Marking the link New makes Save insert it as a new row rather than update the old
            // one.
            thisLink.Save(prov);
        }
        #endregion
        #region Recovering

        public override IList<IBDObjectReference> GetReferencesOnUsedObjects()
        {
            IList<IBDObjectReference> refrences = base.GetReferencesOnUsedObjects();
            // Adds six dependencies to the base list: the typical link, the typical link member,
            // both roles, and the member and owner, each with its own type. RecoveryUsedObjects
            // remaps the same six.
            refrences.Add(new RLightWeightObjectRefernce(TypicalLinkID, (long)RObjectStandardTypes.TypicalLink));
            refrences.Add(new RLightWeightObjectRefernce(TypicalLinkMemberID, (long)RObjectStandardTypes.TypicalLinkMember));
            refrences.Add(new RLightWeightObjectRefernce(MemberRoleID, (long)RObjectStandardTypes.TypicalLinkRole));
            refrences.Add(new RLightWeightObjectRefernce(MemberID, MemberTypeID));
            refrences.Add(new RLightWeightObjectRefernce(OwnerRoleID, (long)RObjectStandardTypes.TypicalLinkRole));
            refrences.Add(new RLightWeightObjectRefernce(OwnerID, OwnerTypeID));
            return refrences;
        }

        public virtual void RecoveryUsedObjects(IList<RecoveryObjectStruct> allLoadedObjects, IRSaveProvider prov)
        {
            // Each recovered object replaces every stored ID that matches its previous ID and
            // type, and the values are written through the setters so role and member caches are
            // dropped. Example: previous (42, TypicalLinkRole) and new 77 update both MemberRoleID
            // and OwnerRoleID if both are 42.
            foreach (RecoveryObjectStruct item in allLoadedObjects)
            {
                if (item.PrevObjectRef.ID == TypicalLinkID && item.PrevObjectRef.TypeID == (long)RObjectStandardTypes.TypicalLink)
                    TypicalLinkID = item.NewObjectRef.ID;
                if (item.PrevObjectRef.ID == TypicalLinkMemberID && item.PrevObjectRef.TypeID == (long)RObjectStandardTypes.TypicalLinkMember)
                    TypicalLinkMemberID = item.NewObjectRef.ID;
                if (item.PrevObjectRef.ID == MemberRoleID && item.PrevObjectRef.TypeID == (long)RObjectStandardTypes.TypicalLinkRole)
                    MemberRoleID = item.NewObjectRef.ID;
                // The member and the owner are matched against their own stored types, not a fixed
                // standard type.
                if (item.PrevObjectRef.ID == MemberID && item.PrevObjectRef.TypeID == MemberTypeID)
                    MemberID = item.NewObjectRef.ID;
                if (item.PrevObjectRef.ID == OwnerRoleID && item.PrevObjectRef.TypeID == (long)RObjectStandardTypes.TypicalLinkRole)
                    OwnerRoleID = item.NewObjectRef.ID;
                if (item.PrevObjectRef.ID == OwnerID && item.PrevObjectRef.TypeID == OwnerTypeID)
                    OwnerID = item.NewObjectRef.ID;
            }
        }

        #endregion

        #region Equivalent

        public bool Same(RObjectLink ol)
        {
            // Two links match when all IDs agree in the same orientation, including the typical
            // link member, or when owner and member are swapped. The swapped form does not compare
            // TypicalLinkMemberID. Example: owner (1, type 10, role 3) with member (2, type 20,
            // role 4) matches owner (2, 20, 4) with member (1, 10, 3). Dates and comments are not
            // compared.
            if ((TypicalLinkMemberID == ol.TypicalLinkMemberID &&
                                     MemberID == ol.MemberID && MemberTypeID == ol.MemberTypeID && MemberRoleID == ol.MemberRoleID &&
                                     OwnerID == ol.OwnerID && OwnerTypeID == ol.OwnerTypeID && OwnerRoleID == ol.OwnerRoleID)
                                || (MemberID == ol.OwnerID && MemberTypeID == ol.OwnerTypeID && MemberRoleID == ol.OwnerRoleID
                                     && OwnerID == ol.MemberID && OwnerTypeID == ol.MemberTypeID && OwnerRoleID == ol.MemberRoleID))
                return true;
            return false;
        }
        #endregion

        #region Опциональная структура
        /// <summary>
        /// A plain property bag for one side of a typical link member. GetPrimaryMemberHalf and
        /// GetSecondaryMemberHalf fill it.
        /// </summary>
        class TypicalLinkMemberHalf : ITypicalLinkMemberHalf
        {
            #region ITypicalLinkMemberHalf Members
            public Int64 MemberTypeID { get; set; }

            public String MemberAdjacentFilter { get; set; }

            public String MemberFlags { get; set; }

            public String MemberAdjacent { get; set; }

            public ITypicalLinkRole MemberRole { get; set; }
            #endregion
        }
        #endregion
    }
}
