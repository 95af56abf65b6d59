/*
 * Represents a certificate record that a stored-procedure persistence layer loads, saves and
 * deletes, using the mappings declared in the attributes on the class and on its properties.
 * GetCertificate asks the ID-lookup service for a certificate ID by name and system name, then
 * gets the object from the business object factory. Each mapped property getter calls CheckLoad
 * before it returns its field. The owner is held both as an ID/type pair and as a cached object,
 * and setting either side resets or refills the other. The system name is also offered as an item
 * of the ExternalSystems standard collection.
 */
using System;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Core;

namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>
    /// ID travels as an input parameter when loading and as an input/output parameter when saving,
    /// so a save can hand back the record's ID; New is sent only on save, as p_bNew, and has no
    /// column to load from.
    /// </summary>
    [RSavedClassPropertyAttribute("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Integer, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Integer, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RLoadProcedureAttribute("PROVIDER_CERTIFICATE.Certificate_GetCRS", AutoAddErrorParam = false)]
    [RSavedClassPropertyAttribute("j10name", "p_sNAME", "Name")]
    [RDeleteProcedureAttribute("PROVIDER_CERTIFICATE.Certificate_Delete", AutoAddErrorParam = false)]
    [RSavedProcedureAttribute("PROVIDER_CERTIFICATE.Certificate_Save", CallLoad = false)]
    [RSavedClassPropertyAttribute("", "p_bNew", "New", SavedOraType = DbParameterType.Integer, SavedDirection = System.Data.ParameterDirection.Input)]
    public class RCertificate : RObject 
    {
        #region private fields
        private string sPublicKey;
        private decimal? nLargeStringObjectID;
        private decimal nOwnerID;
        private long nOwnerTypeID;
        /// <summary>
        /// Cached owner object; it is rebuilt from OwnerID and OwnerTypeID, and is cleared whenever
        /// either of them is set.
        /// </summary>
        private RObject objOwner;
        private DateTime? dtStart;
        private DateTime? dtFinish;
        private string sCodePhrase;
        private string sExternalSystemName;
        private string sLogin;
        private string sPasswordHash;
        #endregion

        #region Overrides
        public RCertificate()
            : base(false)
        { }

        protected override void Initialize()
        {
            base.Initialize();
            // The base initialization runs first, then the type ID is set to the certificate type,
            // so the object is typed even before anything is loaded.
            this.SetTypeID(RObjectStandardTypes.Certificate);
        }
        #endregion

        #region public methods

        /// <summary>
        /// Получить сертификат системы по имени и прокладке
        /// </summary>
        public static RCertificate GetCertificate(string p_sName, string p_sSYSN, IRSaveProvider p_objConnection)
        {
            // The service carries both names as input parameters and receives the certificate ID
            // and any error text as output parameters once it has run.
            RCetrificateGetByNameAndSystemService GetIDSrvc = new RCetrificateGetByNameAndSystemService(p_sName, p_sSYSN);
            RCertificate Result = null;
            GetIDSrvc.Execute(p_objConnection);
            // The procedure reports failure through its error output rather than by throwing, so a
            // non-empty error text is turned into an exception here, together with its parameters.
            if (!string.IsNullOrEmpty(GetIDSrvc.Error))
            {
                throw new RGeneralException(GetIDSrvc.Error, GetIDSrvc.ErrorParams);
            }
            // The certificate itself is fetched by ID through the factory; the "as" cast yields
            // null if the factory returns an object of another type.
            Result = RBusinessObjectFactory.Current.GetObject(GetIDSrvc.CertificateID, typeof(RCertificate)) as RCertificate;
            return Result;
        }

        #endregion

        #region public properties

        [RSavedPropertyAttribute("j10pkey", "p_sPKEY")]
        public string PublicKey
        {
            get
            {
                CheckLoad();
                // A null key, for example one not yet loaded from a null column, reads as an empty
                // string, so callers never receive null.
                if (this.sPublicKey == null) { this.sPublicKey = string.Empty; }
                return this.sPublicKey;
            }
            set
            {
                this.sPublicKey = value;
                NotifyPropertyChanged(() => this.PublicKey);
            }
        }


        /// <summary>
        /// Содержимое сертификата
        /// </summary>
        [RSavedPropertyAttribute("j10sert", "p_nSERT")]
        private decimal? LargeStringObjectID
        {
            get
            {
                CheckLoad();
                return nLargeStringObjectID;
            }
            set
            {
                // Unlike the public properties, this setter raises no change notification.
                nLargeStringObjectID = value;
            }
        }

        /// <summary>
        /// Идентификатор владельца
        /// </summary>
        [RSavedPropertyAttribute("j10ptid", "p_nPTID")]
        private decimal OwnerID
        {
            get
            {
                CheckLoad();
                return nOwnerID;
            }
            set
            {
                nOwnerID = value;
                // Changing the ID drops the cached owner, so the next read of Owner fetches the
                // object that matches the new ID.
                objOwner = null;
                NotifyPropertyChanged(() => Owner);
            }
        }

        /// <summary>
        /// Тип владельца
        /// </summary>
        [RSavedPropertyAttribute("j10mbst", "p_nMBST")]
        internal long OwnerTypeID
        {
            get
            {
                CheckLoad();
                return nOwnerTypeID;
            }
            private set
            {
                nOwnerTypeID = value;
                // The cached owner is dropped here too, because the same ID under another type can
                // refer to a different object.
                objOwner = null;
                NotifyPropertyChanged(() => Owner);
            }
        }

        /// <summary>
        /// Владелец
        /// </summary>
        public RObject Owner
        {
            get
            {
                // The owner is fetched lazily, and only for a saved certificate with a positive
                // owner ID; a new certificate returns whatever object was assigned, or null.
                if (objOwner == null && !New && OwnerID > 0)
                { objOwner = RBusinessObjectFactory.Current.GetObject(OwnerID, OwnerTypeID) as RObject; }
                return objOwner;
            }
            set
            {
                if (value != null)
                {
                    // The object is cached and its ID and type are written straight into the
                    // fields; the OwnerID and OwnerTypeID setters are bypassed because they would
                    // clear the cache. For example, an owner with ID 42 and type 7 stores 42 and
                    // 7.
                    objOwner = value;
                    nOwnerID = objOwner.ID;
                    nOwnerTypeID = objOwner.TypeID;
                }
                else
                {
                    // Clearing the owner resets both ID and type to 0, and the Owner getter skips
                    // the lookup whenever the ID is 0.
                    objOwner = null;
                    nOwnerID = 0;
                    nOwnerTypeID = 0;
                }
                NotifyPropertyChanged(() => Owner);
            }
        }

        /// <summary>
        /// Дата начала действия сертификата
        /// </summary>
        [RSavedPropertyAttribute("j10dbeg", "p_dtBEG")]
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
                NotifyPropertyChanged(() => this.StartDate);
            }
        }
        /// <summary>
        /// Дата окончания действия сертификата
        /// </summary>
        [RSavedPropertyAttribute("j10dend", "p_dtEND")]
        public DateTime? FinishDate
        {
            get
            {
                CheckLoad();
                return dtFinish;
            }
            set
            {
                dtFinish = value;
                NotifyPropertyChanged(() => this.FinishDate);
            }
        }
        /// <summary>
        /// Кодовая фаза
        /// </summary>
        [RSavedPropertyAttribute("j10pswd", "p_sPSWD")]
        public string CodePhrase
        {
            get
            {
                CheckLoad();
                if (this.sCodePhrase == null) { this.sCodePhrase = string.Empty; }
                return this.sCodePhrase;
            }
            set
            {
                this.sCodePhrase = value;
                NotifyPropertyChanged(() => this.CodePhrase);
            }
        }

        /// <summary>
        /// Имя внешней системы-владельца сертификата
        /// </summary>
        [RSavedPropertyAttribute("j10sysn", "p_sSYSN")]
        private string ExternalSystemName
        {
            get
            {
                CheckLoad();
                if (this.sExternalSystemName == null) { this.sExternalSystemName = string.Empty; }
                return this.sExternalSystemName;
            }
            set
            {
                this.sExternalSystemName = value;
                // The notification names ExternalSystemConstantName, because that property is how
                // the raw name is exposed.
                NotifyPropertyChanged(() => this.ExternalSystemConstantName);
            }
        }

        /// <summary>
        /// Константное имя внешней системы-владельца сертификата
        /// </summary>
        public RStandardCollectionItem ExternalSystemConstantName
        {
            get
            {
                // An empty name returns null without looking in the collection; any other name is
                // looked up by its string ID in the ExternalSystems collection.
                if (!string.IsNullOrEmpty(ExternalSystemName))
                {
                    return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(this.ExternalSystemName);
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    // The item's StringID is what gets stored and saved; a null item stores an
                    // empty string, which the getter then reports as null.
                    ExternalSystemName = value.StringID;
                }
                else
                {
                    ExternalSystemName = string.Empty;
                }

                NotifyPropertyChanged(() => ExternalSystemConstantName);
            }
        }

        /// <summary>
        /// Имя пользователя, возможно для будущих версий
        /// </summary>
        [RSavedPropertyAttribute("j10logn", "p_sLOGN")]
        public string Login
        {
            get
            {
                CheckLoad();
                if (this.sLogin == null) { this.sLogin = string.Empty; }
                return this.sLogin;
            }
            set
            {
                this.sLogin = value;
                NotifyPropertyChanged(() => this.Login);
            }
        }
        /// <summary>
        /// Хэш пароля, возможно для будущих версий
        /// </summary>
        [RSavedPropertyAttribute("j10pshs", "p_sPSHS")]
        public string PasswordHash
        {
            get
            {
                CheckLoad();
                if (this.sPasswordHash == null) { this.sPasswordHash = string.Empty; }
                return this.sPasswordHash;
            }
            set
            {
                this.sPasswordHash = value;
                NotifyPropertyChanged(() => this.PasswordHash);
            }
        }

        #endregion

        #region protected methods

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider pConnection)
        {
            // The checks add to the collection returned by the base validation, and none of them
            // stops early, so a single save attempt can report all three problems together.
            IErrorCollection Result = base.VirtValidateBeforeSaving(pConnection);

            if (String.IsNullOrEmpty(this.Name))
            {
                Result.Add(new RError(null, "Не указан идентификатор сертификата"));
            }

            // This checks Owner, so a saved certificate that only has an owner ID loads its owner
            // before the check.
            if (this.Owner == null)
            {
                Result.Add(new RError(null, "Не выбран владелец сертификата"));
            }


            // This checks the raw stored name rather than ExternalSystemConstantName, so a name
            // that is missing from the collection still passes.
            if (String.IsNullOrEmpty(this.ExternalSystemName))
            {
                Result.Add(new RError(null, "Не выбрано константное имя внешней системы"));
            }

            return Result;
        }

        #endregion
    }
}
