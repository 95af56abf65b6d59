/*
 * Describes the call that adds a phase to a typical operation. Deriving from the delete service
 * gives it the operation ID and the phase number parameters. To these it adds the phase ID, the
 * execution place, the start condition, a flags mask, a logging switch sent as an integer, a
 * description, the serialized phase parameters, a comment template and extra information. The
 * update service derives from it and keeps the same parameter list, so a new parameter added here
 * reaches both calls.
 */
using System;
using System.Data;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Service
{
	/// <summary>
	/// Every property here and in the base class is an input only, so none carries a value back
	/// after execution.
	/// </summary>
	[RServiceNameAttribute("TYPICAL_OPERATION.DescriptionPhaseInOp_Insert", AutoAddErrorParam = true)]
    internal class RTypicalPhaseInOperationInsertService : RTypicalPhaseInOperationDeleteService
    {
        #region Properties

        /// <summary>
        /// Индентификатор фазы
        /// </summary>
        [RServiceProperty("p_phaseId",
                                  Direction = ParameterDirection.Input,
                                  OutDbType = DbParameterType.Decimal)]
        public decimal TypicalPhaseID { get; set; }

        /// <summary>
        /// Способ выполнения фазы
        /// </summary>
        [RServiceProperty("p_idPhaseExecutionPlace",
                                  Direction = ParameterDirection.Input,
                                  OutDbType = DbParameterType.Int32)]
        public int PhaseExecutionPlace { get; set; }

        /// <summary>
        /// Условие запуска фазы
        /// </summary>
        [RServiceProperty("p_phaseStartCondition",
                                  Direction = ParameterDirection.Input,
                                  OutDbType = DbParameterType.String)]
        public string Condition { get; set; }

        /// <summary>
        /// Флаги свойств фазы
        /// </summary>
        [RServiceProperty("p_opPhasePropertiesMask",
                                  Direction = ParameterDirection.Input,
                                  OutDbType = DbParameterType.Int32)]
        public int Flags { get; set; }

        /// <summary>
        /// Флаг разрешения логирования
        /// </summary>
        [RServiceProperty("p_isLoggingEnabled",
                                  Direction = ParameterDirection.Input,
                                  OutDbType = DbParameterType.Int32)]
        public int Logging { get; set; }

        /// <summary>
        /// Описание фазы
        /// </summary>
        [RServiceProperty("p_descriptionPhaseInOperation",
                                  Direction = ParameterDirection.Input,
                                  OutDbType = DbParameterType.String)]
        public string Description { get; set; }

        /// <summary>
        /// Сериализированные параметры фазы
        /// </summary>
        [RServiceProperty("p_strExecutionPhaseParameters",
                                  Direction = ParameterDirection.Input,
                                  OutDbType = DbParameterType.String)]
        public string SerializedParameters { get; set; }

        /// <summary>
        /// Шаблон комментария к фазе
        /// </summary>
        [RServiceProperty("p_phaseComment",
                                  Direction = ParameterDirection.Input,
                                  OutDbType = DbParameterType.String)]
        public string CommentTemplate { get; set; }

        /// <summary>
        /// Дополнительная информация по операции
        /// </summary>
        [RServiceProperty("p_sAddInfo",
                                  Direction = ParameterDirection.Input,
                                  OutDbType = DbParameterType.String)]
        public string AdditionalInfo { get; set; }

        #endregion
    }
}
