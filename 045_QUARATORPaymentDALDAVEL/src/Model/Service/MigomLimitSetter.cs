using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Payment.DALDAVEL.Model.Service {
    /// <summary>
    /// Сервис установки лимита для мигом-участника
    /// </summary>
    [RServiceNameAttribute(@"RESTRACC.SetLimit", AutoAddErrorParam = false)]
    class MigomLimitSetter : RExecServiceAdapter {
        /// <summary>
        /// Идентификатор объекта операции
        /// </summary>
        [RServiceProperty("POPID")]
        public decimal OPID { get; set; }
        /// <summary>
        /// Идентификатор вида операций
        /// </summary>
        [RServiceProperty("PPHID")]
        public decimal PHID { get; set; }
        /// <summary>
        /// Идентификатор эм-участника
        /// </summary>
        [RServiceProperty("PEMID")]
        public decimal EMID { get; set; }
        /// <summary>
        /// Идентификатор объекта статистики операции
        /// </summary>
        [RServiceProperty("PSEID")]
        public decimal? SEID { get; set; }
        /// <summary>
        /// Идентификатор объекта ограничений
        /// </summary>
        [RServiceProperty("POBID")]
        public decimal? OBID { get; set; }
        /// <summary>
        /// Дата начала ограничений
        /// </summary>
        [RServiceProperty("PDATE")]
        public DateTime DATE { get; set; }
        /// <summary>
        /// Устанавливаемое значение ограничения по сумме
        /// </summary>
        [RServiceProperty("NEWSUM")]
        public decimal? NEWSUM { get; set; }
        /// <summary>
        /// Устанавливаемое значение ограничения по количеству операций
        /// </summary>
        [RServiceProperty("NEWCNT")]
        public decimal? NEWCNT { get; set; }

    }

    /// <summary>
    /// Отмена выставленного лимита
    /// </summary>
    [RServiceNameAttribute(@"RESTRACC.Back_SetLimit", AutoAddErrorParam = false)]
    class MigomLimitSetterBack : RExecServiceAdapter {
        /// <summary>
        /// Идентификатор объекта операции
        /// </summary>
        [RServiceProperty("POPID")]
        public decimal OPID { get; set; }
        /// <summary>
        /// Идентификатор вида операций
        /// </summary>
        [RServiceProperty("PPHID")]
        public decimal PHID { get; set; }
        /// <summary>
        /// Идентификатор эм-участника
        /// </summary>
        [RServiceProperty("PEMID")]
        public decimal EMID { get; set; }
        /// <summary>
        /// Идентификатор объекта статистики операции
        /// </summary>
        [RServiceProperty("PSEID")]
        public decimal? SEID { get; set; }
        /// <summary>
        /// Идентификатор объекта ограничений
        /// </summary>
        [RServiceProperty("POBID")]
        public decimal? OBID { get; set; }
    }

    /// <summary>
    /// Создание ограничения в МИГОМ
    /// </summary>
    [RServiceNameAttribute(@"RESTRPOINT.CREATE_LIMIT_AGENT", AutoAddErrorParam = true)]
    class MigomLimitCreator : RExecServiceAdapter {
        /// <summary>
        /// Идентификатор объекта операции
        /// </summary>
        [RServiceProperty("POPID")]
        public decimal OPID { get; set; }
        /// <summary>
        /// Идентификатор объекта статистики операции
        /// </summary>
        [RServiceProperty("PSEID")]
        public decimal? SEID { get; set; }
        /// <summary>
        /// Идентификатор вида операций
        /// </summary>
        [RServiceProperty("PPHID")]
        public decimal PHID { get; set; }
        /// <summary>
        /// Идентификатор эм-участника
        /// </summary>
        [RServiceProperty("PEMID")]
        public decimal EMID { get; set; }
        /// <summary>
        /// Идентификатор банковского кода
        /// </summary>
        [RServiceProperty("P_SBCD")]
        public decimal SBCD { get; set; }
        /// <summary>
        /// Тип ограничений
        /// </summary>
        [RServiceProperty("PTYPE")]
        public decimal LTYP { get; set; }
        /// <summary>
        /// Валюта ограничений
        /// </summary>
        [RServiceProperty("PCURR")]
        public decimal CURR { get; set; }
        /// <summary>
        /// Дата начала действия ограничений и пересчета лимита
        /// </summary>
        [RServiceProperty("PDATE")]
        public DateTime DATE { get; set; }
        /// <summary>
        /// Идентификатор источника данных о ограничения
        /// </summary>
        [RServiceProperty("PSYSN")]
        public String SystemName { get { return "Migom"; } }
        /// <summary>
        /// Идентификатор созданного ограничения
        /// </summary>
        [RServiceProperty(Direction=ParameterDirection.ReturnValue, OutDbType=DbParameterType.RUNIXCODE)]
        public decimal OBID { get; private set; }
    }

    /// <summary>
    /// Определение типа ограничения, на основе банковского кода и типа
    /// </summary>
    [RServiceNameAttribute(@"RESTRPOINT.GET_AGENT_LIMITCODE", AutoAddErrorParam = true)]
    class MigomLimitCodeFinder : RExecServiceAdapter {
        /// <summary>
        /// Тип операции
        /// </summary>
        [RServiceProperty("PTYPE")]
        public decimal LTYP { get; set; }
        /// <summary>
        /// Банковский код
        /// </summary>
        [RServiceProperty("P_SBCD")]
        public decimal SBCD{ get; set; }
        /// <summary>
        /// Система - источник
        /// </summary>
        [RServiceProperty("PSYSN")]
        public String SystemName { get { return "Migom"; } }
        /// <summary>
        /// Тип ограничения
        /// </summary>
        [RServiceProperty(Direction=ParameterDirection.ReturnValue, OutDbType=DbParameterType.RUNIXCODE)]
        public decimal? OBID { get; private set; }
    }
}
