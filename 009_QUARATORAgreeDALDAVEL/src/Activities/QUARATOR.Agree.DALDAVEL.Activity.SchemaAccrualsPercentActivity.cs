using QUARATOR.Activity.Core;
using QUARATOR.Agree.DALDAVEL.ViewModels;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Security;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.Activities
{
    // Возможные варианты входных параметров:
    // 1. WorkMode = ПРОСМОТР, IdSchema - идентификатор существующей схемы
    // 2. WorkMode = НОВЫЙ (WorkMode or BankOperation = НОВЫЙ), IdSchema = null (не определен)
    // 3. BankOperation = Схема_НАЧИСЛЕНИЯ, IdSchema - идентификатор создаваемой схемы
    // 4. WorkMode = НОВАЯ ВЕРСИЯ, IdSchema - идентификатор существующей схемы. Создание новой версии на основе текущей
    internal class SchemaAccrualsPercentActivity : RBasePhaseActivity
    {
        /// <summary>
        /// IdSchema starts as null. Its setter is private, so only the two-argument constructor can
        /// set it.
        /// </summary>
        public SchemaAccrualsPercentActivity(IScriptState scriptState)
            : base(scriptState)
        {
            IdSchema = null;
        }

        public SchemaAccrualsPercentActivity(IScriptState scriptState, NumberWrapper workMode, NumberWrapper idSchema)
            : this(scriptState)
        {
            WorkMode = workMode;
            IdSchema = idSchema;
        }

        protected override IViewModel OnGetViewModel()
        {
            // Абстрактоный метод. Создает соответствующую модель представления
            // В зависимости от табличного значения данных параметров:
            // BankOperation = Продукт_ДОП_УСЛОВИЯ, WorkMode = Новый, Тип док-та первичного объекта 
            // = 907 (Бонусы) => Схема начислений %% по дополнительным условиям продуктов

            IViewModel viewModel;

            // The bonus schema view model is chosen only when the first operation document's
            // primary object has the Bonus base type. No documents, or any other base type, gives
            // the ordinary accrual schema view model.
            if (ScriptState.OperationDocuments.Count > 0)
            {
                if (ScriptState.OperationDocuments[0].PrimaryObjectBaseTypeID == (long)RObjectStandardTypes.TypicalBankPromoAction)
                {
                    viewModel = new SchemaBonusProgrammViewModel(this);
                }
                else
                {
                    viewModel = new SchemaAccrualsPercentViewModel(this);
                }
            }
            else
            {
                viewModel = new SchemaAccrualsPercentViewModel(this);
            }

            return viewModel;
        }

        protected override IView OnGetView()
        {
            return new QUARATOR.Agree.DALDAVEL.Views.SchemaAccrualsPercentView();
        }

        /// <summary>
        /// Параметр-Режим работы:
        /// DataViewRowState - "ПРОСМОТР", "НОВЫЙ", "НОВАЯ ВЕРСИЯ"
        /// </summary>
        public NumberWrapper WorkMode { get; set; }

        /// <summary>
        /// IdSchema - идентификатор схемы, с которой совершаются действия
        /// </summary>
        public NumberWrapper IdSchema { get; private set; }
    }


    /// <summary>
    /// Активити для открытия карты исторического элемента "Схема начислений %% по дополнительным условиям питания вкладов"
    /// </summary>
    internal class HistoricalSchemaAccrualsPercentActivity : SchemaAccrualsPercentActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="ScriptState">Состояние скрипта</param>
        public HistoricalSchemaAccrualsPercentActivity(IScriptState ScriptState)
            : base(ScriptState)
        {
        }

        /// <summary>
        /// Возвращает ViewModel карты
        /// </summary>
        /// <returns>ViewModel карты</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The history ID is checked here, not in OnStarting, because this is where the view
            // model that needs it is built.
            if (HistoryID.IsNull || !HistoryID.Value.HasValue)
            {
                ScriptState.AddError("TEXT", "Не задан идентификатор элемента истории!");
                // Execution continues after Terminate, so the historical view model is still
                // constructed even when HistoryID is missing.
                Terminate();
            }

            return new QUARATOR.Agree.DALDAVEL.ViewModels.HistoricalSchemaAccrualsPercentViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new QUARATOR.Agree.DALDAVEL.Views.SchemaAccrualsPercentView();
        }

        /// <summary>
        /// Идентификатор исторического элемента,  для которого открывается карта
        /// </summary>
        [ActivityParameter(AlternativeName = "HistoryID")]
        public NumberWrapper HistoryID { get; set; }
    }
}
