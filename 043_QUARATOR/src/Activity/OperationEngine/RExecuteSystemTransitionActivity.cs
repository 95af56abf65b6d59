/*
 * Executes one system transition, chosen by a numeric parameter, on every operation document held
 * in the script state. OnStarting checks the number against TransitionSystemName. When the number
 * is zero or not a member, OnStarting records an ERROR_PARAMS error and calls Terminate, and it
 * stores the enum value. Process reads that stored value and, for each document, builds an RObject
 * from the document's primary object ID and type. It passes both to the environment's operation
 * engine helper.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Utility.Enums;

namespace QUARATOR.Activity.OperationEngine
{
    /// <summary>
    /// Базовый класс для действий над системным переходом
    /// </summary>
    public class RExecuteSystemTransitionActivity : RNonInterfacePhaseActivity
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="scriptState">Состояние сеанса скрипта</param>
        public RExecuteSystemTransitionActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Идентификатор системного перехода
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторСистемногоПерехода")]
        public NumberWrapper SystemTransitionID { get; set; }

        #region RActivity Members

        /// <summary>
        /// Действия при старте активности
        /// </summary>
        /// <param name="parameters">Параметры активности</param>
        protected override void OnStarting(IActivityParameters parameters)
        {
            // Stays 0 when the parameter is missing or null, and the check below treats 0 as
            // invalid.
            int iTransitionID = 0;
            if (SystemTransitionID != null && !SystemTransitionID.IsNull)
            {
                // A value outside the Int32 range makes Convert.ToInt32 throw OverflowException.
                iTransitionID = Convert.ToInt32(SystemTransitionID.Value.Value);
            }

            // Rejects zero and any number that is not a member of TransitionSystemName.
            if (iTransitionID == 0 ||
                !Enum.IsDefined(typeof(QUARATOR.Business.TypeManager.TransitionSystemName), iTransitionID))
            {
                ScriptState.ErrorCollection.Add(
                    new QUARATOR.Common.RError("ERROR_PARAMS", "ИдентификаторСистемногоПерехода"));
                Terminate();
            }

            TransitionID = (QUARATOR.Business.TypeManager.TransitionSystemName)iTransitionID;
            base.OnStarting(parameters);
        }

        /// <summary>
        /// Идентификатор системного перехода
        /// </summary>
        private QUARATOR.Business.TypeManager.TransitionSystemName TransitionID { get; set; }

        #region << RActivity.Process >>

        /// <summary>
        /// Действие в процессе работы
        /// </summary>
        /// <param name="parameters">Параметры активности</param>
        protected override void Process(IActivityParameters parameters)
        {
            IOperationEngineHelper helper = QUARATOR.Common.REnvironment.Current.OperationEngineHelper;
            foreach (QUARATOR.Business.BankOperation.IOperationDocument opd in ScriptState.OperationDocuments)
            {
                // PrimaryObjectID comes from IDraftOperationDocument, so a document that does not
                // implement it throws InvalidCastException.
                RObject dobj = new RObject(((QUARATOR.Business.BankOperation.IDraftOperationDocument)opd).PrimaryObjectID, opd.PrimaryObjectTypeID);
                // Documents are handled in collection order; an exception here leaves the
                // remaining documents untouched.
                helper.ExecuteTransitionBySystemName(this.TransitionID, dobj);
            }
        }

        #endregion

        #endregion
    }
}
