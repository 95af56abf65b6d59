/*
 * Models a bank record and its correspondent-account links on top of the business-object factory.
 * RBank maps columns of table t70 and is loaded, saved and deleted through the BANK procedures
 * named in its attributes. Its addresses, contact info and intermediary-bank links are loaded
 * lazily per instance and dropped on refresh. RIntermediaryBank describes one account an owner
 * bank holds in another bank in a currency, and RIntermediaryBankCollection reads those links for
 * an owner; RBank edits its cached link collection only through its Add, Delete and Save methods.
 * Banks come from RBusinessObjectFactory.Current by ID, by a BIK lookup that falls back to SQL, or
 * in bulk through RBankCollection, and a row read directly is applied to the factory instance only
 * when that instance is not yet loaded. The file ends with a service adapter for a department
 * query and a static method that builds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core;
using QUARATOR.Business.Address;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Core;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Банк (корреспондент).
    /// </summary>
    [RBusinessFactoryCacheable]

    [RLoadProcedure("BANK.GetBank",
   AutoAddErrorParam = false)]

    [RSavedClassProperty("p_nBNCD", "ID",
   LoadOraType = DbParameterType.Decimal,
   LoadDirection = System.Data.ParameterDirection.Input,
   SavedOraType = DbParameterType.Decimal,
   SavedDirection = System.Data.ParameterDirection.InputOutput,
   DeleteName = "p_nBNCD")]

    [RSavedClassProperty("", "p_bNew", "New",
   SavedOraType = DbParameterType.Decimal,
   SavedDirection = System.Data.ParameterDirection.Input)]

    [RSavedClassProperty("t70bnnm", "p_sBNNM", "Name")]

    [RSavedProcedure("BANK.SaveBank", CallLoad = false)]

    [RDeleteProcedure("BANK.DeleteBank")]
    public class RBank : RObject, IBank
    {
        #region Формат класса

        #region Fields

        private string sBIK;
        private string sINFO;
        private string sREGN;
        private string sINN;
        private string sSWIFT;
        private string sLoroAccount;

        private string m_sOKPO;
        private RAddressCollection m_Addresses;
        private string sEnglishName;

        private RIntermediaryBankCollection intermediaryBanks;
        private string loroAccountStateCode;

        private int nARHU;
        private RContactInfoCollection _ContactInfoCollection;

        /// <summary>
        /// Backing field for Empty; null until Empty is first read.
        /// </summary>
        private static RBank m_Empty = null;
        #endregion

        #region Constructors / Destructor

        /// <summary>
        /// Shared placeholder bank with ID 0 and name "&lt;Нет&gt;", built on first read with the
        /// loaded flag set to true; every later read returns that same instance.
        /// </summary>
        public static RBank Empty
        {
            get
            {
                return RBank.m_Empty ?? (RBank.m_Empty = new RBank(0m, "<Нет>", true));
            }
        }

        /// <summary>
        /// Delegates straight to the factory, so caching and creation of the instance follow the
        /// factory's rules for this ID.
        /// </summary>
        public static IBank GetBank(decimal nSBCD)
        {
            IBank colBank = null;

            colBank = RBusinessObjectFactory.Current.GetObject<IBank>(nSBCD);

            return colBank;
        }

        /// <summary>
        /// Получить банк по его БИК
        /// </summary>
        public static IBank GetBankByBIK(string bik)
        {
            IBank bank = null;

            // First pass over every IBank the factory returns, using a case-insensitive compare; a
            // null bik matches a bank whose BIK is null, since string.Compare treats two nulls as
            // equal.
            ICollection<IBank> banks = RBusinessObjectFactory.Current.GetAllObjects<IBank>();
            if (banks != null)
            {
                foreach (IBank b in banks)
                {
                    if (string.Compare(b.BIK, bik, true) == 0)
                    {
                        bank = b;
                        break;
                    }
                }
            }

            // Fallback when no bank matched: t70 is queried by T70BBIK and only the first row is
            // used, so other rows with the same BIK are ignored. The factory instance for that
            // row's t70bncd is filled from the same row; with no row the method returns null.
            if (bank == null)
            {
                string sql = RBank.SQLStatement_Select
                    + " WHERE T70BBIK = :sBIK";
                RBaseCommand command = new RBaseCommand(sql);
                command.Parameters.Add("sBIK", bik);
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    using (IRDataReader dr = provider.ExecuteReader(command.SQL, command.Parameters))
                    {
                        if (dr.Read())
                        {
                            decimal id = Convert.ToDecimal(dr["t70bncd"]);

                            bank = RBusinessObjectFactory.Current.GetObject<IBank>(id);
                            bank.Load(dr);
                        }
                    }
                }
            }

            return bank;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса RBank с определыенным id и названием и с состоянием IsLoad = false
        /// Данный конструктор не стоит вызывать напрямую, чтобы создать экземпляр этого класса, используйте статический метод GetBank
        /// </summary>
        /// <param name="id">id объекта</param>
        /// <param name="name">название объекта</param>
        public RBank(decimal id, string name) : base(id, name)
        {
            Initialize();
            this.Name = name;
            this.ID = id;

        }

        /// <summary>
        /// Инициализирует новый экземпляр класса RBank с определыенным id и названием и с состоянием IsLoad = loaded
        /// </summary>
        /// <param name="id">id объекта</param>
        /// <param name="name">название объекта</param>
        /// <param name="loaded">true - данные по умолчанию считаются закгруженными, false - данные считаються устаревшими и должны бытть загружены</param>
        internal RBank(decimal id, string name, bool loaded)
            : base(id, name)
        {
            Initialize();
            // Written after Initialize, so within this constructor the given value is the last
            // write to the loaded flag.
            this._IsLoad = loaded;
            this.Name = name;
            this.ID = id;
        }

        /// <summary>
        /// Used by the correspondent subclass below; the name is passed as an empty string.
        /// </summary>
        internal RBank(decimal id)
            : this(id, string.Empty)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса RBank с состоянием IsLoad = false
        /// Данный конструктор не стоит вызывать напрямую, чтобы создать экземпляр этого класса, используйте статический метод GetBank
        /// </summary>
        public RBank() : base(false)
        {
            Initialize();
        }

        /// <summary>
        /// New is set only when isNew is true; with false the object keeps whatever the base
        /// constructor set.
        /// </summary>
        public RBank(bool isNew)
            : base(isNew)
        {
            Initialize();
            if (isNew)
            {
                this.New = isNew;
            }
        }
        #endregion // Constructors / Destructor

        #region RObject Members
        /// <summary>
        /// Virtual and called from every RBank constructor, so a subclass override runs there too
        /// and can replace the type set here. Only BIK, SWIFT and LoroAccount start as empty
        /// strings; INN, INFO, REGN, OKPO and EnglishName stay null until assigned or loaded.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.Bank);

            sBIK = string.Empty;
            sSWIFT = string.Empty;
            sLoroAccount = string.Empty;
        }

        /// <summary>
        /// Base query over table t70, shared by GetBankByBIK, which appends a WHERE on T70BBIK, and
        /// RBankCollection.Load, which appends an ORDER BY.
        /// </summary>
        internal static string SQLStatement_Select = "SELECT * FROM t70";
        #endregion // RObject Members

        #region RB2K Properties
        /// <summary>ИНН банка</summary>
        [RSavedProperty("t70innm", "p_sINNM")]
        public string INN
        {
            // Getters of these mapped properties call CheckLoad before reading the field; setters
            // only assign the field and, unlike OKPO, EnglishName and LoroAccountStateCode, raise
            // no change notification.
            get { CheckLoad(); return sINN; }
            set { sINN = value; }
        }

        /// <summary>Город (населенный пункт, Московская обл.)</summary>
        [RSavedProperty("t70info", "p_sINFO")]
        public string INFO
        {
            get { CheckLoad(); return sINFO; }
            set { sINFO = value; }
        }

        /// <summary>Регистрационный номер или код банка</summary>
        [RSavedProperty("t70regn", "p_sREGN")]
        public string REGN
        {
            get { CheckLoad(); return sREGN; }
            set { sREGN = value; }
        }

        /// <summary>БИК</summary>
        [RSavedProperty("T70BBIK", "p_sBBIK")]
        public string BIK
        {
            get { CheckLoad(); return sBIK; }
            set { sBIK = value; }
        }

        /// <summary>Идентификатор (код) клиента SWIFT</summary>
        [RSavedProperty("t70swif", "p_sSWIFT")]
        public string SWIFT
        {
            get { CheckLoad(); return sSWIFT; }
            set { sSWIFT = value; }
        }

        /// <summary>Номер корр. счета в банке</summary>
        [RSavedProperty("t70bkac", "p_sBKAC")]
        public string LoroAccount
        {
            get { CheckLoad(); return sLoroAccount; }
            set { sLoroAccount = value; }
        }

        /// <summary>ОКПО</summary>
        [RSavedProperty("T70OKPO", "p_sOKPO")]
        public string OKPO
        {
            get { CheckLoad(); return m_sOKPO; }
            set
            {
                m_sOKPO = value;
                NotifyPropertyChanged(() => OKPO);
            }
        }

        /// <summary>Английское название</summary>
        [RSavedProperty("T70BNEN", "p_sBNEN")]
        public string EnglishName
        {
            get { CheckLoad(); return sEnglishName; }
            set
            {
                sEnglishName = value;
                this.NotifyPropertyChanged(() => EnglishName);
            }
        }
        /// <summary>Код Состояния счета в 103-сообщений</summary>
        [RSavedProperty("T70SCDA", "p_sSCDA")]
        public string LoroAccountStateCode
        {
            get
            {
                CheckLoad();
                // Null is replaced by an empty string and stored back, so readers never get null.
                if (string.IsNullOrEmpty(loroAccountStateCode))
                {
                    loroAccountStateCode = string.Empty;
                }
                return loroAccountStateCode;
            }
            set
            {
                loroAccountStateCode = value;
                NotifyPropertyChanged(() => LoroAccountStateCode);
            }
        }

        [RSavedProperty("t70_arh", "p_nARHU")]
        private int ARHU
        {
            get { CheckLoad(); return nARHU; }
            set { nARHU = value; }
        }
        #endregion

        #region Дополнительные члены класса - банка

        /// <summary>Адреса банка</summary>
        public RAddressCollection Addresses
        {
            get
            {
                // Created and loaded on first read, then reused until OnRefresh clears it.
                if (m_Addresses == null)
                {
                    m_Addresses = new RAddressCollection(this);
                    m_Addresses.Load();
                }
                return m_Addresses;
            }
        }

        /// <summary>Коллекция контактной информации</summary>
        public RContactInfoCollection ContactInfoCollection
        {
            get
            {
                if (_ContactInfoCollection == null)
                {
                    // Same lazy pattern as Addresses; also cleared by OnRefresh.
                    _ContactInfoCollection = new RContactInfoCollection(this, false);
                    _ContactInfoCollection.Load();
                }

                return _ContactInfoCollection;
            }
        }

        /// <summary>Страна в юр. адресе банка</summary>
        public RCountry Country
        {
            // Reading goes through BankJurAddress, so it can add a new empty legal address to
            // Addresses as a side effect.
            get { CheckLoad(); return this.BankJurAddress.Country; }
            set
            {
                this.BankJurAddress.Country = value;
                // The notification names Addresses rather than Country, since the value is stored
                // in the address.
                this.RaisePropertyChanged(() => Addresses);
            }
        }

        /// <summary>Юридический адрес банка</summary>
        public RAddress BankJurAddress
        {
            get
            {
                // The legal address is the entry in Addresses with address type 1.
                RAddress banjurAddress = Addresses.FindByAddressType(1);
                if (banjurAddress == null)
                {
                    // None found: a new address is built and its type is taken from the address
                    // types for this object's TypeID whose Type is 1. It joins Addresses only when
                    // such a type exists; otherwise it is returned detached and a fresh one is
                    // built on every read.
                    banjurAddress = new RAddress();
                    banjurAddress.New = true;
                    banjurAddress.AddressType = RAddressCollectionPull.GetAddressTypeCollection((decimal)this.TypeID)
                        .Where(p => p.Type == 1).FirstOrDefault();
                    if (banjurAddress.AddressType != null)
                    {
                        Addresses.Add(banjurAddress);
                    }
                }

                return banjurAddress;
            }
        }

        /// <summary>
        /// Drops the three lazily loaded collections so their next read loads them again.
        /// </summary>
        protected override void OnRefresh()
        {
            base.OnRefresh();

            intermediaryBanks = null;
            m_Addresses = null;
            this._ContactInfoCollection = null;
        }

        /// <summary>
        /// Удаляет RIntermediaryBank из IntermediaryBanks
        /// </summary>
        /// <param name="IntermediaryBank"></param>
        public void DeleteIntermediaryBank(RIntermediaryBank IntermediaryBank)
        {
            // A link not yet saved is simply removed from the cached collection; a saved one is
            // only flagged Deleted, which hides it from IntermediaryBanks while it stays in the
            // cache for SaveIntermediaryBanks. Works on the cached field, so IntermediaryBanks
            // must have been read first.
            if (IntermediaryBank.New)
            {
                intermediaryBanks.Remove(IntermediaryBank);
            }
            else
            {
                IntermediaryBank.Deleted = true;
            }
            NotifyPropertyChanged(() => IntermediaryBanks);
        }

        /// <summary>
        /// Добавляет RIntermediaryBank в IntermediaryBanks
        /// </summary>
        /// <param name="IntermediaryBank"></param>
        public void AddIntermediaryBank(RIntermediaryBank IntermediaryBank)
        {
            // Uses the cached collection directly. It stays null until IntermediaryBanks has been
            // read once, so that read is made here first when needed.
            if (intermediaryBanks == null)
            {
                RIntermediaryBankCollection loaded = IntermediaryBanks;
            }
            // Added to the cached collection itself; adding to the value of IntermediaryBanks
            // would not last, since that getter builds a new copy on every read.
            intermediaryBanks.Add(IntermediaryBank);
            NotifyPropertyChanged(() => IntermediaryBanks);
        }

        ICollection<IAddress> IBank.Addresses
        {
            // A new list is built on each read, so changes to it do not reach the address
            // collection.
            get { return new List<IAddress>(Addresses); }
        }

        /// <summary>
        /// Сохраняет банки-корреспонденты
        /// </summary>
        public void SaveIntermediaryBanks(IRSaveProvider provider)
        {
            // Hands the cached collection, including entries flagged by DeleteIntermediaryBank, to
            // its Save; the cache must already have been filled by reading IntermediaryBanks.
            intermediaryBanks.Save(provider);
        }

        /// <summary>
        /// Удаляет адреса банка
        /// </summary>
        /// <param name="provider"></param>
        public void DeleteAddresses(IRSaveProvider provider)
        {
            // Every address is flagged Deleted first, then the whole collection is passed to Save
            // in one call.
            foreach (RAddress address in Addresses)
            {
                address.Deleted = true;
            }
            Addresses.Save(provider);
        }

        /// <summary>
        /// Метод для удаления записей из коллекции ContactInfo, после этого необходимо записать изменения путем вызова метода Save()
        /// </summary>
        public void DeleteContactInfo(IRSaveProvider provider)
        {
            foreach (IContactInfo info in ContactInfoCollection)
            {
                info.Deleted = true;
            }
            // Contact info is removed through DeleteDeleted with the provider rather than through
            // Save.
            ContactInfoCollection.DeleteDeleted(provider);
        }

        public void DeleteIntermediaryBanks(IRSaveProvider provider)
        {
            // Flags every cached link, including ones already flagged, and saves the collection;
            // like the methods above it relies on the cache having been filled.
            foreach (RIntermediaryBank inBank in intermediaryBanks)
            {
                inBank.Deleted = true;
            }
            intermediaryBanks.Save(provider);
        }

        /// <summary>Банки корреспонденты которые находятся в р/с этого банка</summary>
        public RIntermediaryBankCollection IntermediaryBanks
        {
            get
            {
                // The cache is filled once from the database; each read returns a new collection
                // with only the entries not flagged Deleted, built from a sequence so its Owner is
                // not set.
                CheckLoad();
                if (intermediaryBanks == null)
                {
                    intermediaryBanks = new RIntermediaryBankCollection(this);
                    intermediaryBanks.Load();
                }
                return new RIntermediaryBankCollection(intermediaryBanks.Where(p => !p.Deleted));
            }
        }

        ICollection<IIntermediaryBank> IBank.IntermediaryBanks
        {
            // Plain list copy of the filtered snapshot.
            get { return new List<IIntermediaryBank>(IntermediaryBanks); }
        }

        IAddress IBank.BankJurAddress
        {
            get
            {
                return BankJurAddress;
            }
        }


        ICountry IBank.Country
        {
            get
            {
                return Country;
            }
            set
            {
                // Because of the cast, an ICountry that is not an RCountry throws
                // InvalidCastException.
                Country = (RCountry)value;
            }
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Наследник RБанк для работы с корреспондентами.
    /// </summary>
    public class RBankСoresspondent : RBank
    {
        #region Конструкторы
        public RBankСoresspondent(decimal id)
            : base(id)
        {
        }
        #endregion Конструкторы

        #region RObject Members
        /// <summary>
        /// Runs from the RBank constructors because Initialize is virtual: base.Initialize sets the
        /// Bank type and string defaults, then the type is replaced with BankCorrespondent. For
        /// example, constructing with id 5 goes through RBank(5, "") and ends with type
        /// BankCorrespondent.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.BankCorrespondent);
        }

        #endregion // RObject Members
    }

    /// <summary>
    /// Представление банка-корреспондента/Представление банка-выгодоприобретателя
    /// </summary>
    [RSavedClassProperty("t71bpos", "", "IntermediaryID")]

    [RSavedClassProperty("t71bncd", "", "OwnerID")]

    [RSavedClassProperty("p_nBNCD", "", "OwnerID",
    LoadOraType = DbParameterType.Decimal,
    LoadDirection = System.Data.ParameterDirection.Input)]

    [RSavedClassProperty("t71acrc", "", "CurrencyID")]

    [RSavedClassProperty("p_nBPOS", "", "IntermediaryID",
    LoadOraType = DbParameterType.Decimal,
    LoadDirection = System.Data.ParameterDirection.Input)]

    [RSavedClassProperty("p_nACRC", "", "CurrencyID",
    LoadOraType = DbParameterType.Decimal,
    LoadDirection = System.Data.ParameterDirection.Input)]

    [RSavedClassProperty("", "p_bNew", "New",
    SavedOraType = DbParameterType.Decimal,
    SavedDirection = System.Data.ParameterDirection.Input)]

    [RSavedProcedure("BANK.SaveIntermediaryBank", CallLoad = false)]

    [RLoadProcedure("CB_BANKS.IntermediaryBank_GetCRS",
       AutoAddErrorParam = false, ThisOnly = true)]

    [RDeleteProcedure("BANK.DeleteIntermediaryBank")]
    public class RIntermediaryBank : RBaseObject, IIntermediaryBank
    {
        #region Format
        #region Fields
        /// <summary>
        /// Holds the owner ID set by Owner's setter and mapped to t71bncd by the class attributes;
        /// nBPOS and nACRC likewise back IntermediaryID and CurrencyID for t71bpos and t71acrc.
        /// </summary>
        public decimal nBNCD;
        private decimal nBPOS;
        private decimal nACRC;

        /// <summary>
        /// Банк, в счет которого открыт счет в другом банке
        /// </summary>
        private RBank owner;
        /// <summary>
        /// Банк в котором открыт у другого счет
        /// </summary>
        private RBank intermediary;
        private RCurrency currency;
        private string info;
        private string accountNumber;
        private int nARHU;
        #endregion
        #region Конструкторы
        /// <summary>
        /// New link for the given owner; the Owner setter copies the owner's ID into OwnerID.
        /// </summary>
        public RIntermediaryBank(RBank owner)
            : base(true)
        {
            Owner = owner;
        }

        public RIntermediaryBank()
        {
        }

        /// <summary>
        /// For a new link, a new RBank created with isNew true is attached as Intermediary, and its
        /// ID is copied into IntermediaryID.
        /// </summary>
        public RIntermediaryBank(bool isNew) : base(isNew)
        {
            if (New)
            {
                Intermediary = new RBank(true);
            }
        }
        #endregion 
        #region Свойства
        private decimal OwnerID
        {
            get { CheckLoad(); return nBNCD; }
            set { nBNCD = value; }
        }

        private decimal IntermediaryID
        {
            get { CheckLoad(); return nBPOS; }
            set { nBPOS = value; }
        }      

        public RBank Owner
        {
            get
            {
                CheckLoad();
                if (owner == null)
                {
                    // Resolved through the factory by OwnerID on first read and cached; the as
                    // cast gives null when the factory object is not an RBank.
                    owner = RBusinessObjectFactory.Current.GetObject(OwnerID, typeof(RBank)) as RBank;
                }
                return owner;
            }
            set
            {
                // Setting null clears the cache but keeps OwnerID, so the next read fetches the
                // bank for the old ID again.
                owner = value;
                if (owner != null)
                {
                    OwnerID = owner.ID;
                }
                NotifyPropertyChanged(() => Owner);
            }
        }

        public RBank Intermediary
        {
            get
            {
                CheckLoad();
                if (intermediary == null)
                {
                    // Same lazy lookup as Owner, keyed by IntermediaryID; setting null likewise
                    // keeps the old ID.
                    intermediary = RBusinessObjectFactory.Current.GetObject(IntermediaryID, typeof(RBank)) as RBank;
                }
                return intermediary;
            }
            set
            {
                intermediary = value;
                if (intermediary != null)
                {
                    IntermediaryID = intermediary.ID;
                }
                NotifyPropertyChanged(() => Intermediary);
            }
        }

        public RCurrency Currency
        {
            get
            {
                CheckLoad();
                if (currency == null)
                {
                    // Keyed by CurrencyID, which, unlike OwnerID and IntermediaryID, does not call
                    // CheckLoad.
                    currency = RBusinessObjectFactory.Current.GetObject(CurrencyID, typeof(RCurrency)) as RCurrency;
                }
                return currency;
            }
            set
            {
                // Only the cached object changes; CurrencyID keeps its value, so Equals is not
                // affected by this setter.
                currency = value;
                NotifyPropertyChanged(() => Currency);
            }
        }

        /// <summary>
        /// Checks the second set of values, CurrencyID2 and IntermediaryID2, which Currency2 and
        /// Intermediary2 edit, plus AccountNumber; an empty result means every check passed.
        /// </summary>
        public RErrorCollection Validate()
        {
            RErrorCollection errors = new RErrorCollection();

            if (CurrencyID2 == 0)
            {
                errors.Add(new RError("", "Не задана валюта счета"));
            }

            if (IntermediaryID2 == 0)
            {
                errors.Add(new RError("", "Не задан банк в котором открыт счет"));
            }

            if (AccountNumber == null || AccountNumber == "")
            {
                errors.Add(new RError("", "Не задан номер счета"));
            }

            return errors;
        }

        /// <summary>
        /// Computed from the current Owner rather than stored, giving 0 when there is none; it
        /// supplies p_nBNCD for both save and delete.
        /// </summary>
        [RSavedProperty("", "p_nBNCD", DeleteName = "p_nBNCD")]
        private decimal OwnerID2
        {
            get
            {
                if (Owner != null)
                    return Owner.ID;
                return 0;
            }
        }

        /// <summary>
        /// IntermediaryID2 and CurrencyID2 are auto-properties kept apart from nBPOS and nACRC;
        /// they are what Intermediary2, Currency2 and Validate read and write.
        /// </summary>
        [RSavedProperty("t71bpos", "p_nBPOS", DeleteName = "p_nBPOS")]
        private decimal IntermediaryID2
        {
            get;
            set;
        }

        [RSavedProperty("t71acrc", "p_nACRC", DeleteName = "p_nACRC")]
        private decimal CurrencyID2
        {
            get;
            set;
        }

        public RBank Intermediary2
        {
            get
            {
                CheckLoad();
                // ID 0 means no bank; otherwise the bank is fetched from the factory on every
                // read, with nothing cached here.
                if (IntermediaryID2 == 0)
                    return null;
                
                return RBusinessObjectFactory.Current.GetObject(IntermediaryID2, typeof(RBank)) as RBank;
            }
            set
            {
                if (value != null)
                    IntermediaryID2 = value.ID;
                else
                    IntermediaryID2 = 0;
                NotifyPropertyChanged(() => Intermediary2);
            }
        }

        public RCurrency Currency2
        {
            get
            {
                CheckLoad();
                // Only currencies in CurrencyServicingCollection can be found; an ID outside that
                // list, or 0, gives null.
                List<ICurrency> currencies = RCurrencyCollection.CurrencyServicingCollection.Where(o => o.ID == CurrencyID2).ToList();
                if (currencies.Count > 0)
                    return (RCurrency)currencies[0];
                else
                    return null;
            }
            set
            {
                // Null leaves CurrencyID2 unchanged, though the change notification is still
                // raised.
                if (value != null)
                    CurrencyID2 = value.ID;
                NotifyPropertyChanged(() => Currency2);
            }
        }

        private decimal CurrencyID
        {
            get { return nACRC; }
            set { nACRC = value; }
        }

        [RSavedProperty("t71bpac", "p_sBPAC")]
        public string AccountNumber
        {
            get
            {
                CheckLoad();
                // Null is stored back as an empty string, so AccountNumber never returns null.
                if (string.IsNullOrEmpty(accountNumber))
                {
                    accountNumber = string.Empty;
                }
                return accountNumber;
            }
            set
            {
                accountNumber = value;
                NotifyPropertyChanged(() => AccountNumber);
            }
        }

        [RSavedProperty("t71info", "p_sINFO")]
        public string Info
        {
            get
            {
                CheckLoad();
                // Normalized to an empty string the same way as AccountNumber.
                if (string.IsNullOrEmpty(info))
                {
                    info = string.Empty;
                }
                return info;
            }
            set
            {
                info = value;
                NotifyPropertyChanged(() => Info);
            }
        }

        [RSavedProperty("t71_arh", "p_nARHU")]
        private int ARHU
        {
            get { CheckLoad(); return nARHU; }
            set { nARHU = value; }
        }
        #endregion
        #region Object
        /// <summary>
        /// The runtime types must match exactly, so a subclass instance never equals a base
        /// instance. Equality uses OwnerID, IntermediaryID and CurrencyID only, not the *2 values,
        /// Info or AccountNumber.
        /// </summary>
        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            // Return true if the fields match:
            RIntermediaryBank ib = (RIntermediaryBank)obj;
            return (OwnerID == ib.OwnerID) && (IntermediaryID == ib.IntermediaryID) && (CurrencyID == ib.CurrencyID);
        }

        public override int GetHashCode()
        {
            // The three IDs are appended as text and the string is hashed; OwnerID 12,
            // IntermediaryID 3 and currency ID 810 give "123810". The currency part reads
            // Currency, which can trigger a factory lookup.
            StringBuilder sb = new StringBuilder();
            sb.Append(OwnerID);
            sb.Append(IntermediaryID);
            sb.Append(Currency != null ? Currency.ID : 0);
            return sb.ToString().GetHashCode();
        }
        #endregion
        #region IIntermediaryBank Members
        IBank IIntermediaryBank.Owner
        {
            // These explicit members cast to RBank or RCurrency, so a value of another
            // implementing type throws InvalidCastException.
            get { return Owner; }
            set { Owner = (RBank)value; }
        }

        IBank IIntermediaryBank.Intermediary
        {
            get { return Intermediary; }
            set { Intermediary = (RBank)value; }
        }

        QUARATOR.Business.Money.ICurrency IIntermediaryBank.Currency
        {
            get { return Currency; }
            set { Currency = (RCurrency)value; }
        }

        #endregion
        #endregion
    }

    /// <summary>
    /// Коллекция банков-корреспондентов/банков-выгодоприобретателей
    /// </summary>
    [RReadCollection("CB_BANKS.IntermediaryBank_GetCRS",
       Method = RReadMethod.Own, AutoAddErrorParam = false)]
    public class RIntermediaryBankCollection : RBaseObjectCollection<RIntermediaryBank>
    {
        #region Конструкторы

        /// <summary>
        /// Owner must be set before the collection is read, since OwnerID dereferences it to supply
        /// p_nBNCD.
        /// </summary>
        public RIntermediaryBankCollection(RBank owner)
        {
            Owner = owner;
        }

        public RIntermediaryBankCollection()
        {
        }

        public RIntermediaryBankCollection(IEnumerable<RIntermediaryBank> col)
            : base(col)
        {
        }

        #endregion // Конструкторы

        #region Дополнительные свойства

        /// <summary>
        /// Marked as not a service property; OwnerID below passes the owner's ID instead.
        /// </summary>
        [RNonServiceProperty]
        public RBank Owner
        {
            get;
            set;
        }

        [RServiceProperty("p_nBNCD")]
        private decimal OwnerID
        {
            get
            {
                return Owner.ID;
            }
        }
        #endregion // Дополнительные свойства

        public RIntermediaryBankCollection GetByCurrency(RCurrency currency)
        {
            // Null returns this same instance, not a copy.
            if (currency == null)
            {
                return this;
            }
            // Otherwise a new collection of the links whose Currency has the same ID; it is built
            // from a sequence, so its Owner is unset.
            return new RIntermediaryBankCollection(this.Where<RIntermediaryBank>(bank => bank.Currency.ID == currency.ID));
        }
    }

    /// <summary>
    /// Ошибка поиска банка
    /// </summary>
    [Serializable]
    public class RBankNotFoundException : RGeneralException
    {
        /// <summary>
        /// The message embeds the requested ID.
        /// </summary>
        public RBankNotFoundException(decimal p_nSBCD)
            : base("Банк " + p_nSBCD + " не найден")
        {

        }
    }

    public class RBankCollection : List<RBank>
    {
        #region Конструкторы
        /// <summary>
        /// Process-wide list shared by every reader of BankCollection.
        /// </summary>
        static private RBankCollection m_BankCollection;

        static public RBankCollection BankCollection
        {
            get
            {
                // Stored in the static field only after Load returns, so a failed load leaves it
                // null and the next read tries again.
                RBankCollection coll = m_BankCollection;
                if (coll == null)
                {
                    coll = new RBankCollection();
                    coll.Load();
                    m_BankCollection = coll;
                }
                return coll;
            }
        }

        public RBankCollection()
        {
        }
        #endregion // Конструкторы

        internal void Load()
        {
            // The provider is taken from the pool and returned in finally, even when reading
            // throws.
            IRSaveProvider providerRead = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                this.Load(providerRead);
            }
            finally
            {
                REnvironment.Current.SaveProviderPool.ReleaseProvider(providerRead);
            }
        }
        
        public void Load(RBaseCollectionServiceAdapter serviceAdapter)
        {
            // This overload disposes the provider with using instead of calling ReleaseProvider.
            using (IRSaveProvider providerRead = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                Load(serviceAdapter, providerRead);
            }
        }
        
        public void Load(RBaseCollectionServiceAdapter serviceAdapter, IRSaveProvider pConnection)
        {
            using (IRDataReader dr = serviceAdapter.GetDataReader(pConnection))
            {
                while (dr.Read())
                {
                    // Each row is mapped to the factory instance for its t70bncd; the row is
                    // applied only when that instance is not loaded yet, so banks already loaded
                    // keep their state. A bank that appears in two rows is added twice.
                    RBank bankCoresspondent;
                    decimal id = Convert.ToDecimal(dr["t70bncd"]);
                    bankCoresspondent = RBank.GetBank(id) as RBank;

                    if (!bankCoresspondent.IsLoad)
                    {
                        bankCoresspondent.Load(dr);
                    }
                    this.Add(bankCoresspondent);
                }
            }
        }

        internal void Load(IRSaveProvider pConnection)
        {
            // Same row handling as the adapter overload, over the whole t70 table.
            string sql =
                RBank.SQLStatement_Select
                + " ORDER BY 2"; //2-й столбец

            RBaseCommand command = new RBaseCommand(sql);

            using (IRDataReader dr = pConnection.ExecuteReader(command.SQL, command.Parameters))
            {
                while (dr.Read())
                {
                    decimal id = Convert.ToDecimal(dr["t70bncd"]);
                    RBank pBank = RBank.GetBank(id) as RBank;
                    if (!pBank.IsLoad)
                    {
                        pBank.Load(dr);
                    }
                    this.Add(pBank);
                }
            }
        }

        /// <summary>
        /// Найти банк по первичному ключу. Если не найдено, выводится исключение.
        /// </summary>
        public RBank Find(decimal p_nSBCD)
        {
            // Enumerable.First throws InvalidOperationException when no bank has this ID;
            // RBankNotFoundException is not used here.
            return this.First(p => p.ID == p_nSBCD);
        }
    }

    /// <summary> Типовая структура. Типовые подразделения </summary>
    [RReadCollection("DIVISION.GetChildDepartments2", Method = RReadMethod.Own, ColID = "t28owid")]
    public class RGetTypicalTreasureListByReg2 : RCollectionServiceAdapter
    {
        /// <summary>
        /// Adapter for DIVISION.GetChildDepartments2; the ID given here is sent as p_nOWID, and the
        /// attribute names t28owid as the collection's ID column.
        /// </summary>
        public RGetTypicalTreasureListByReg2(decimal p_nOWID)
        {
            this.p_nOWID = p_nOWID;
        }
        #region Сервисные свойства
        [RServiceProperty("p_nOWID")]
        private decimal p_nOWID { get; set; }
        #endregion
    }

    public static class RSpecAdapterSky
    {
        /// <summary>
        /// Only wraps the adapter's constructor.
        /// </summary>
        public static RGetTypicalTreasureListByReg2 GetAdapter(decimal p_nOWID)
        {
            return new RGetTypicalTreasureListByReg2(p_nOWID);
        }
    }
}
