using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Activity.Documents
{
    /// <summary>
    /// Деятельность простановки ограничений осходя из информации о договоре, указанном в документе выдачи наличных в 3.0
    /// </summary>
    /// <remarks>
    /// Является основной деятельностью для этапа-дуги выборки договоров в окно выборки 3.0
    /// Особенности:
    /// Проверяет число документов операции и если их больше одного - выводит ошибку
    /// Инварианты доступных видов деятельности:
    /// использование окна "Выборка договоров для проставления разовых списаний 3.0"
    /// </remarks>
    internal class RReservFundsOrderActivity : RBasePhaseActivity
    {
        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Состояние операции</param>
        public RReservFundsOrderActivity(IScriptState scriptState)
            : base(scriptState)
        {

        }
        #endregion
        #region Переопределённые методы

        /// <summary>
        /// Получить (или создать) окно для деятельности
        /// </summary>
        /// <remarks>Окно строится по VM</remarks>
        protected override IView OnGetView()
        {
            return new QUARATOR.View.Documents.RReservFundsOrderView();
        }

        /// <summary>
        /// Получить (или создать) ViewModel для деятельности
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return new QUARATOR.ViewModel.Documents.RReservFundsOrderViewModel(this);
        }

        /// <summary>
        /// Перед стартом выполнения деятельности
        /// </summary>
        /// <param name="activityParameters">Параметры</param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Проверка для режима просмотра, редактирования, удаления документа
            if ((ScriptState.OperationDocuments.Count == 0) &&
                ((WorkMode.Value != 2) || (WorkMode.Value == null)))
            {
                ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                // Terminate does not return from this method, so the checks below still run and
                // can add more errors.
                Terminate();
            }

            // Операция не должна содержать более одного документа
            if (ScriptState.OperationDocuments.Count > 1)
            {
                ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                Terminate();
            }

            // The mapping is 0 to None, 1 to Edit and 2 to Create; any other value, such as 3 or
            // 1.5, adds SM047 with the offending value.
            if (WorkMode.Value == 0)
            {
                ViewModel.EditMode = ViewModelEditMode.None;
            }
            else if (WorkMode.Value == 1)
            {
                ViewModel.EditMode = ViewModelEditMode.Edit;
            }
            else if (WorkMode.Value == 2)
            {
                ViewModel.EditMode = ViewModelEditMode.Create;
            }
            else
            {
                ScriptState.AddError("SM047", (int?)WorkMode.Value + "^РежимРаботы^1518");
                Terminate();
            }
            // The base start is called even after Terminate has been called above.
            base.OnStarting(activityParameters);
        }

        #endregion

        #region ActivityParameters

        #region Входящие параметры

        /// <summary>
        /// Входящий параметр. Режим работы выборки
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        NumberWrapper WorkMode
        {
            get
            {
                // An unset or empty parameter is replaced with a new wrapper holding 0, so callers
                // always read a non-null value, and an empty mode reads as 0.
                if (objWorkMode == null || objWorkMode.Value == null)
                    objWorkMode = new NumberWrapper(0);
                return objWorkMode;
            }
            set
            {
                objWorkMode = value;
            }
        }
        NumberWrapper objWorkMode;
        #endregion

        #region Входные и выходные параметры

        /// <summary>
        /// Выходной параметр. Идентификатор нового созданного ограничения
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдСозданногоРаспоряжения")]
        public NumberWrapper NewReservFundsID
        {
            get
            {
                // The getter never returns null: an unset output is replaced with an empty wrapper
                // that the step can fill in.
                if (objNewReservFundsID == null || objNewReservFundsID.Value == null)
                    objNewReservFundsID = new NumberWrapper();
                return objNewReservFundsID;
            }
            set
            {
                objNewReservFundsID = value;
            }
        }
        NumberWrapper objNewReservFundsID;

        /// <summary>
        /// Входной параметр. Идентификатор типового ограничения с шаблонами информации
        /// </summary>
        /// <remarks>
        /// Параметр не должен быть null, если указыван режим создания
        /// </remarks>
        [ActivityParameter(AlternativeName = "ИдТиповогоОграничения")]
        public NumberWrapper TypicalRestrictionID
        {
            get
            {
                // This may return null; the remarks require it to be set when creating.
                return objTypicalRestrictionID;
            }
            set
            {
                objTypicalRestrictionID = value;
            }
        }
        NumberWrapper objTypicalRestrictionID;
        #endregion

        #endregion        
    }
}
