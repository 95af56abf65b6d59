/*
 * Represents one subscription that links a member object, known by ID and object type, to an
 * external system. The class and property attributes map it to the EXTERNAL_SYSTEM.Subscribe_
 * save, load and delete procedures. Every getter mapped with RSavedProperty calls CheckLoad before
 * reading its field, and many setters raise a change notification. The external system and the
 * default agreement are each kept both as an ID and as a lazily resolved object, and the setters
 * keep the two in step. While a Member object is attached, MemberID and MemberTypeID come from it
 * rather than from the stored fields.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Business.ExternalSystem.Internal.Service;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.ExternalSystem
{
    ///<summary>
    ///Класс управления подпиской
    ///</summary>
    [RSavedProcedure("EXTERNAL_SYSTEM.Subscribe_Save")]
    [RLoadProcedure("EXTERNAL_SYSTEM.Subscribe_GetCRS", AutoAddErrorParam = false)]
    [RDeleteProcedure("EXTERNAL_SYSTEM.Subscribe_Delete", AutoAddErrorParam=false)]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.RInteger, SavedDirection = ParameterDirection.Input)]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.RInteger, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.RInteger, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("i07scde", "p_nSCDE", "ApplicationStateID")]
    [RSavedClassProperty("i07exid", "p_sEXID", "Name")]
    public class RExternalSystemSubscribeObject : RBusinessObject, IExternalSystemSubscribeObject
    {
        #region Fields
        /// <summary>
        /// Attached member object. When it is set, it overrides nMemberID and nMemberTypeID in the
        /// MemberID and MemberTypeID getters.
        /// </summary>
        IObject m_Member;
        /// <summary> ID класса описывающий объект ВС</summary>
        private decimal nSystemID;
        /// <summary>
        /// System cached by GetExternalSystem. Null means it has not been resolved yet or was not
        /// found, and the next read looks it up again.
        /// </summary>
        private IExternalSystem m_objExternalSystem;

        /// <summary>ID обЪекта включаемогоВ подписку (спецификация клиента, либо банковский объект)</summary>
        private decimal nMemberID;
        /// <summary>ID типа обЪекта включаемого В подписку (спецификация клиента, либо банковский объект).</summary>
        private decimal nMemberTypeID;
        private decimal nArhiveID;

        private string sDescription;
        private DateTime? dtRegister;

        /// <summary>
        /// AgreeID and objAgree are the ID and the lazily fetched object for the default agreement;
        /// DefaultAgree and AgreeID keep them consistent.
        /// </summary>
        private decimal? nAgreeID;
        private IBaseAgree objAgree;
        private decimal? nAuthPackageID;
        private decimal? nDefaultClientTypeID;
        private decimal? nDefaultDepartamentID;
        private string sFirstLogin;
        private decimal? nAuthErrorCount;
        private string sFirstCodePhrase;

        #endregion

        #region Constructor

        public RExternalSystemSubscribeObject()
            : base(false)
        {
        }

        #endregion

        #region Methods

        protected override void Initialize()
        {
            base.Initialize();
            // Tags the object with the subscription object type after the base initialization.
            SetTypeID(RObjectStandardTypes.ExternalSystemSubscribeObject);
        }

        /// <summary>
        /// Prepares a new subscription from a member ID and a type item. It marks the object as new
        /// and valid before setting the system, member ID and type, so New goes out as p_bNew
        /// through the class attribute.
        /// </summary>
        public void Create(IExternalSystem p_objExternalSystem, decimal p_nMemberID, IStandardCollectionItem p_objMemberType)
        {
            New = true;
            ApplicationStateID = RApplicationStates.Valid;

            ExternalSystem = p_objExternalSystem;
            MemberID = p_nMemberID;
            MemberType = p_objMemberType;
        }


        /// <summary>
        /// Same as the other Create, but attaches a member object whose ID and TypeID then feed
        /// MemberID and MemberTypeID.
        /// </summary>
        public void Create(IExternalSystem p_objExternalSystem, IObject member)
        {
            New = true;
            ApplicationStateID = RApplicationStates.Valid;
            ExternalSystem = p_objExternalSystem;
            Member = member;
        }

        /// <summary>
        /// Runs RGenerateFirstLoginAdapter for the current ExternalSystem on a pooled provider and
        /// returns the results only through the ref arguments; this object's own FirstLogin and
        /// FirstCodePhrase stay unchanged. The adapter throws ArgumentException if ExternalSystem
        /// resolves to null.
        /// </summary>
        public void GenerateFirstLoginAndPhrase(ref string p_sFirstLogin, ref string p_sFirstCodePhrase)
        {
            RGenerateFirstLoginAdapter service = new RGenerateFirstLoginAdapter(ExternalSystem);
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                service.Execute(provider);
            p_sFirstLogin = service.FirstLogin;
            p_sFirstCodePhrase = service.FirstCodePhrase;
        }

        #endregion

        #region IRExternalSystemSubscribeItem Members

        /// <summary> ID класса описывающий объект ВС</summary>
        [RSavedProperty("i07sysc", "p_nSYSC")]
        private decimal SystemID
        {
            get { CheckLoad(); return nSystemID; }
            // Changing the ID drops the cached system, so the next ExternalSystem read resolves it
            // from the new ID.
            set { nSystemID = value; m_objExternalSystem = null; NotifyPropertyChanged(() => ExternalSystem); }
        }

        /// <summary>
        /// Resolves and caches the system for SystemID. It first searches the member type's
        /// AvailableExternalSystems, skipping this when MemberTypeID is 0 or the type is not found,
        /// and then falls back to the business object factory. For example, with MemberTypeID 0 and
        /// SystemID 15, only the factory is asked for ID 15.
        /// </summary>
        private IExternalSystem GetExternalSystem()
        {
            if (m_objExternalSystem == null)
            {
                IExternalSystem system = null;

                //первоочередной поиск описания внешней системы
                //в дескрипторе объекта назначения подписки (если присутствует)
                if (MemberTypeID != 0)
                {
                    IType objMemberType = RTypePull.GetTypeDeclaration(MemberTypeID);
                    if (objMemberType != null)
                    {
                        system = objMemberType.AvailableExternalSystems.FirstOrDefault(p => p.ID == SystemID);
                    }
                } 
                
                //вторым шагом осуществляем поиск по всему пулу сущностных объектов (поиск более медленный, поэтому последним)
                if (system == null)
                {
                    system = RBusinessObjectFactory.Current.GetObject<IExternalSystem>(SystemID);
                }

                // A null result is stored as null, so a failed lookup is tried again on the next
                // call.
                m_objExternalSystem = system;
            }
            return m_objExternalSystem;
        }

        public IExternalSystem ExternalSystem
        {
            get
            {
                return GetExternalSystem();
            }
            set
            {
                if (m_objExternalSystem != value)
                {
                    // Writes nSystemID directly rather than through SystemID, whose setter would
                    // clear the object just assigned; null maps to ID 0.
                    m_objExternalSystem = value;
                    if (m_objExternalSystem != null)
                    {
                        nSystemID = m_objExternalSystem.ID;
                    }
                    else
                    {
                        nSystemID = 0;
                    }
                    NotifyPropertyChanged(() => ExternalSystem);
                }
            }
        }

        ///<summary>Идентификатор объекта включаемого В подписку (спецификация клиента, либо банковский объект)
        ///</summary>
        [RSavedProperty("i07mbid", "p_nMBID")]
        public decimal MemberID
        {
            get
            {
                CheckLoad();
                // Returns the attached member's ID if there is one, otherwise the stored ID. For
                // example, with nMemberID 5 and a Member whose ID is 7, the result is 7.
                return m_Member != null ? m_Member.ID : nMemberID;
            }
            set
            {
                // Only the stored field changes, so while a Member is attached this setter has no
                // visible effect, and it raises no notification.
                nMemberID = value;
            }
        }

        ///<summary>Объект включаемый в подписку (спецификация клиента, либо банковский объект)
        ///</summary>
        public IObject Member
        {
            get
            {
                return m_Member;
            }
            set
            {
                // Setting Member raises no notification, even though it changes what MemberID and
                // MemberTypeID return.
                m_Member = value;

            }
        }

        /// <summary>Тип объекта назначения подписки (Шаблон клиента, либо банковский объект)
        /// </summary>
        [RSavedProperty("i07mbst", "p_nMBST")]
        private decimal MemberTypeID 
        {
            get
            {
                CheckLoad();
                // Uses the attached member's TypeID if there is one, otherwise the stored field,
                // in the same way as MemberID.
                if (m_Member == null)
                    return nMemberTypeID;

                return m_Member.TypeID;
            }
            set
            {
                nMemberTypeID = value;
                // Notifies MemberType, because that property is derived from this ID.
                NotifyPropertyChanged("MemberType");
            }
        }

        ///<summary>Тип объекта назначения подписки (РЕ (Шаблон клиента), РБВ (банковский объект))
        ///</summary>
        public IStandardCollectionItem MemberType
        {
            get
            {
                // Looks up the item in the ObjectType standard collection; an ID of 0 or below
                // gives null. Convert.ToInt32 rounds a fractional decimal and throws
                // OverflowException outside the Int32 range.
                if (MemberTypeID > 0)
                    return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ObjectType).FindByID(Convert.ToInt32(MemberTypeID));

                return null;
            }
            set
            {
                // A null item stores 0. While a Member is attached, the getter still reports the
                // member's type, so this setter only affects the stored ID.
                if (value != null)
                    MemberTypeID = value.ID;
                else
                    MemberTypeID = 0;
                NotifyPropertyChanged(() => MemberType);
            }
        }

        ///<summary>Архивный Идентификатор подписки
        ///</summary>
        [RSavedProperty("i07_arh", "p_nARH", SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.RInteger)]
        private decimal ArhiveID
        {
            get
            {
                CheckLoad();
                return nArhiveID;
            }
            set
            {
                nArhiveID = value;
            }
        }


        ///<summary>Примечание
        ///</summary>
        [RSavedProperty("i07desc", "p_sDESC")]
        public string Description
        {
            get
            {
                CheckLoad();
                // Null is replaced by an empty string and kept; FirstLogin and FirstCodePhrase do
                // the same.
                if (sDescription == null)
                    sDescription = string.Empty;
                return sDescription;
            }
            set
            {
                sDescription = value;
                NotifyPropertyChanged(() => Description);
            }
        }


        ///<summary>Дата регистрации
        ///</summary>
        [RSavedProperty("i07dtst", "p_dtDTST")]
        public DateTime? RegisterDate
        {
            get
            {
                CheckLoad();
                return dtRegister;
            }
            set
            {
                dtRegister = value;
                NotifyPropertyChanged(() => RegisterDate);
            }
        }

        ///<summary>Идентификатор соглашения по умолчанию
        ///</summary>
        [RSavedProperty("i07agid", "p_nAGID")]
        private decimal? AgreeID
        {
            get
            {
                CheckLoad();
                return nAgreeID;
            }
            set
            {
                nAgreeID = value;
                // Clears the cached agreement so that DefaultAgree fetches it again for the new
                // ID.
                objAgree = null;
                NotifyPropertyChanged(() => DefaultAgree);
            }
        }

        ///<summary>Соглашение по умолчанию
        ///</summary>
        public IBaseAgree DefaultAgree
        {
            get
            {
                // The agreement is fetched from the factory once, when AgreeID is above 0, and
                // then cached; a null or non-positive ID gives null without a lookup.
                if (objAgree == null)
                    if (AgreeID != null)
                        if (AgreeID.Value > 0)
                            objAgree = RBusinessObjectFactory.Current.GetObject<IBaseAgree>(AgreeID.Value);
                return objAgree;
            }
            set
            {
                // The second condition handles clearing when the agreement was never fetched: with
                // objAgree null and AgreeID 12, assigning null still sets the ID to null and
                // notifies.
                if (objAgree != value || (value == null && AgreeID != null))
                {
                    objAgree = value;
                    // Sets nAgreeID directly, because the AgreeID setter would drop the object
                    // just assigned.
                    if (objAgree != null)
                        nAgreeID = objAgree.ID;
                    else
                        nAgreeID = null;
                    NotifyPropertyChanged(() => DefaultAgree);
                }
            }
        }

        ///<summary>Идентификатор пакета проверок доступа по умолчанию
        ///</summary>
        [RSavedProperty("i07apid", "p_nAPID")]
        public decimal? AuthPackageID
        {
            get
            {
                CheckLoad();
                return nAuthPackageID;
            }
            set
            {
                nAuthPackageID = value;
                NotifyPropertyChanged(() => AuthPackageID);
            }
        }


        ///<summary>Идентификатор типа клиента по умолчанию
        ///</summary>
        [RSavedProperty("i07cltp", "p_nCLTP")]
        private decimal? DefaultClientTypeID
        {
            get
            {
                CheckLoad();
                return nDefaultClientTypeID;
            }
            set
            {
                nDefaultClientTypeID = value;
            }
        }

        ///<summary>Идентификатор схемы подразделений по умолчанию
        ///</summary>
        [RSavedProperty("i07owid", "p_nOWID")]
        public decimal? DefaultDepartamentID
        {
            get
            {
                CheckLoad();
                return nDefaultDepartamentID;
            }
            set
            {
                nDefaultDepartamentID = value;
            }
        }


        ///<summary>Первоначальный логин
        ///</summary>
        [RSavedProperty("i07flgn", "p_sFLGN")]
        public string FirstLogin
        {
            get
            {
                CheckLoad();
                if (sFirstLogin == null)
                    sFirstLogin = string.Empty;
                return sFirstLogin;
            }
            set
            {
                sFirstLogin = value;
                NotifyPropertyChanged(() => FirstLogin);
            }
        }


        ///<summary>Кол-во попыток неверного входа в систему
        ///</summary>
        [RSavedProperty("i07ecnt", "p_nECNT")]
        public decimal? AuthErrorCount
        {
            get
            {
                CheckLoad();
                return nAuthErrorCount;
            }
            set
            {
                nAuthErrorCount = value;
                NotifyPropertyChanged(() => AuthErrorCount);
            }
        }


        ///<summary>Первоначальная секретная кодовая фраза
        ///</summary>
        [RSavedProperty("i07fpsw", "p_sFPSW")]
        public string FirstCodePhrase
        {
            get
            {
                CheckLoad();
                if (sFirstCodePhrase == null)
                    sFirstCodePhrase = string.Empty;
                return sFirstCodePhrase;
            }
            set
            {
                sFirstCodePhrase = value;
                NotifyPropertyChanged(() => FirstCodePhrase);
            }
        }

        #endregion

        #region IBusinessObject Members

        public void SetExternalID(string externalID)
        {
            // Name is the property that the class attributes map to column i07exid and parameter
            // p_sEXID.
            Name = externalID;
        }


        #endregion

    }
}
