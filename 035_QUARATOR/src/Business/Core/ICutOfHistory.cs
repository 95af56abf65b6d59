using System;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Состояние объекта на момент времени в истории операций 
    /// </summary>
    public interface ICutOfHistory : IObjectReference
    {
        /// <summary>
        /// "Владелхец" среза
        /// </summary>
        IObject Owner { get; }

        /// <summary>
        /// Такой же объект но на предыдущий момент
        /// </summary>
        ICutOfHistory PreviousCutOfHistory { get; }

        /// <summary>
        /// Текущий это последний срез?
        /// </summary>
        bool IsLast { get; }

        #region история информации для полного отката операции

        /// <summary>
        /// Оператор
        /// </summary>
        IUser Employee { get; }

        /// <summary>
        /// Дата внесения изменения для а. у.
        /// </summary>
        DateTime? ChangeDate { get; }

        /// <summary>
        /// Дата проведения
        /// </summary>
        DateTime? OperDate { get; }

        /// <summary>
        /// Операция у оператора
        /// </summary>
        decimal? OPID { get; }

        /// <summary>
        /// Код реальной операции
        /// </summary>
        decimal? OPTP { get; }

        /// <summary>
        /// Типовая боперация вызвавшая данное изменение
        /// </summary>
        ITypicalOperation TypicalOperation { get; }

        /// <summary>
        /// идентификатор файла-приказа тек. опер
        /// </summary>
        decimal? PHID { get; }

        /// <summary>
        /// идентификатор записи в таблице отсылок
        /// </summary>
        decimal? SEID { get; }
        #endregion

        /// <summary>
        /// Последний срез для отката, т.е. можно или нет его откатить.
        /// </summary>
        bool IsLastForRollback { get; }

        /// <summary>
        /// Ои является срезом, помогающим откатить последнюю операцию, если
        /// IsLastForRollback == false
        /// </summary>
        ICutOfHistory CutOfHistoryForRollback { get; }

        /// <summary>
        /// Срез, который нужен для того, чтобы откатить последнюю операцию исходя из той ситуации,
        /// которая сложилась в данный момент.
        /// </summary>
        ICutOfHistory CutOfHistoryOfRealObjectState { get; }

        /// <summary>
        /// текущая операция уже откатилина
        /// </summary>
        bool IsRollbacked { get; }

        /// <summary>
        /// Cut state serialized as XML text, read-only through this interface.
        /// </summary>
        string XmlDocument { get; }
    }
}
