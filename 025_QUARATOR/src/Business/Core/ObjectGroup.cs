/*
 * Maps a group record onto database procedures and reads group lists and group link types back.
 * RObjectGroup is a persisted business object whose class and property attributes tie its fields
 * to the load, save and delete procedures. Its getters call CheckLoad before returning a field,
 * and most setters raise change notifications. RObjectGroupCollection reads groups through a
 * collection procedure, passing its service properties as parameters; the object type among them
 * is derived from the first member of the typical link. ObjectGroupTypeCollection fills itself
 * from a reader as soon as it is constructed.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Xml.Serialization;
using System.Linq.Expressions;


using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankTopology;
using QUARATOR.Core.AdditionalInfo;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.BusinessFactory.AdditionalInfo;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// These attributes bind the class to its save, delete and load procedures and map inherited
    /// values (type, ID, new flag, state, name) to columns and parameters; the ID is a row id and
    /// is passed InputOutput on save, so the procedure can write a value back into it.
    /// </summary>
    [RSavedClassProperty("N42OBTP", "TypeID", "TypeID", DeleteName = "TypeID")]
    [RSavedProcedure("DOCUMENTS.GroupSave")]
    [RDeleteProcedure("DOCUMENTS.GroupDelete")]
    [RSavedClassProperty("DocID", "DOID", "ID", DeleteName = "DOID", LoadOraType = QUARATOR.Common.DbParameterType.RowId,
    LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = QUARATOR.Common.DbParameterType.RowId, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "PNew", "New")]
    [RLoadProcedure("DOCUMENTS.GroupGetCRS")]
    [RSavedClassProperty("N42SCDE", "State", "ApplicationStateID")]
    [RSavedClassProperty("N42DOCN", "Name", "Name")]
    public class RObjectGroup : RBusinessObject<RObjectGroupState>, IObjectGroup
    {
        #region members

        /// <summary>
        /// Класс объекта доккумента
        /// </summary>
        private ITypicalLink _TypicalLink;
        /// <summary>
        /// Идентификатор пользователя создания
        /// </summary>
        private System.Nullable<decimal> _CreEmid;
        /// <summary>
        /// Пользователь создания
        /// </summary>
        private IUser _Creator;
        /// <summary>
        /// Дата создания
        /// </summary>
        private DateTime? _CreDate;
        /// <summary>
        /// Дата закрытия
        /// </summary>
        private DateTime? _EndDate;
        /// <summary>
        /// Дата начала действия
        /// </summary>
        private DateTime? _BegDate;
        /// <summary>
        /// Пользователь завершения
        /// </summary>
        private System.Nullable<decimal> _EndEmid;
        /// <summary>
        /// Номер
        /// </summary>
        private string _BankNumber;
        /// <summary>
        /// Счетчик
        /// </summary>
        private decimal _Count;
        #endregion
        #region constructors
        /// <summary>
        /// Calls the base with false, starts with an empty typical link and fixes the type to the
        /// standard group type.
        /// </summary>
        public RObjectGroup()
            : base(false)
        {
            this._TypicalLink = new RTypicalLink();
            this.SetTypeID((long)RObjectStandardTypes.GroupObjectTypeID);
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="pTypicalLink">Класс типового объекта</param>
        /// <param name="ptype">Тип объекта</param>
        public RObjectGroup(ITypicalLink pTypicalLink, long ptype)
            : base(true)
        {
            // The caller's link object is kept by reference, so later changes to it show through
            // TypicalLink and TypicalLinkID.
            this._TypicalLink = pTypicalLink;
            this.SetTypeID(ptype);
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="pTypicalLinkID">Идентификатор класса типового объекта</param>
        /// <param name="ptype">Тип объекта</param>
        public RObjectGroup(decimal pTypicalLinkID, long ptype)
            : base(true)
        {
            // Only the link's id is known here; the link object is built from that id alone.
            this._TypicalLink = new RTypicalLink(pTypicalLinkID);
            this.SetTypeID(ptype);
        }

        #endregion

        #region properties
        /// <summary>
        /// Идентификатор класса типового объекта
        /// </summary>
        [RSavedProperty("N42AGID", "AGID")]
        protected decimal TypicalLinkID
        {
            get
            {
                // CheckLoad runs first so that the id returned reflects loaded data rather than
                // the constructor's default link.
                CheckLoad();
                return (_TypicalLink as IBDObjectReference).ID;
            }
            // Writes the id into the current link object in place, not into a new one, so any
            // other holder of that link sees the change; the notification is raised for
            // TypicalLink.
            set
            {
                (_TypicalLink as IBDObjectReference).ID = value;
                NotifyPropertyChanged(() => TypicalLink);
            }
        }
        /// <summary>
        /// Класс типового объекта
        /// </summary>
        public ITypicalLink TypicalLink
        {
            get
            {
                return _TypicalLink;
            }
            // Replacing the link also changes what TypicalLinkID reads and saves, because that
            // property reads through this field.
            set
            {
                _TypicalLink = value;
                NotifyPropertyChanged(() => TypicalLink);
            }
        }
        /// <summary>
        /// Пользователь создания
        /// </summary>
        [RSavedProperty("N42OIDS", "OIDS")]
        public System.Nullable<decimal> CreEmid
        {
            get
            {
                CheckLoad();
                return _CreEmid;
            }
            // Creator is derived from this id, so both notifications are raised.
            set
            {
                _CreEmid = value;
                NotifyPropertyChanged(() => CreEmid);
                NotifyPropertyChanged(() => Creator);
            }
        }
        /// <summary>
        /// Пользователь создавший документ
        /// </summary>
        public IUser Creator
        {
            get
            {
                // Only a positive id yields a user; null or 0 returns null even when a user was
                // cached. The cache is reused while its ID matches: with CreEmid 5 and a cached
                // user 5 no fetch happens, but after CreEmid becomes 7 the user is fetched again
                // from the factory.
                if (CreEmid != null && CreEmid > 0)
                {
                    if (_Creator == null || _Creator.ID != CreEmid)
                        _Creator = RBusinessObjectFactory.Current.GetObject(CreEmid, typeof(IUser)) as IUser;
                    return _Creator;
                }
                return null;
            }
            set
            {
                // Sets the cache first, then the id; the id setter raises the notifications.
                // Assigning null clears CreEmid.
                _Creator = value;
                CreEmid = _Creator != null ? _Creator.ID : (decimal?)null;
            }
        }
        /// <summary>
        /// Дата создани записи о документе
        /// </summary>
        [RSavedProperty("N42DTST", "StartDate")]
        public DateTime? CreateDate
        {
            get
            {
                CheckLoad();
                return _CreDate;
            }
            // Unlike most other setters, this one raises no change notification.
            set
            {
                _CreDate = value;
            }
        }
        /// <summary>
        /// Дата закрытия документа
        /// </summary>
        [RSavedProperty("N42DTEX", "FinishDate")]
        public DateTime? EndDate
        {
            get
            {
                CheckLoad();
                return _EndDate;
            }
            set
            {
                _EndDate = value;
                NotifyPropertyChanged(() => EndDate);
            }
        }
        /// <summary>
        /// Дата с которой действует документ
        /// </summary>
        [RSavedProperty("N42DNRG", "DNRG")]
        public DateTime? BegDate
        {
            get
            {
                CheckLoad();
                return _BegDate;
            }
            // Only derived classes can assign the start date.
            protected set
            {
                _BegDate = value;
            }
        }
        /// <summary>
        /// Пользователь завершения
        /// </summary>
        [RSavedProperty("N42OIDB", "OIDB")]
        public System.Nullable<decimal> EndEmid
        {
            get
            {
                CheckLoad();
                return _EndEmid;
            }
            set
            {
                _EndEmid = value;
                NotifyPropertyChanged(() => EndEmid);
            }
        }
        /// <summary>
        /// Номер вручную
        /// </summary>
        [RSavedProperty("N42DOCD", "DocNumber")]
        public string BankNumber
        {
            get
            {
                CheckLoad();
                return _BankNumber;
            }
            set
            {
                _BankNumber = value;
                NotifyPropertyChanged(() => BankNumber);
            }
        }
        /// <summary>
        /// Счетчик
        /// </summary>
        [RSavedProperty("CNT", "")]
        public decimal Count
        {
            get { CheckLoad(); return _Count; }
            set { _Count = value; NotifyPropertyChanged(() => Count); }
        }
        #endregion
        /// <summary>
        /// Adds no checks of its own; every value is validated by the base class alone.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            return base.VirtCheckValue(propName, propValue);
        }
    }
    #region Group type load

    /// <summary>
    /// Each row's object ID is read from the N42DOID column and its type from N42OBTP.
    /// </summary>
    [RReadCollection("DOCUMENTS.GroupsGetCRS", ColID = "N42DOID", AutoAddErrorParam = false, ColTypeID = "N42OBTP")]
    public class RObjectGroupCollection : RObjectCollection<IObjectGroup>
    {
        #region members
        decimal _OBTP;
        DateTime? _DTemp;
        IObjectReference _Member;
        ITypicalLink _TypicalLink;
        #endregion
        public RObjectGroupCollection()
        {
        }
        /// <summary>
        /// The link is assigned through the TypicalLink property, so OBTP is computed here; if the
        /// link's first member is not a group type, the field stays null and the getter later
        /// supplies an empty link.
        /// </summary>
        public RObjectGroupCollection(ITypicalLink pTypicalLink, DateTime? pDTemp, IObjectReference pMember)
        {
            TypicalLink = pTypicalLink;
            _DTemp = pDTemp;
            _Member = pMember;
        }
        /// <summary>
        /// Builds the link from its id alone and reads without a member filter, so the member
        /// parameters go as null.
        /// </summary>
        public RObjectGroupCollection(decimal pTypicalLinkID, DateTime? pDTemp) : this(new RTypicalLink(pTypicalLinkID), pDTemp, null) { }
        [RServiceProperty("POBTP")]
        public decimal OBTP
        {
            get
            {
                return _OBTP;
            }
        }
        [RServiceProperty("PDATE")]
        public DateTime? TempDate
        {
            get { return _DTemp; }
            set { _DTemp = value; }
        }

        [RServiceProperty("PTYPELINK")]
        public decimal TypeLinkID
        {
            // Reads through the TypicalLink getter, so when no link was accepted the id of a new
            // empty link is sent.
            get { return TypicalLink.ID; }
        }

        [RNonServiceProperty()]
        public IObjectReference Member
        {
            get { return _Member; }
            set { _Member = value; }
        }

        [RServiceProperty("PMBID")]
        public decimal? MemeberID
        {
            // With no member set, both member parameters are null.
            get
            {
                if (_Member != null)
                {
                    return _Member.ID;
                }
                return null;
            }
        }

        [RServiceProperty("PMBST")]
        public decimal? MemeberTypeID
        {
            get
            {
                if (_Member != null)
                {
                    return _Member.TypeID;
                }
                return null;
            }
        }

        [RNonServiceProperty()]
        public ITypicalLink TypicalLink
        {
            get
            {
                if (_TypicalLink == null)
                {
                    _TypicalLink = new RTypicalLink();
                }
                return _TypicalLink;
            }
            set
            {
                // OBTP is recomputed before the check. If the new link yields 0, the previous link
                // is kept but OBTP is now 0; for example, a link whose first member has a
                // non-group type leaves OBTP at 0 and TypicalLink unchanged.
                _OBTP = GroupOBTP(value);
                if (OBTP > 0)
                {
                    _TypicalLink = value;
                }
            }
        }

        protected decimal GroupOBTP(ITypicalLink tlink)
        {
            // Only the first member is examined. An empty member collection makes First throw
            // InvalidOperationException, and a member that is not an RTypicalLinkMember becomes
            // null here and fails on the next line.
            RTypicalLinkMember gmember = tlink.MemberCollection.First() as RTypicalLinkMember;
            // Returns the member's secondary type when it inherits from the standard group type,
            // so a positive result marks a link that points to groups; otherwise 0.
            if (RTypePull.IsInherits(gmember.SecondaryMemberTypeID, (long)RObjectStandardTypes.GroupObjectTypeID))
            {
                return gmember.SecondaryMemberTypeID;
            }
            else
            {
                return 0;
            }
        }
    }

    public class ObjectGroupType
    {
        public ObjectGroupType(string pName, decimal pId)
        {
            Name = pName;
            Id = pId;
        }
        /// <summary>
        /// Не записывается в БД. Только для справки.
        /// </summary>
        public String Name { get; set; }
        public decimal Id { get; set; }
    }
    public class ObjectGroupTypeCollection : List<ObjectGroupType>
    {
        public ObjectGroupTypeCollection()
        {
            // The provider comes from the shared pool and is disposed right after loading, so the
            // list is complete once construction ends.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                load(provider);
            }
        }
        protected void load(IRSaveProvider provider)
        {
            ObjectGroupTypeLoadService srv = new ObjectGroupTypeLoadService();
            // The reader is disposed after the loop. Each row becomes one entry in read order; a
            // null GROUPNAME becomes an empty string, while a null LINKTYPE makes
            // Convert.ToDecimal throw InvalidCastException.
            using (IRDataReader reader = srv.GetDataReader(provider))
            {
                while (reader.Read())
                {
                    string PName = Convert.ToString(reader["GROUPNAME"]);
                    decimal PId = Convert.ToDecimal(reader["LINKTYPE"]);
                    ObjectGroupType curRecord = new ObjectGroupType(PName, PId);
                    this.Add(curRecord);
                }
            }
        }
    }
    /// <summary>
    /// Has no members of its own; what it reads is set only by this attribute and the base adapter.
    /// </summary>
    [RReadCollection("DOCUMENTS.GroupLinksGetCRS", Method = RReadMethod.Procedure)]
    internal class ObjectGroupTypeLoadService : RCollectionServiceAdapter
    {
    }
    #endregion Group type load
}
