/*
 * Represents an operator workstation as a business object whose fields are read and written
 * through the stored procedures and parameter mappings declared in its attributes. Scalar property
 * getters call CheckLoad before returning their backing field. Related objects (owner department,
 * terminal, open accounts, available departments) are fetched lazily on first access and cached in
 * fields. VirtLoad fills the account and department caches before the base load runs, and VirtSave
 * writes the object's own data before any changed accounts. OnRefresh and
 * RefreshAvailableDepartment empty these caches so that the next read fetches them again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Financial;
using QUARATOR.Common;
using QUARATOR.Business.Financial.Extensions;
using QUARATOR.Unity.Core;
using System.Linq;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Core;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Класс - рабочее место оператора
    /// </summary>
    [RSavedClassProperty("", "p_nTYPE", "TypeID", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Oracle_Number)]
    [RLoadProcedureAttribute("DIVISION.GetWorkstation")]
    [RSavedProcedureAttribute("DIVISION.SaveWorkPlace", AutoAddErrorParam = true)]
    [RSavedClassProperty("p_OFID", "p_nT20OFID", "ID", LoadDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Oracle_Number, SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Oracle_Number)]
    [RSavedClassProperty("", "p_bNew", "New", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Oracle_Number)]
    [RBusinessFactoryCacheable]
    public class RWorkstation : RBusinessObject, IWorkstation
    {
        #region Поля
        /// <summary>
        /// Пустой объект
        /// </summary>
        private static RWorkstation m_Empty;

        /// <summary>
        /// Код рабочего места отделения
        /// </summary>
        string m_sCode;

        /// <summary>
        /// Имя компьютера
        /// </summary>
        string m_sComputerName;

        // название рабочего места
        private string _workPlaceName;

        // Статус рабочего места
        private decimal _workPlaceStatus;

        // ID владельца рабочего места
        private decimal _ownerId;

        // Владелец рабочего места (подразделение/филиал)
        private IDepartment _ownerDepartment;

        // Дата регистрации рабочего места
        private DateTime _registrationDate;

        // Признак работы рабочее место в авторизованном режиме
        private bool? _access;

        // Номер используемого счета рабочего места
        private decimal? _accountNumber;

        // Тип рабочего места
        private short? _workPlaceType;

        // Дата последнего входа оператора
        private DateTime? _logonLastDate;

        // Количество неудачных попыток входа
        private decimal? _logonNumber;

        // Причина блокирования рабочего места
        private string _blockReason;

        // Дата обновления прав операора
        private DateTime _lastChangeRights;

        private DateTime? m_dtOperDate = (DateTime?)null;

        /// <summary>
        /// Идентификатор терминала
        /// </summary>
        decimal _terminalId;

        /// <summary>
        /// Backs OldTerminalId, which is mapped to the same column as _terminalId but saved through
        /// its own parameter. The Terminal setter assigns only _terminalId, so this field keeps
        /// whatever value it held before the terminal was changed.
        /// </summary>
        decimal _oldTerminalId;

        /// <summary>
        /// Все доступные подразделения для сотрудника
        /// </summary>
        RAvailableDepartments _innerAvailableDepartment;

        /// <summary>
        /// Доступные подразделения для работы
        /// </summary>
        IList<IDepartment> _availableWorkingDepartments;

        /// <summary>
        /// Терминал
        /// </summary>
        RTerminal _terminal;

        /// <summary>
        /// Коллекция счетов рабочего места
        /// </summary>
        private IAccountCollection _Accounts;
        #endregion

        #region Конструктор

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RWorkstation()
            : base()
        {
            // Initialize runs after the base constructor, so every field holds its defined default
            // (for example owner and terminal ids of -1) before any caller can touch the object.
            Initialize();
        }

        /// <summary>
        /// Конструктор с указанием нового объекта
        /// </summary>
        /// <param name="bNew">Признак нового объекта</param>
        public RWorkstation(bool bNew)
            : base(bNew)
        {
            // Uses the same defaults as the parameterless constructor; only the flag passed to the
            // base differs.
            Initialize();
        }

        /// <summary>
        /// Конструктор с указанием ID
        /// </summary>
        /// <param name="id">ID объекта</param>
        public RWorkstation(decimal id)
            : this()
        {
            // Chains to the parameterless constructor so defaults and TypeID are set before the ID
            // is assigned.
            SetID(id);
        }

        /// <summary>
        /// Does not call Initialize, so the fields keep their CLR defaults (null strings, zero ids)
        /// and SetTypeID is not applied. Empty is the only caller shown.
        /// </summary>
        internal RWorkstation(decimal id, string name, bool loaded)
            : base(id, name)
        {
            // Empty passes true here, which marks the placeholder as loaded.
            _IsLoad = loaded;
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Пустой объект
        /// </summary>
        public new static RWorkstation Empty
        {
            get
            {
                // Built on first access with ID -1 and the name "<Нет>", flagged as loaded, and
                // then returned for every later call.
                if (m_Empty == null)
                    m_Empty = new RWorkstation(-1, "<Нет>", true);

                return m_Empty;
            }
        }

        /// <summary>
        /// Код рабочего места отделения
        /// </summary>
        [RSavedProperty("T20OWCD", "p_sT20OWCD")]
        public string BankCode
        {
            get
            {
                // This getter and the other mapped getters call CheckLoad before returning their
                // field, so the first read of a persisted object triggers its load. The setters
                // only assign the field and raise no change notification.
                CheckLoad();
                return m_sCode;
            }
            set
            {
                m_sCode = value;
            }
        }

        /// <summary>
        /// Имя компьютера
        /// </summary>
        [RSavedProperty("T20COMP", "p_sT20COMP")]
        public string ComputerName
        {
            get
            {
                CheckLoad();
                return m_sComputerName;
            }
            set
            {
                m_sComputerName = value;
            }
        }

        /// <summary>
        /// Название рабочего места
        /// </summary>
        [RSavedProperty("T20NAME", "p_sT20NAME")]
        public string WorkPlaceName
        {
            get
            {
                CheckLoad();
                return _workPlaceName;
            }
            set
            {
                _workPlaceName = value;
            }
        }

        /// <summary>
        /// Статус рабочего места
        /// </summary>
        [RSavedProperty("T20SCDE", "p_nT20SCDE")]
        private decimal WorkPlaceStatus
        {
            get
            {
                CheckLoad();
                return _workPlaceStatus;
            }
            set
            {
                _workPlaceStatus = value;
            }
        }

        /// <summary>
        /// Статус рабочего места
        /// </summary>
        public StatusWorkstation Status
        {
            get
            {
                // The stored number is cast straight to the enum. A new object starts with status
                // 1 because of Initialize.
                return (StatusWorkstation) WorkPlaceStatus;
            }
            set
            {
                // The setter goes through WorkPlaceStatus, so the value is stored under the
                // numeric column mapping.
                WorkPlaceStatus = (decimal)value;
            }

        }

        /// <summary>
        /// Идентификатор владельца рабочего места
        /// </summary>
        [RSavedProperty("T20OWID", "p_nT20OWID")]
        private decimal OwnerId
        {
            get
            {
                CheckLoad();
                return _ownerId;
            }
            set
            {
                _ownerId = value;
            }
        }

        /// <summary>
        /// Владелец рабочего места (подразделение/филиал)
        /// </summary>
        public IDepartment OwnerDepartment
        {
            get
            {
                // The owner department is fetched only for a positive id and only while nothing is
                // cached. Because a failure also stores an object, the fetch is never retried
                // until the field is set again.
                if (OwnerId > 0 && _ownerDepartment == null)
                {
                    try
                    {
                        _ownerDepartment = RDepartment.GetDepartment(_ownerId);

                        _ownerDepartment.Load();


                    }
                    catch (RDBNotFoundException)
                    {
                        // On a not-found error, a placeholder department with the same id, an
                        // empty name and the loaded flag set is cached in place of the real
                        // department.
                        _ownerDepartment = new RDepartment(_ownerId, "", true);
                    }
                    catch (Exception)
                    {
                        // Any other failure gets the same placeholder, so this getter never passes
                        // a load exception on to the caller.
                        _ownerDepartment = new RDepartment(_ownerId, "", true);
                    }
                }

                // When OwnerId is not positive (the default is -1), RDepartment.Empty is returned
                // even if _ownerDepartment holds an object.
                return OwnerId > 0 ? _ownerDepartment : RDepartment.Empty;
            }
            set
            {
                _ownerDepartment = value;
                // Assigning null stores -1, so the getter then returns RDepartment.Empty.
                OwnerId = value != null ? value.ID : -1;
                NotifyPropertyChanged("OwnerDepartment");
            }
        }

        /// <summary>
        /// Дата регистрации рабочего места
        /// </summary>
        [RSavedProperty("T20DTST", "p_dT20DTST")]
        public DateTime RegistrationDate
        {
            get
            {
                CheckLoad();
                return _registrationDate;
            }
            set
            {
                _registrationDate = value;
            }
        }

        /// <summary>
        /// Признака работы рабочего места в авторизованном режиме
        /// </summary>
        [RSavedProperty("T20ACCS", "p_nT20ACCS")]
        public bool? Access
        {
            get
            {
                CheckLoad();
                return _access;
            }
            set
            {
                _access = value;
            }

        }

        /// <summary>
        /// Номер используемого счета рабочего места
        /// </summary>
        [RSavedProperty("T20ACNC", "p_nT20ACNC")]
        public decimal? AccountNumber
        {
            get
            {
                CheckLoad();
                return _accountNumber;
            }
            set
            {
                _accountNumber = value;
            }
        }

        /// <summary>
        /// Тип рабочего места
        /// </summary>
        [RSavedProperty("T20OTYP", "p_nT20OTYP")]
        public short? WorkPlaceType
        {
            get
            {
                CheckLoad();
                return _workPlaceType;
            }
            set
            {
                _workPlaceType = value;
            }
        }

        /// <summary>
        /// Дата последнего входа оператора
        /// </summary>
        [RSavedProperty("T20LDAT", "p_dT20LDAT")]
        public DateTime? LogonLastDate
        {
            get
            {
                CheckLoad();
                return _logonLastDate;
            }
            set
            {
                _logonLastDate = value;
            }
        }

        /// <summary>
        /// Количество неудачных попыток входа
        /// </summary>
        [RSavedProperty("T20LNUM", "p_nT20LNUM")]
        public decimal? LogonNumber
        {
            get
            {
                CheckLoad();
                return _logonNumber;
            }
            set
            {
                _logonNumber = value;
            }
        }

        /// <summary>
        /// Причина блокирования рабочего места
        /// </summary>
        [RSavedProperty("T20BLRE", "p_sT20BLRE")]
        public string BlockReason
        {
            get
            {
                CheckLoad();
                return _blockReason;
            }
            set
            {
                _blockReason = value;
            }
        }

        /// <summary>
        /// Дата обновления прав операора
        /// </summary>
        [RSavedProperty("T20RHDT", "p_dT20RHDT")]
        public DateTime LastChangeRights
        {
            get
            {
                CheckLoad();
                return _lastChangeRights;
            }
            set
            {
                _lastChangeRights = value;
            }
        }

        /// <summary>
        /// Коллекция счетов относящихся с рабочему месту
        /// </summary>
        public IAccountCollection Accounts
        {
            get
            {
                // The collection stays cached until VirtLoad replaces it or RefreshAccounts clears
                // it.
                if (_Accounts == null)
                {
                    // Only open accounts are loaded, and the collection knows this
                    // workstation as its owner.
                    _Accounts = ServiceLocator.Instance.Resolve<IAccountCollection>();
                    _Accounts.Owner = this;
                    _Accounts.AccountStatus = AccountState.Opened;
                    _Accounts.Load();
                }
                return _Accounts;
            }
        }
        #endregion

        #region Приватные свойства
        private RAvailableDepartments InnerAvailableDepartment
        {
            get
            {
                // Built for this workstation and loaded once. It is reused until
                // RefreshAvailableDepartment or OnRefresh sets the field back to null.
                if (_innerAvailableDepartment == null)
                {
                    _innerAvailableDepartment = new RAvailableDepartments(this);
                    _innerAvailableDepartment.Load();
                }

                return _innerAvailableDepartment;
            }
        }

        #endregion

        public IList<IDepartment> AvailableWorkingDepartments
        {
            get
            {
                if (_availableWorkingDepartments == null)
                {
                    // Copies each entry's Department into a new list. Later changes to the inner
                    // collection are therefore not seen until RefreshAvailableDepartment clears
                    // this cache.
                    _availableWorkingDepartments = new List<IDepartment>(InnerAvailableDepartment.Select(awd => awd.Department));
                }

                return _availableWorkingDepartments;
            }
        }

        public override bool NeedToSave
        {
            get
            {
                // Returns true when the base reports changes or the account collection has
                // changed. Reading Accounts here loads that collection if it is not loaded yet.
                if (!base.NeedToSave && !Accounts.Changed)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Идентификатор терминала
        /// </summary>
        [RSavedProperty("B54OBID", "p_nB54OBID")]
        private decimal TerminalId
        {
            get
            {
                CheckLoad();
                return _terminalId;

            }
            set
            {
                _terminalId = value;
            }
        }

        /// <summary>
        /// Терминал
        /// </summary>
        public RTerminal Terminal
        {
            get
            {
                // A terminal is fetched when nothing is cached or when the cache equals
                // RTerminal.EmptyTerminal. If TerminalId is not positive, the cached value is
                // returned unchanged, and it may be null.
                if (_terminal == null || _terminal.Equals(RTerminal.EmptyTerminal))
                {
                    if (TerminalId > 0)
                    {
                        // The terminal is fetched through RTerminal.GetTerminal and then loaded
                        // explicitly before being cached.
                        _terminal = RTerminal.GetTerminal(TerminalId);
                        _terminal.Load();
                    }
                }
                return _terminal;
            }
            set
            {
                _terminal = value;
                // Writes the field directly, bypassing the TerminalId setter. The value must not
                // be null because its ID is read here.
                _terminalId = value.ID;
                NotifyPropertyChanged("Terminal");
            }
        }

        /// <summary>
        /// Mapped to the same column as TerminalId but bound to the separate p_nB54OBID_OLD save
        /// parameter, so a save passes both the current and the earlier terminal id.
        /// </summary>
        [RSavedProperty("B54OBID", "p_nB54OBID_OLD")]
        private decimal OldTerminalId
        {
            get
            {
                CheckLoad();
                return _oldTerminalId;

            }
            set
            {
                _oldTerminalId = value;
            }
        }

        #region Методы
        /// <summary>
        /// Инициализация
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // The type id set here is the TypeID sent through the p_nTYPE parameter declared on
            // the class.
            SetTypeID(RObjectStandardTypes.Workstation);
            m_sCode = string.Empty;
            m_sComputerName = string.Empty;
            _workPlaceName = string.Empty;
            // A new workstation starts with status 1.
            _workPlaceStatus = 1;
            // An id of -1 means "none": the OwnerDepartment and Terminal getters fetch only for
            // ids greater than zero.
            _ownerId = -1;
            _ownerDepartment = null;
            // The registration date and rights-change date default to the moment the object is
            // constructed.
            _registrationDate = DateTime.Now;
            // Access starts as false rather than null, while the other nullable fields start as
            // null.
            _access = false;
            _accountNumber = null;
            _workPlaceType = 0;
            _logonLastDate = null;
            _logonNumber = null;
            _blockReason = string.Empty;
            _lastChangeRights = DateTime.Now;
            _terminalId = -1;
            _oldTerminalId = -1;
            _terminal = null;
        }

        /// <summary>
        /// Создание объекта
        /// </summary>
        /// <param name="nOFID">ID</param>
        /// <returns>Объект</returns>
        public static RWorkstation GetWorkstation(decimal nOFID)
        {
            RWorkstation mWorkstation = null;
            // Obtained from the business object factory by id. The `as` cast makes this method
            // return null if the factory yields an object of another type.
            mWorkstation = RBusinessObjectFactory.Current.GetObject(nOFID, typeof(RWorkstation)) as RWorkstation;
            return mWorkstation;
        }

        /// <summary>
        /// Виртуальный метод загрузки объекта
        /// </summary>
        /// <param name="pConnection">Провайдер с подключением к БД</param>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            // The account collection is rebuilt here, replacing any cached one, with the same
            // owner and open-account filter as the lazy getter.
            _Accounts = ServiceLocator.Instance.Resolve<IAccountCollection>();
            _Accounts.Owner = this;
            _Accounts.AccountStatus = AccountState.Opened;
            _Accounts.Load();
            // The available departments are reloaded as well, before base.VirtLoad runs.
            _innerAvailableDepartment = new RAvailableDepartments(this);
            _innerAvailableDepartment.Load();
            // The base load runs only after both collections have been rebuilt.
            base.VirtLoad(pConnection);
        }

        /// <summary>
        /// Виртуальный метод сохранения объекта
        /// </summary>
        /// <param name="pConnection">Провайдер с подключением к БД</param>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The base saves the workstation's own mapped properties first. The accounts are then
            // saved through the same provider.
            base.VirtSave(pConnection);
            SaveAccounts(pConnection);
        }

        private void SaveAccounts(IRSaveProvider provider)
        {
            // Reading Accounts loads the collection if needed; it is saved only when it reports
            // changes.
            if (Accounts != null && Accounts.Changed)
            {
                Accounts.Save(provider);
            }
            
        }

        public void RefreshAvailableDepartment()
        {
            // Both caches are cleared together, because the working-department list is derived
            // from the inner collection and would otherwise stay stale.
            _innerAvailableDepartment = null;
            _availableWorkingDepartments = null;
            NotifyPropertyChanged("InnerAvailableDepartment");
            NotifyPropertyChanged("AvailableWorkingDepartments");
        }

        private void RefreshAccounts()
        {
            // Clearing the field makes the next Accounts read resolve and load a new collection.
            _Accounts = null;
            NotifyPropertyChanged("Accounts");
        }

        protected override void OnRefresh()
        {
            // The department and account caches are cleared before the base refresh runs.
            RefreshAvailableDepartment();
            RefreshAccounts();
            // The terminal id is reset through the private setter and the cached terminal is
            // dropped, so Terminal fetches nothing until TerminalId is positive again.
            TerminalId = -1;
            _terminal = null;
            base.OnRefresh();
        }
        #endregion
    }
}
