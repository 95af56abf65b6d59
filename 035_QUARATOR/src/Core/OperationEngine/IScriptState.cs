using System;
using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Protocol.Core;
using QUARATOR.Core.Collection;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
using System.Collections.ObjectModel;
namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Представляет состояние выполненияющегося сценария банковской операции.
    /// </summary>
    public interface IScriptState:IProtocol
    {
        /// <summary>
        /// Ссылка на настройки взаимодействия с удаленными отделениями, в которое
        /// выполняется текущий сценарий банковской операции, 
        /// <see cref="QUARATOR.Core.GlobalSettings.GlobalSettingsProvider.pGlobal"/>
        /// </summary>
        decimal EMID { get; }
        /// <summary>
        /// Ссылка на настройку получения и перемещения тактов операционного дня, 
        /// в которой создается текущий сценарий банковской операции,
        /// <see cref="QUARATOR.Core.GlobalSettings.OperDaySettingsProvider.pOpCntl"/>
        /// </summary>
        decimal OFID { get; }
        /// <summary>
        /// Ссылка на рабочую станцию, с которой выполняется текущий сценарий банковской операции.
        /// </summary>
        decimal OWID { get; }
        /// <summary>
        /// Пользователь, от имени которого выполняется текущий сценарий банковской операции.
        /// </summary>
        IUser User { get; }
        /// <summary>
        /// Текущее подразделение банка.
        /// </summary>
        IDepartment Department { get; }
        /// <summary>
        /// Рабочая станция, с которой выполняется текущий сценарий банковской операции.
        /// </summary>
        IWorkstation Workstation { get; }
        /// <summary>
        /// Банковская операция, сценарий выполнения которой, выполняется в текущем контексте
        /// выполнения сценария.
        /// </summary>
        IBankOperation BankOperation { get; }
        /// <summary>
        /// Идентификатор выполняемой банковской операции.
        /// </summary>
        long OperationID { get;}
        /// <summary>
        /// Идентификатор записи, записи в <see cref="QUARATOR.Business.RAccount.BankOperationsTypes">
        /// типах банковских операций, в фактической версии,</see> сценарий выполнения банковской
        /// операции, описанной которым выполняется в текущем контексте.
        /// </summary>
        decimal OPID { get;}
        /// <summary>
        /// Идентификатор группы типов банковских операций.
        /// </summary>
        decimal PRID { get;}
        /// <summary>
        /// Идентификатор записи, записи в <see cref="QUARATOR.Business.RAccount.BankOperationsTypes">
        /// типах банковских операций, в фактической версии,</see> сценарий выполнения банковской
        /// операции, описанной которым выполняется в текущем контексте.
        /// </summary>
        int PHID { get;}
        /// <summary>
        /// Версия типовой фазы выполнения операции.
        /// </summary>
        int PHPV { get;}
        /// <summary>
        /// Ссылка на документ регистрации бануовской операции.
        /// </summary>
        decimal? SEID { get;}
        /// <summary>
        /// Дата операционного дня.
        /// </summary>
        DateTime ODDT { get;}
        /// <summary>
        /// Дата опреации.
        /// </summary>
        DateTime OPDT { get;}
        /// <summary>
        /// Идентификатор документа регистрации банковской операции.
        /// </summary>
        long IDTP { get;}
        /// <summary>
        /// Количество подчиненных документов в выполняющейся администрируемой версии целевой банковской
        /// операции - ссылка на учетный документ, являющийся результатом банковской операции.
        /// </summary>
        long OperDocCount { get; }
        /// <summary>
        /// Признак выполнения запрашиваемой намеренно банковской операции.
        /// </summary>
        bool IsRollback { get; }
        /// <summary>
        /// Признак выполнения откатываемой банковской операции.
        /// </summary>
        bool Rollback { get; }
        /// <summary>
        /// Идентификатор записи определения типа целевой банковской операции.
        /// </summary>
        long OPTP { get;}
        /// <summary>
        /// Идентификатор записи определения типа выполнения целевой банковской операции.
        /// </summary>
        long PHTP { get; }
        /// <summary>
        /// Идентификатор определения уровня глобальных параметров.
        /// </summary>
        decimal OPID_EMID { get;}
        /// <summary>
        /// Идентификатор определения уровня рабочей станции.
        /// </summary>
        decimal OPID_OWID { get;}
        /// <summary>
        /// Идентификатор определения уровня параметров операционного такта операционного дня.
        /// </summary>
        decimal OPID_OFID { get;}
        /// <summary>
        /// Признак, что включено журналирование сценария выполнения банковской операции.
        /// </summary>
        bool Logging { get;}
        /// <summary>
        /// Признак, что ведется протокол выполнениия запросов SQL.
        /// </summary>
        bool IsSQLTrace { get;}
        /// <summary>
        /// Признак, что выполнение сценария банковской операции в интерфейсе пользователя не
        /// представляется через интерфейс пользователя.
        /// </summary>
        bool IsHideUserInterface { get;}
        /// <summary>
        /// Признак, что выполнение текущего сценария операции - повторное, операция - миграционная.
        /// </summary>
        bool IsRepeating { get;}
        /// <summary>
        /// Намеренно добавляет запись в журнал сеансов.
        /// </summary>
        /// <param name="error">Ожидаемая ошибка.</param>
        /// <param name="errorParam">Описание ошибки.</param>
        void AddError(string error, string errorParam);
        /// <summary>
        /// Коллекция документов, сформированных в ходе выполнения банковской операции.
        /// </summary>
        ReadOnlyCollection<IOperationDocument> OperationDocuments { get; }
        /// <summary>
        /// Создает объект документа, сформированного в ходе выполнения банковской операции.
        /// </summary>
        /// <param name="document">Шаблон формируемого документа.</param>
        /// <returns>Сформированный документ.</returns>
        IOperationDocument CreateOperationDocument(IDraftOperationDocument document);
        /// <summary>
        /// Коллекция ошибок.
        /// </summary>
        IErrorCollection ErrorCollection { get;}
        /// <summary>
        /// Наименование целевой банковской операции.
        /// </summary>
        String Title { get;}
        /// <summary>
        /// Описывает отображение пользовательского интерфейса для выполнения сценария целевой операции
        /// в выбранной версии типовой фазы выполнения операции.
        /// </summary>
        [Obsolete]
        ITypicalPhaseVisual Visual { get;}
        /// <summary>
        /// Описывает непосредственное пользовательское представление для
        /// выполнения сценария целевой банковской операции.
        /// </summary>
        IView UserDefinedView { get; }
        /// <summary>
        /// Сереализует контекст выполнения сценария.
        /// </summary>
        /// <returns>Представление в виде строки.</returns>
        string Serialize();
        /// <summary>
        /// Если переданный <paramref name="obj"/> - объект заблокирован, бросает рантайм-исключение
        /// <see cref="QUARATOR.Core.OperationEngine.ObjectHasBeenBlockedException"/>, иначе выполняет
        /// попытку установки блокировки с типом блокировки <see cref="QUARATOR.Core.ELockType.TR"/> для
        /// переданного <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">Блокируемый объект.</param>
        /// <param name="provider">Сессия работы с данными сервера бизнес-данных.</param>
        void BlockObject(IBDObjectReference obj, IRSaveProvider provider);
        /// <summary>
        /// Если переданный <paramref name="obj"/> - объект заблокирован, бросает рантайм-исключение
        /// <see cref="QUARATOR.Core.OperationEngine.ObjectHasBeenBlockedException"/>, иначе выполняет
        /// попытку снятия блокировки для типа блокировки <see cref="QUARATOR.Core.ELockType.TR"/> для
        /// переданного <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">Разблокируемый объект.</param>
        /// <param name="provider">Сессия работы с данными сервера бизнес-данных.</param>
        void UnblockObject(IBDObjectReference obj, IRSaveProvider provider);
        /// <summary>
        /// <see cref="ICutOfHistoryCollection"/> - коллекция информации о бизнес-объектах,
        /// обработанных в ходе выполнения банковской операции.
        /// </summary>
        ICutOfHistoryCollection HistoryProcessedObjectsCollection { get; }
        /// <summary>
        /// Takes a save provider, a parameter name, its value as a string and a TypeOfParameter, so
        /// the caller must pass the value already rendered as text and state its type explicitly.
        /// </summary>
        void SetN14(IRSaveProvider provider, string name, string value, TypeOfParameter type);
        /// <summary>
        /// Типовая фаза выполнения банковской операции.
        /// </summary>
        ITypicalPhase TypicalPhase { get; }
        /// <summary>
        /// Типовая банковская операция.
        /// </summary>
        ITypicalOperation TypicalOperation { get; }
        #region В контекст исполнения сценария добавлены методы аналогичные методам
        /// <summary>
        /// Определение уровня глобальных параметров.
        /// </summary>
        IGlobal pGlobal { get; }
        /// <summary>
        /// Элемент документа регистрации.
        /// </summary>
        ISettlementElement m_pSettlementElement { get; }
        /// <summary>
        /// Идентификатор клиента.
        /// </summary>
        Nullable<decimal> m_nCLID { get; }

        /// <summary>
        /// Идентификатор документа регистрации бануовской операции.
        /// </summary>
        Nullable<decimal> nSEID { get; }
        /// <summary>
        /// Идентификатор записи, записи в <see cref="QUARATOR.Business.RAccount.BankOperationsTypes">
        /// типах банковских операций, в фактической версии,</see> сценарий выполнения банковской
        /// операции, описанной которым выполняется в текущем контексте.
        /// </summary>
        decimal nPHID { get; }
        /// <summary>
        /// Идентификатор записи, записи в <see cref="QUARATOR.Business.RAccount.BankOperationsTypes">
        /// типах банковских операций, в фактической версии,</see> сценарий выполнения банковской
        /// операции, описанной которым выполняется в текущем контексте.
        /// </summary>
        decimal nOPID { get; }
        /// <summary>
        /// Группа типов банковских операций.
        /// </summary>
        decimal nPRID { get; }
        /// <summary>
        /// Ссылка на настройки взаимодействия с удаленными отделениями, в котором
        /// было сформировано текущее банковское событие, 
        /// <see cref="QUARATOR.Core.GlobalSettings.GlobalSettingsProvider.pGlobal"/>
        /// </summary>
        decimal nEMID { get; }
        /// <summary>
        /// Идентификатор рабочей станции, с которой выполняется текущий сценарий банковской операции.
        /// </summary>
        decimal nOWID { get; }
        /// <summary>
        /// Дата операционного дня.
        /// </summary>
        DateTime dtODDT { get; }
        /// <summary>
        /// Признак, что включено журналирование сценария выполнения банковской операции.
        /// </summary>
        bool IsLogging();
        /// <summary>
        /// Возвращает количество элементов в регистрационном документе.
        /// </summary>
        /// <returns>Количество элементов.</returns>
        int GetElementsCount();
        /// <summary>
        /// Значение типового параметра с плавающей точкой типового сценария банковской
        /// операции, рассчитанного в ее выполнении.
        /// </summary>
        /// <param name="ParamName">Метод доступа к типово параметру.</param>
        /// <returns>Значение параметра.</returns>
        Nullable<decimal> GetParamN(string ParamName);
        /// <summary>
        /// Значение типового параметра со строковым значением типового сценария банковской
        /// операции, рассчитанного в ее выполнении.
        /// </summary>
        /// <param name="p_sPRNM">Метод доступам к типовому параметру.</param>
        /// <returns>Значение параметра.</returns>
        String GetParamS(string p_sPRNM);
        #endregion
    }
    /// <summary>
    /// Элемент документа регистрации.
    /// </summary>
    public interface ISettlementElement 
    {
        /// <summary>
        /// Получение значения ссылки на объект учета к которому относится данный элемент.
        /// Para.Obligate == true - для обязательного элемента док-та.
        /// </summary>
        Nullable<decimal> nDCID { get; }
        /// <summary>
        /// Вид параметра в первом типовом параметры детального описания позиции
        /// бухгалтерской проводки для элемента учетно документа регистрации.
        /// </summary>
        Nullable<decimal> nDCTP { get; }
    }
}
