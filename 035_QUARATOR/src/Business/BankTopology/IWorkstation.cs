using System;
using System.Collections.Generic;
using System.ComponentModel;
using QUARATOR.Core.TypeRegistering;
using QUARATOR.Business.Money;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.Descriptors;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Core.AdditionalInfo;

namespace QUARATOR.Business.BankTopology
{
  /// <summary>
  /// Values are stored as int; -1 marks a role defined outside the fixed list, so keep the numbers
  /// stable when adding members.
  /// </summary>
  public enum RBusinessRole : int
  {
    UserDefined = -1,
    None = 0,
    Operator = 1,
    Controller = 2,
    Teller = 3,
  }

  public enum RUserType : int
  {
    User = 0,
    Administrator = 1,
    Role = 2,
    SystemAdministrator = 3,
    BaseCreator = 4,
    ResponsibleUser = 5,
    // Users of other systems, who may have no login of their own
    External = 6,
    // Database accounts
    Oracle = 7,
    // Operators (tellers) of an office
    Operator = 8,
    // Supervisors of the financial monitoring; its code is not given in the code
    Supervisor = -23301,
    // A user that is not set, heading the lists of choice; its code is not given in the code
    Unassigned = -23481,
    // Officers of legal entities' accounts; the code is not given, this value matches no real type
    legalAccount = -20014,
    // Users of a branch, of an additional office (VSP) and of the bank, whose local operational day is bounded;
    // their codes are not given in the code
    Filial = -27202,
    VspCc = -27203,
    Bank = -27204,
    // Support staff, who may clear an operation's rollback ban; its code is not given in the code
    Support = -27302,
    // Managers and cashiers of an office, who register remittances with a provider in administration mode; their codes are not given in the code
    Manager = -22941,
    Cashier = -22942
  }

  /// <summary>
  /// Deleted is -1 and Blocked is 0, so a zero default reads as Blocked, not Active.
  /// </summary>
  public enum UserState : int
  {
    Blocked = 0,
    Active = 1,
    Deleted = -1,
    BlockedTillPasswordChange = 2,
  }

    /// <summary>
    /// Flags enum: values must stay powers of two so they can be combined; NotSet is the empty set.
    /// </summary>
    [Flags]
    public enum UserOracleSessionFlags
    {
        NotSet = 0,
        BindPeeking = 1
    }

  public enum RCashierWorkingRegimes : int
  {
    None = 0,
    DayWork = 1,
    OverNight = 2
  }

  /// <summary>
  /// These numbers are stored codes, not sequential indexes; the captions are shown to users, so
  /// keep both in step.
  /// </summary>
  public enum RDepartmentStatus : int
  {
    [DisplayString("Кредитная организация")]
    Bank = 130,
    [DisplayString("Филиал кредитной организации")]
    Branch = 131,
    [DisplayString("Отделение кредитной организации или филиала")]
    Department = 132,
    [DisplayString("Отдел кредитной организации, филиала или отделения")]
    Division = 133,
    // An ATM, an information terminal and an information kiosk; their status ids are not given in the code
    ATM = -27002,
    InfoTerminal = -27003,
    Information = -27004,
    /// <summary>
    /// Department of a legal entity, approved on creation. Its code is not given; this value matches no real status.
    /// </summary>
    APPROVED = -20003
  }

  public enum RDepartmentState : int
  {
    [DisplayString("Удалено")]
    Deleted = -1,
    [DisplayString("Блокировано")]
    Blocked = 0,
    [DisplayString("Действующее")]
    Active = 1
  }

  /// <summary>
  /// NotADepository is -1 so it can never collide with the stored codes 135 to 138.
  /// </summary>
  public enum RDepositoryStatus : int
  {
    [DisplayString("Хранилище ценностей")]
    Depository = 135,
    [DisplayString("Операционная касса")]
    OperationalCashDesk = 136,
    [DisplayString("Касса вне касcового узла")]
    OuterCashDesk = 137,
    [DisplayString("Обменный пункт")]
    ExchangeOffice = 138,
    [DisplayString("<Не является местом учета ценностей>")]
    NotADepository = -1
  }

  /// <summary>
  /// Same numbering as the department state: 1 active, 0 locked, -1 deleted.
  /// </summary>
  public enum StatusWorkstation
  {
    [DisplayString("Действующее")]
    Active = 1,
    [DisplayString("Заблокировано")]
    Locked = 0,
    [DisplayString("Удалено")]
    Delete = -1
  }

  public enum UserRoleState
  {
    Active = 1,
    Deleted = -1
  }

  /// <summary>
  /// Workstation contract; it combines identity, change notification, validation and XML
  /// serialization interfaces, so implementers must satisfy all of them.
  /// </summary>
  public interface IWorkstation : IObject, IObjectReference, IBDObjectReference, IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, INotifyPropertyChanged, IValidateableObject, ICustomTypeDescriptor, IDataErrorInfo, IXmlSerialaze, IName
  {
    string BankCode { get; set; }
    /// <summary>
    /// Имя компьютера
    /// </summary>
    string ComputerName { get; set; }
    /// <summary>
    /// Имя учетной записи компьютера
    /// </summary>
    string WorkPlaceName { get; set; }
    /// <summary>
    /// Статус рабочего места(Удалено, заблокировано, активно)
    /// </summary>
    StatusWorkstation Status { get; set; }

    IAccountCollection Accounts { get; }
    /// <summary>
    /// Доступные для роботы подразделения
    /// </summary>
    IList<IDepartment> AvailableWorkingDepartments { get; }
    /// <summary>
    /// Department that owns the workstation, as distinct from the departments available for work.
    /// </summary>
    IDepartment OwnerDepartment { get; set; }

    DateTime RegistrationDate { get; set; }
    /// <summary>
    /// Nullable so that an unset value is kept apart from an explicit false.
    /// </summary>
    bool? Access { get; set; }
    decimal? AccountNumber { get; set;  }
    short? WorkPlaceType { get; set; }
    /// <summary>
    /// Дата последнего входа в систему
    /// </summary>
    DateTime? LogonLastDate { get; set;  }
    /// <summary>
    /// Количество входов в систему с рабочего места
    /// </summary>
    decimal? LogonNumber { get; set; }
    /// <summary>
    /// Причина блокировки 
    /// </summary>
    string BlockReason { get; set; }
    /// <summary>
    /// Дата последнего изменения прав
    /// </summary>
    DateTime LastChangeRights { get; set;  }
  }

}
