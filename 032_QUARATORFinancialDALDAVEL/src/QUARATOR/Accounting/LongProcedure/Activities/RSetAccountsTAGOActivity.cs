using System;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.LongProcedure;
using QUARATOR.Core;
using QUARATOR.Core.Data;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Reporting.OpenXml;
using QUARATOR.Utility.Core.OperationEngine.Json;
using QUARATOR.Core.Globalization;
using QUARATOR.Common.CompositeStates;
using System.Windows;
using QUARATOR.ViewModel.Interfaces;

namespace QUARATOR.Accounting.LongProcedure.Activities
{
    /// <summary>
    /// Активность, выполняющая хранимую процедуру установки значения тега доступа счетов
    /// </summary>
    public class RSetAccountsTAGOActivity : LongProcedureActivityBase
    {

        /// <summary>
        /// Конструктор для запуска из вышестоящей активности
        /// </summary>
        /// <param name="scriptState">Состояние вышестоящей активности</param>
        public RSetAccountsTAGOActivity(IScriptState scriptState)
            : base(scriptState)
        { }

        /// <summary>
        /// Получить наименование хранимой процедуры
        /// </summary>
        /// <returns>Наименование хранимой процедуры</returns>
        protected override String GetProcedureName()
        {
            return "AC.Account_SetAccessTagValue";
        }

        /// <summary>
        /// Получить уникальное наименование хранимой процедуры
        /// </summary>
        /// <returns>Уникальное наименование хранимой процедуры</returns>
        protected override String GetProcedureUnicName()
        {
            return "AC.Account_SetAccessTagValue";
        }

        /// <summary>
        /// Rollback calls the same procedure with the same parameters. The procedure reads the
        /// rollback flag in the parameter string to pick the direction.
        /// </summary>
        protected override string GetRollbackProcedureName()
        {
            return "AC.Account_SetAccessTagValue";
       }

        /// <summary>
        /// Получить строку параметров, передаваемых в хранимую процедуру
        /// </summary>
        /// <returns>строка параметров</returns>
        protected override String GetProcedureParams()
        {
            return sProcParams;
        }

        protected override string GetRollbackProcedureParams()
        {
            return sProcParams;
        }

        /// <summary>
        /// Строка параметров хранимой процедуры
        /// </summary>
        private string sProcParams;

        /// <summary>
        /// Вызывается при старте действия    
        /// </summary>
        /// <param name="parameters">Параметры активности</param>
        protected override void OnStarting(IActivityParameters parameters)
        {
            // Проверить обязательные реквизиты
            if (BulkCommit.IsNull == true)
            { ScriptState.AddError("SM047", "<null>^" + "ФиксацияПоПачкам"); this.Terminate(); }

            // Характеристики запуска действия
            StringBuilder str = new StringBuilder();
            // Fields are joined by '^' in a fixed order that the procedure expects: OPID, PHID,
            // logging, rollback, mode, bulk commit, bulk size. Reordering them breaks the call.
            str.Append(ScriptState.OPID);
            str.Append("^" + ScriptState.PHID);
            str.Append("^" + (ScriptState.Logging == true ? 1 : 0));
            str.Append("^" + (ScriptState.Rollback == true ? 1 : 0));

            // A null work mode is sent as an empty field, not as zero. For example, with flags
            // off, mode null and size 5000 the string is "OPID^PHID^0^0^^1^5000".
            str.Append("^" + ((WorkMode.IsNull)? string.Empty : ((Int32)WorkMode.Value.Value).ToString()));
            str.Append("^" + ((Int32)BulkCommit.Value.Value).ToString());
            str.Append("^" + ((BulkSize.IsNull)? string.Empty : ((Int32)BulkSize.Value.Value).ToString()));
            
            // Параметры процедуры (значения)
            this.sProcParams = str.ToString();

            base.OnStarting(parameters);
        }

        /// <summary>
        /// Режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkMode
        {
            get
            {
                return objWorkMode;
            }
            set
            {
                objWorkMode = value;
            }
        }
        private NumberWrapper objWorkMode;

        /// <summary>
        /// Фиксация по пачкам
        /// </summary>
        [ActivityParameter(AlternativeName = "ФиксацияПоПачкам")]
        public NumberWrapper BulkCommit
        {
            get
            {
                return objBulkCommit;
            }
            set
            {
                objBulkCommit = value;
            }
        }
        private NumberWrapper objBulkCommit;

        /// <summary>
        /// Размер пачки
        /// </summary>
        [ActivityParameter(AlternativeName = "РазмерПачки")]
        public NumberWrapper BulkSize
        {
            // Falls back to a batch of 5000 whenever the value is missing or null. The default
            // then stays stored in the field.
            get
            {
                if (objBulkSize == null || objBulkSize.IsNull)
                {
                    objBulkSize = new NumberWrapper(5000);
                }
                return objBulkSize;
            }
            set
            {
                objBulkSize = value;
            }
        }
        private NumberWrapper objBulkSize;
    }
}
