/*
 * Models a signature holder of a legal entity as a persisted object, with loading, saving and
 * deleting bound by class attributes to named procedures. Each stored column sits in a backing
 * field. Most getters call CheckLoad before returning a field, so reading a property can trigger
 * the load. Post and SignLevel turn stored numeric ids into lookup items. IsSignMono packs a flag
 * into the first character of Flag. Before saving, each validateable property is read by
 * reflection, and any null value other than Name is reported as required. The two collection
 * classes hold the inputs for reading lists by legal entity plus a date, or by legal entity plus a
 * client.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Collection;
using QUARATOR.Business.Client;

namespace QUARATOR.Business.Legal
{
    /// <summary>
    /// Представляет легальные подписи
    /// </summary>
    /// 
    [RSavedProcedure("LEGAL.saveLegalPostPerson")]
    [RSavedClassProperty(nameof(New), "p_bNEW", SavedOraType = DbParameterType.Decimal)]
    [RSavedClassProperty(nameof(ID), "ID", "p_nOBID", "p_nOBID", LoadOraType = DbParameterType.Decimal, SavedOraType = DbParameterType.Decimal)]
    [RLoadProcedure("LEGAL.getLegalPostPerson")]
    [RDeleteProcedure("LEGAL.DeleteLegalPostPerson")]

    public class RLegalPostPerson : RObject
    {
        /// <summary>
        /// Backing fields for the mapped columns; they are read only through getters that call
        /// CheckLoad first.
        /// </summary>
        private decimal? _poid;
        private RClient _objClient;
        private ILegal _owner;
        private int _stat;
        private decimal? _levl;
        private string _flag;
        private DateTime? _dbeg;
        private DateTime? _dend;

        #region ctor
        /// <summary>
        /// Sets the object type to the legal-post kind and starts STAT at 0. The owner constructor
        /// chains here, so both constructors share this setup.
        /// </summary>
        public RLegalPostPerson() : base(false)
        {
            TypeID = (long)RObjectStandardTypes.rotLegalPost;
            STAT = 0;
        }

        /// <summary>
        /// Assigns the owner through the property, so a change notification is raised.
        /// </summary>
        public RLegalPostPerson(ILegal owner)
            : this()
        {
            Owner = owner;
        }
        #endregion ctor

        /// <summary>
        /// Private raw post id. Its setter raises a change for Post because Post is derived from
        /// this value.
        /// </summary>
        [RSavedProperty("T95POID", "p_nPOID")]
        decimal? Poid
        {
            get { CheckLoad(); return _poid; }
            set
            {
                _poid = value;
                RaisePropertyChanged(() => Post);
            }
        }

        [RValidateProperty]
        public IStandardCollectionItem Post
        {
            get
            {
                // With no id, Post is null. Otherwise the decimal id is converted with
                // Convert.ToInt32, which rounds and throws OverflowException outside the int
                // range, and the result is looked up in the LegalPost user collection.
                if (!Poid.HasValue)
                    return null;
                return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.LegalPost).FindByID(Convert.ToInt32(Poid.Value));
            }
            set
            {
                // A non-null item stores its ID, and null clears the id, so Post and Poid always
                // agree.
                if (value != null)
                    Poid = value.ID;
                else
                    Poid = null;
                RaisePropertyChanged(() => Post);
            }
        }

        [RValidateProperty]
        [RSavedProperty("T95CLID", "p_nCLID", nameof(ID))]
        public RClient Client
        {
            // An empty RClient(false) is created before CheckLoad, so this getter does not hand
            // back null even after Client is set to null.
            get
            {
                if (_objClient == null)
                    _objClient = new RClient(false);
                CheckLoad();
                return _objClient;
            }
            set
            {
                _objClient = value;
                RaisePropertyChanged(() => Client);
            }
        }

        [RSavedProperty("T95JPID", "p_nJPID", nameof(ID))]
        public ILegal Owner
        {
            // Same lazy pattern as Client: if no owner is set, a fresh RLegal is created before
            // the load check.
            get
            {
                if (_owner == null)
                    _owner = new RLegal();
                CheckLoad();
                return _owner;
            }
            set
            {
                _owner = value;
                RaisePropertyChanged(() => Owner);
            }
        }

        #region STAT
        /// <summary>
        /// The setter is protected; in this class STAT is only written by the constructor, which
        /// sets it to 0.
        /// </summary>
        [RSavedProperty("T95STAT")]
        public int STAT
        {
            get
            {
                CheckLoad();
                return _stat;
            }
            protected set
            {
                _stat = value;
            }
        }
        #endregion STAT

        #region Levl
        /// <summary>
        /// Private raw sign-level id that backs SignLevel; its setter raises no notification of its
        /// own.
        /// </summary>
        [RSavedProperty("T95LEVL", "p_nLEVL")]
        decimal? Levl
        {
            get { CheckLoad(); return _levl; }
            set
            {
                _levl = value;
            }
        }

        [RValidateProperty]
        public IStandardCollectionItem SignLevel
        {
            // Resolves the stored level through the shared, cached sign-level collection in
            // SignLevelCollectionPull.
            get
            {
                if (!Levl.HasValue)
                    return null;
                return SignLevelCollectionPull.SignLevelItem(Convert.ToInt32(Levl.Value));
            }
            set
            {
                // Any level other than 1 clears the mono-sign flag. A null level also clears it,
                // because null != 1 is true for a nullable decimal. For example, choosing level 2
                // sets the first character of Flag to "0".
                Levl = value == null ? null : (decimal?)value.ID;
                if (Levl != 1) IsSignMono = false;
                RaisePropertyChanged(() => SignLevel);
            }
        }
        #endregion

        #region FLAG
        /// <summary>
        /// Private flag string whose first character is read by IsSignMono; the setter notifies
        /// IsSignMono as the dependent property.
        /// </summary>
        [RSavedProperty("T95FLAG", "p_sFLAG")]
        string Flag
        {
            get
            {
                CheckLoad();
                return _flag;
            }
            set
            {
                _flag = value;
                RaisePropertyChanged(() => IsSignMono);
            }
        }


        public bool IsSignMono
        {
            get
            {
                // True only when the first character is "1": "10" gives true, while "01", "" and
                // null give false.
                return !string.IsNullOrEmpty( Flag) && Flag.Length > 0 &&
                    Flag.Substring(0,1) == "1";
            }
            set
            {
                // Replaces only the first character and keeps the rest. For example, setting true
                // on "0AB" gives "1AB", and setting it on an empty Flag gives "1".
                var v = value ? "1" : "0";
                Flag = string.IsNullOrEmpty(Flag)
                   ? v
                   : v + Flag.Remove(0, 1);
            }
        }
        #endregion

        #region DateBegin

        [RSavedProperty("T95DBEG", "P_dDBEG")]
        public DateTime? DateBegin
        {
            get
            {
                CheckLoad();
                return _dbeg;
            }
            set
            {
                _dbeg = value;
                RaisePropertyChanged(() => this.DateBegin);
            }
        }

        #endregion DateBegin
        #region DateEnd

        [RSavedProperty("T95DEND", "P_dDEND")]
        public DateTime? DateEnd
        {
            get
            {
                CheckLoad();
                return _dend;
            }
            set
            {
                _dend = value;
                RaisePropertyChanged(() => this.DateEnd);
            }
        }

        #endregion DateEnd
        #region TempDATE
        /// <summary>
        /// Has no column name and only a delete-parameter name, so this value goes to the delete
        /// procedure as P_dOPDT. It is not loaded, and no CheckLoad runs here.
        /// </summary>
        [RSavedProperty("", DeleteName = "P_dOPDT")]
        public DateTime? DateTemp { get; set; }
        #endregion

        #region VirtCheckValue override
        /// <summary>
        /// Base errors come first. Name is exempt from the extra rule, and every other null value
        /// adds a "TEXT" error saying the field must be filled.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);
            if (propName == nameof(Name))
                return errors;
            if (propValue == null)
                errors.Add(new RError("TEXT", "Заполнение обязательно!"));
            return errors;
        }
        #endregion VirtCheckValue override

        #region VirtValidateBeforeSaving override
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection er = base.VirtValidateBeforeSaving ( provider);
            // Reads each validateable property by reflection. These reads go through the getters,
            // so they may trigger CheckLoad, and Client and Owner return placeholders rather than
            // null.
            foreach (PropertyInfo item in GetValidateableProperties(this.GetType()))
            {
                er.AddRange(VirtCheckValue(item.Name, item.GetValue(this, null)));
            }
            return er;
        }
        #endregion VirtValidateBeforeSaving override
    }

    /// <summary>
    /// Представляет коллекцию подписей юридического лица
    /// </summary>
    [RReadCollection("LEGAL.getLegalPosts", ColID = "T95OBID")]
    public class RLegalPostPersonCollection : RObjectCollection<RLegalPostPerson>
    {
        /// <summary>
        /// Конструктор, позволяет создавать коллекцию
        /// </summary>
        /// <param name="id">Идентификатор юридического лица</param>
        /// <param name="tempdate">Дата актуальности</param>
        public RLegalPostPersonCollection(decimal id, DateTime tempdate)
        {
            // Only stores the query inputs; unlike the named-value collections, this constructor
            // does not call Load.
            LegalId = id;
            DateEffective = tempdate;
        }

        /// <summary>
        /// Идентификатор юридического лица
        /// </summary>
        [RServiceProperty("p_nJPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal LegalId { get; set; }
        /// <summary>
        /// Дата актуальности
        /// </summary>
        [RServiceProperty("p_dOPDT", Direction = ParameterDirection.Input, OutDbType = DbParameterType.DateTime)]
        public DateTime DateEffective { get; set; }

    }
    /// <summary>
    /// Представляет коллекцию  Подписей Юр лица
    /// </summary>
    [RReadCollection("LEGAL.GetLegalPostsHistory", ColID = "T95OBID")]
    public class RLegalSignHistoryCollection : RObjectCollection<RLegalPostPerson>
    {
        /// <summary>
        /// Конструктор, позволяет создавать коллекцию
        /// </summary>
        public RLegalSignHistoryCollection(decimal jpid, decimal clid)
        {
            // Stores both keys for the history query; no loading happens in the constructor.
            LegalId = jpid;
            ClientId = clid;
        }

        /// <summary>
        /// Идентификатор юридического лица
        /// </summary>
        [RServiceProperty("p_nJPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal LegalId { get; set; }
        /// <summary>
        /// Идентификатор клиента
        /// </summary>
        [RServiceProperty("p_nCLID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal ClientId { get; set; }
    }

    /// <summary>
    /// Static cache for the sign-level lookup that SignLevel uses.
    /// </summary>
    public static class SignLevelCollectionPull
    {
        #region SignLevelCollection

        private static IStandardCollection _signLevelCollection;

        public static IStandardCollection SignLevelCollection
        {
            get
            {
                // Built once, on first access, from the standard sign-level collection; later
                // calls return the same instance.
                if (_signLevelCollection == null)
                {
                    _signLevelCollection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SignLevel);
                    _signLevelCollection.Concat(RUserCollectionPull.GetUserCollection(RUserCollectionTypes.SignLevel));
                }
                return _signLevelCollection;
            }
        }
        #endregion SignLevelCollection

        /// <summary>
        /// Converts a level id to its lookup item and returns whatever FindByID yields for that id.
        /// </summary>
        public static IStandardCollectionItem SignLevelItem(int ID)
        {
            return SignLevelCollection.FindByID(ID);
        }

    }
}
