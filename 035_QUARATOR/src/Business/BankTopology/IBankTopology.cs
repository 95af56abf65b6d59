using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.Address;
using System.Collections.ObjectModel;
using QUARATOR.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core.Registration;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.Document;
using QUARATOR.Collection;


namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Direction of department visibility checks. UpDown is 0 and means both directions.
    /// </summary>
    public enum DepartmentVisibilityDirection
    {
        Up = -1,
        Down = 1,
        UpDown = 0,
    }

    /// <summary>
    /// A bank with its identifying codes, addresses and intermediary banks.
    /// </summary>
    public interface IBank : IObject, IName
    {
        /// <summary>
        /// Наименование банка (the templates fill it in)
        /// </summary>
        new String Name { get; set; }

        /// <summary>
        /// БИК(NREN) банка
        /// </summary>
        String BIK
        {
            get;
            set;
        }

        /// <summary>
        /// Код SWIFT банка,
        /// </summary>
        String SWIFT
        {
            get;
            set;
        }

        /// <summary>
        /// Счет типа LORO(LoroAccount)
        /// </summary>
        String LoroAccount
        {
            get;
            set;
        }

        /// <summary>
        /// ОКПО
        /// </summary>
        String OKPO
        {
            get;
        }

        /// <summary>
        /// Совокупность адресов банка
        /// </summary>
        ICollection<IAddress> Addresses
        {
            get;
        }

        /// <summary>
        /// Английское наименование банка
        /// </summary>
        String EnglishName
        {
            get;
            set;
        }
        /// <summary>
        /// Страна банка
        /// </summary>
        ICountry Country
        {
            get;
            set;
        }

        /// <summary>
        /// Юридический адрес банка 
        /// </summary>
        IAddress BankJurAddress
        {
            get;
        }

        /// <summary>
        /// Корреспондентские банки  банка
        /// </summary>
        ICollection<IIntermediaryBank> IntermediaryBanks
        {
            get;
        }

        /// <summary>
        /// Статус счета типа Lora
        /// </summary>
        String LoroAccountStateCode
        {
            get;
        }
    }

    /// <summary>
    /// Эквивалент - Филиал, Отделение
    /// </summary>
    public interface IDepartment : IObject, IName
    {
        /// <summary>
        /// Идентификационный код экономического субъекта
        /// </summary>
        String BankCode
        {
            get;
            set;
        }

        /// <summary>
        /// СТАТУС
        /// </summary>
        RDepartmentStatus Status
        {
            get;
            set;
        }

        /// <summary>
        /// состояние
        /// </summary>
        RDepartmentState State
        {
            get;
            set;
        }


        /// <summary>
        /// Статус депозитария 
        /// </summary>
        RDepositoryStatus DepositoryStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Банк, которому принадлежит филиал, если филиал является таковым
        /// </summary>
        IBank Bank
        {
            get;
        }

        /// <summary>
        /// Реквизиты юридического лица, которому принадлежит филиал
        /// </summary>
        ILegal LegalPerson
        {
            get;
        }

        /// <summary>
        /// Головное отделение (первонач ParentOwner)
        /// </summary>
        IDepartment ParentOwner
        {
            get;
        }

        /// <summary>
        /// Each ParentOwner level has a matching Id property, which can be read without loading the
        /// department.
        /// </summary>
        Decimal ParentOwnerId
        {
            get;
        }

        IDepartment ParentOwner1
        {
            get;
        }

        Decimal ParentOwner1Id
        {
            get;
        }

        IDepartment ParentOwner2
        {
            get;
        }

        Decimal ParentOwner2Id
        {
            get;
        }


        /// <summary>
        /// Дата операционного дня
        /// </summary>
        Nullable<DateTime> OperDate
        {
            get;
        }

        /// <summary>
        /// Прямая Ссылка на родительский тип
        /// </summary>
        IDepartment Parent
        {
            get;
            set;
        }

        /// <summary>
        /// Id Родительский филиал/отделение
        /// </summary>
        Decimal IdParentDepartment
        {
            get;
            set;
        }

        /// <summary>
        /// Смещение часового пояса в минутах
        /// </summary>
        Nullable<Int32> TimeZone
        {
            // Offset in minutes; null when not set for this department.
            get;
        }

        /// <summary>
        /// Смещение в минутах для расчета локального времени
        /// </summary>
        Nullable<Int32> CalculatedTimeZone
        {
            get;
        }


        #region Методы IDepartment
        /// <summary>
        /// Родительские объекты иерархии филиалов
        /// </summary>
        ReadOnlyCollection<IDepartment> AllParents
        {
            get;
        }

        /// <summary>
        /// Родительские объекты иерархии филиалов, включая себя
        /// </summary>
        ReadOnlyCollection<IDepartment> AllParentsAndSelf
        {
            get;
        }

        /// <summary>
        /// Дочерние объекты иерархии филиалов, включая себя
        /// </summary>
        ReadOnlyCollection<IDepartment> AllChildrenAndSelf
        {
            get;
        }

        /// <summary>
        /// Родительские и дочерние объекты иерархии филиалов, включая себя
        /// </summary>
        ReadOnlyCollection<IDepartment> AllParentsAndChildrenAndSelf
        {
            get;
        }

        /// <summary>
        /// Подчиненные филиалы(один)
        /// </summary>
        ReadOnlyCollection<IDepartment> Children
        {
            get;
        }

        /// <summary>
        /// Подчиненные филиалы текущего филиала, включая себя
        /// </summary>
        ReadOnlyCollection<IDepartment> ChildrenAndSelf
        {
            get;
        }

        /// <summary>
        /// The overloads without a direction take no direction argument, so callers cannot choose
        /// Up or Down with them.
        /// </summary>
        Boolean IsVisibleToCurrentUser(DepartmentVisibilityDirection direction);

        Boolean IsVisibleToCurrentUser();

        Boolean IsVisibleToCurrentWorkPlace();

        Boolean IsVisibleToCurrentWorkPlace(DepartmentVisibilityDirection direction);

        /// <summary>
        /// Checks visibility of the given department from this one in the given direction.
        /// </summary>
        Boolean IsVisible(DepartmentVisibilityDirection direction, IDepartment department);
        #endregion 

        /// <summary>
        /// Диапазоны карт
        /// </summary>
        List<ICardRange> CardsRange
        {
            get;
        }

        /// <summary>
        /// Депозитарий, который обслуживает филиал. Филиал ссылается на депозитарий, ссылается, 
        /// в случае, если филиал не является депозитарием
        /// </summary>
        IDepartment DepositoryForDepartment
        {
            get;
        }

        /// <summary>
        /// Режим работы кассира
        /// </summary>
        RCashierWorkingRegimes CashierWorkingRegime
        {
            get;
        }
    }

    public interface IDepartmentManager : IBaseObject
    {
        List<IDepartment> GetDepartments();
    }

    /// <summary>
    /// A firm with its state, acquirer and legal entity.
    /// </summary>
    public interface IFirm : IObject, IName
    {
        /// <summary>
        /// состояние
        /// </summary>
        IState State
        {
            get;
            set;
        }
		/// <summary>
        /// эквайер
        /// </summary>
        IExternalSystem Acquirer
        {
            get;
            set;
        }
		/// <summary>
        /// юридическое лицо
        /// </summary>
        ILegal Legal
        {
            get;
            set;
        }
        /// <summary>
        /// наимнование латиницей
        /// </summary>
        String EngName
        {
            get;
            set;
        }

        /// <summary>
        /// дата регистрации
        /// </summary>
        Nullable<DateTime> RegDate
        {
            get;
            set;
        }
        /// <summary>
        /// дата последней перерегистрации
        /// </summary>
        Nullable<DateTime> ChaDate
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Корр или транзитный банк при переводах денег между банками. 
    /// Когда переводим деньги из банка А в банк Б мы этого не можем сделать напрямую. Банки - конечные узлы. Деньги можно перевести "через" промежуточный банк. 
    /// Например, транзитный или тот, с которым есть договор ко-респондентский.
    /// В таком случае транзитный или корр. банк выступает промеж. банком.
    /// </summary>
    public interface IIntermediaryBank: IBaseObject
    {
        /// <summary>
        /// Owner is the bank that sends money; Intermediary is the bank it sends through, with the
        /// account and currency used for that route.
        /// </summary>
        IBank Owner
        {
            get;
            set;
        }

        IBank Intermediary
        {
            get; 
            set;
        }

        String AccountNumber
        {
            get;
            set;
        }

        ICurrency Currency
        {
            get;
            set;
        }

        String Info
        {
            get;
            set;
        }
    }

    /// <summary>
    ///  права на объект(КВ, Логин, Филиал и тд...) , для определенных сущностей базы
    /// </summary>
    public interface IObjectAccessRight : IBaseObject
    {
        /// <summary>
        ///  объект, которому передают права может быть список  
        /// </summary>
        Decimal OwnerID
        {
            get;
            set;
        }
        /// <summary>
        /// тип передаваемых полномочийтом (кв,логин,филиал), на те классы, который разрешен  передачи прав между ними
        /// </summary>
        Int64 OwnerTypeID
        {
            get;
            set;
        }

        /// <summary>
        /// правообладатель, например логин
        /// </summary>
        Decimal LinkedObjectID
        {
            get;
            set;
        }
       
        /// <summary>
        /// тип правообладателя (хранится здесь явно, т.к. необходимо искать по типу, а он вообще может не грузится)
        /// </summary>
        Int64 LinkedObjectTypeID
        {
            get;
            set;
        }

        
       
    }

    /// <summary>
    /// System user; roles come through Roles and positions through Jobs.
    /// </summary>
    public interface IUser: IBusinessObject, IBankDepartmentRegisteredObject, IName
    {
        String Login
        {
            get;
        }

        /// <summary>
        /// Тип пользователя
        /// </summary>
        RUserType UserType
        {
            get;
            set;
        }


        /// <summary>
        /// Пользователь является сотрудником и имеет входы в должности
        /// </summary>
        Boolean IsOperator
        {
            get;
        }


        String BankCode
        {
            get;
            set;
        }

        DateTime RegistrationDate
        {
            get;
            set;
        }


        IDepartment DepositoryDepartment
        {
            get;
            set;
        }

        /// <summary>
        /// Должности пользователей
        /// </summary>
        IUserCollection Jobs
        {
            get;
        }


        /// <summary>
        /// Получает доступные пользователю рабочие филиалы
        /// </summary>
        IList<IDepartment> AvailableWorkingDepartments
        {
            get;
        }

        /// <summary>
        /// Typed as Object, so callers must cast to the expected type.
        /// </summary>
        Object SubscribedExternalSystems
        {
            get;
            set;
        }

        Decimal? TypicalMenuID
        {
            get;
            set;
        }

        Decimal? ReportsMenuID
        {
            get;
            set;
        }

        Decimal? TypicalArchiveMenuID
        {
            get;
            set;
        }

        Decimal? ReportsArchiveMenuID
        {
            get;
            set;
        }

        IAccountCollection Accounts
        {
            get;
        }

        /// <summary>
        /// Роли, которые использует данный пользователь
        /// </summary>
        IList<IUserRole> Roles
        {
            get;
        }

        Decimal PositionID
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Роль пользователя. Содержит права доступа на Рабочие места(то есть пользователь будет иметь доступ к используемым шаблонам Рабочих мест
    /// а так же будет иметь доступ к Кабинетам и Типовым операциям, с учетом Прав доступа к Кабинету и Типовой операции)
    /// </summary>
    public interface IUserRole : IBusinessObject, IName
    {
        /// <summary>
        /// UserType is read-only on a role, unlike on IUser where it can be set.
        /// </summary>
        RUserType UserType
        {
            get;
        }

        DateTime RegistrationDate
        {
            get;
            set;
        }

        IDepartment RegistrationDepartment
        {
            get;
            set;
        }


        /// <summary>
        /// Роль может иметь несколько ролей. Роль наследует все параметры (не редактируемые)
        /// от ролей-потомков
        /// </summary>
        IList<IUserRole> Roles
        {
            get;
        }

        /// <summary>
        /// Получает или устанавливает список должностей, которые используют данную
        /// роль как предопределенную
        /// </summary>
        IList<IUser> Users
        {
            get;
        }

        Decimal PositionID
        {
            get;
            set;
        }


    }

    /// <summary>
    /// Marked obsolete with the error flag set, so any use of this interface fails to compile.
    /// </summary>
    [Obsolete("Not supported any more", true)]
    public interface ITerminal: IObject, IName
    {
        /// <summary>
        ///идентификатор терминала
        /// </summary>
        String TerminalId
        {
            get;
            set;
        }

        /// <summary>
        ///  идентификатор компании
        /// </summary>
        Nullable<Decimal> CompanyCode
        {
            get;
            set;
        }
        /// <summary>
        /// компания-собственник
        /// </summary>
        IFirm Firm
        {
            get;
            set;
        }

        /// <summary>
        /// идентификатор филиала-консолидатора
        /// </summary>
        IFirmAndFilialGeneralInfo Company
        {
            get;
            set;
        }

        /// <summary>
        /// тип терминала
        /// </summary>
        Decimal TerminalTypeCode
        {
            get;
            set;
        }

        /// <summary>
        ///  идентификатор состояния
        /// </summary>
        Decimal StateID
        {
            get;
            set;
        }

        /// <summary>
        /// идентификатор неуникальный кода POS-данных
        /// </summary>
        Nullable<Decimal> POSDataCodeID
        {
            get;
            set;
        }

        /// <summary>
        /// код POS-данных. значение
        /// </summary>
        String POSDataCodeValue
        {
            get;
            set;
        }

        /// <summary>
        /// формат печати
        /// </summary>
        Int32 JournalFormatID
        {
            get;
            set;
        }

        /// <summary>
        /// код система терминалов
        /// </summary>
        Nullable<Decimal> TerminalNetworkId
        {
            get;
            set;
        }

        /// <summary>
        /// флажки терминала
        /// </summary>
        String FlagsTerminal
        {
            get;
            set;
        }

        /// <summary>
        /// код центра авторизации
        /// </summary>
        Decimal AuthServiceCenterId
        {
            get;
            set;
        }

        /// <summary>
        /// код рабочего места
        /// </summary>
        IWorkstation Workplace
        {
            get;
            set;
        }

        /// <summary>
        /// конфигурационные данные пинпада
        /// </summary>
        String PinpadParamString
        {
            get;
            set;
        }

        /// <summary>
        /// дата регистрации
        /// </summary>
        DateTime RegistrationDate
        {
            get;
            set;
        }

        /// <summary>
        /// дата изменения
        /// </summary>
        DateTime ChangeDate
        {
            get;
            set;
        }

    }

}
