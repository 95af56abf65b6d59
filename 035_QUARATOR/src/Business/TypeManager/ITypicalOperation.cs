using System;
using System.Collections.Generic;
using QUARATOR.Core.Security;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Core.AdditionalInfo.Attribute;
using QUARATOR.Business.Financial;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Описывает типовую операцию
    /// </summary>
    public interface ITypicalOperation : IBusinessObject<TypicalOperationState>, IRightSubject
    {
        /// <summary>
        /// возвращает типовую операцию обработчик ошибок
        /// </summary>
        ITypicalOperation ErrorHandlerTypicalOperation { get; }
        
        /// <summary>
        /// Получить свойство, указывающее типовой документ операции в обен документе
        /// </summary>
        ITypicalOperationDocument TypicalOperationDocument { get; }
        /// <summary>
        /// возвращает признак "Только Pure C# операция"
        /// </summary>
        bool IsPureCSharpOperation { get; }
        /// <summary>
        /// возвращает признак "Только Pure PLSQL операция"
        /// </summary>
        bool IsPurePLSQLOperation { get; }
        /// <summary>
        /// Возвращает true если операция является я операцией поучения документа с централизованной обработкой
        /// (Операции, помечаемые данным признаком загружают все копии в плактороы. Глобальные документы из таких операций запрещается создавать через FORM_SERT)
        /// </summary>
        bool IsBankOrderOperation { get; }

        /// <summary>
        /// Возвращает true, если после выполнения операции необходимо удалить запись из таблицы BP_OPERATIONS
        /// </summary>
        bool IsDeletingAfterEnd { get; }
        /// <summary>
        /// Возвращает true если операция является операцией обработки запросов с внешних систем
        /// </summary>
        bool IsProcessingOfQueriesExternalSystems { get; }

        /// <summary>
        /// When this is true, sums calculated at the financial stage are kept rather than deleted.
        /// </summary>
        bool IsNoDeletingOfSumsCalculatedAtFinancialStage { get; }
        /// <summary>
        /// Возвращает признак "Является технологической операцией"
        /// </summary>
        bool IsTechnologicalOperation { get; }
        /// <summary>
        /// флаг, определяющий, запрещен ли запуск данной операции из меню программы
        /// </summary>
        bool IsNotExecutableFromMenu { get; }
        /// <summary>
        /// признак эксклюзивности операции, может быть только одна выполняющаяся операция с данным признаком
        /// </summary>
        bool IsWorkingInExclusiveMode { get; }
        /// <summary>
        /// Расписание. Значение признака указывает, допустимо ли запускать операцию в автоматичсеком режиме
        /// </summary>
        bool IsTimetable { get; }
      
        /// <summary>
        /// Операция является операцией, работающей с типовыми договорами физических лиц
        /// </summary>
        bool IsWorkingWithPhysicalPersonsContracts { get; }
        /// <summary>
        /// Операция является операцией, работающей с договорами, котоыре уже на экземлпяре, а не пользователе, и
        /// типовые процедуры которых выполняются при операции
        /// </summary>
        bool IsWorkingWithReadyOperationalDocuments { get; }
        /// <summary>
        /// Операция является операцией обсулживания физических лиц.
        /// </summary>
        bool IsServiceOfPhysicalPersons { get; }

        /// <summary>
        /// Операция является операцией, работающей с типовыми договорами юридических лиц
        /// </summary>
        bool IsWorkingWithJuridicalPersonsContracts { get; }

        /// <summary>
        /// Получить коллекцию входных, выходных и возвратных параметров
        /// </summary>
        ITypicalOperationParameterCollection Parameters { get; }
        
        /// <summary>
        /// Выходной параметр
        /// </summary>
        ITypicalOperationParameter ResultParameter { get; }

        /// <summary>
        /// Получить признак, указывающий, что типовая операция является стандартной (признак STANDALONE в ДСТО)
        /// </summary>
        bool IsStandard { get; }
        /// <summary>
        /// Получить коллекцию этапов типовой операции
        /// </summary>
        ITypicalPhaseInOperationCollection TypicalPhasesInOperation { get; }
        /// <summary>
        /// Получить системное имя типовой операции
        /// </summary>
        TypicalOperationSystemName SystemName { get; }
        /// <summary>
        /// Получить описание типовой операции
        /// </summary>
        string Description { get; }
        /// <summary>
        /// Получить группу типовой операции
        /// </summary>
        string GroupDescription { get; }
        /// <summary>
        /// Получить уровень видимости типовой операции в филиале (уровень доступа служащего к данной операции)
        /// </summary>
        DepartmentLevelVisibility DepartmentLevel { get; }

        /// <summary>
        /// Проверка допустимости доступа текущего пользователя к объекту.
        /// </summary>
        /// <param name="obj">Объект доступа</param>
        /// <returns></returns>
        bool HasPermissionForObject(IBDObjectReference obj);

        /// <summary>
        /// Проверка допустимости доступа текущего пользователя к объекту.
        /// </summary>
        /// <param name="id">id объекта</param>
        /// <param name="typeID">Тип объекта</param>
        /// <returns></returns>
        bool HasPermissionForObject(decimal id, long typeID);

    }


    /// <summary>
    /// Описывает параметры типовой операции
    /// </summary>
    public interface ITypicalOperationParameter : IBaseObject, IName
    {
        /// <summary>
        /// The parameter ID. Its direction comes from IsInput, IsOutput and IsResult, and a
        /// parameter can be input and output at once. The result parameter is the one that
        /// ITypicalOperationParameterCollection.ResultParameter returns.
        /// </summary>
        decimal ID { get; }
        bool IsOutput { get; }
        bool IsInput { get; }
        bool IsResult { get; }
        QUARATOR.Core.TypeOfParameter Type { get; }
        string Description { get; }

    }

    /// <summary>
    /// Описывает коллекцию типовых параметров операции
    /// </summary>
    public interface ITypicalOperationParameterCollection : IList<ITypicalOperationParameter>
    {
        /// <summary>
        /// возвращает результирующий параметр; null в противном случае
        /// </summary>
        /// <returns></returns>
        ITypicalOperationParameter ResultParameter { get; }
        /// <summary>
        /// Возвращает параметр по имени
        /// </summary>
        /// <param name="parameterName"></param>
        /// <returns></returns>
        ITypicalOperationParameter FindByName(string parameterName);
    }
}
