using QUARATOR.Activity.Core;
using QUARATOR.Activity.Operation;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation;


namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Форма и вью модель поиска совпадения по всем записям в стоп-листе
    /// </summary>
    public class StoplistSearchInterpretActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктору
        /// </summary>
        /// <param name="scriptState"></param>
        public StoplistSearchInterpretActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #region Параметры активности

	    /// <summary>
        /// Режим работы операции
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        protected NumberWrapper WorkingModePhaseProperty { get; set; }

        /// <summary>
        /// Режим работы
        /// </summary>
        public WorkingModes WorkingMode
        {
            get 
            {
                // An unset mode parameter gives Undefined instead of throwing.
                if (!this.WorkingModePhaseProperty.IsNull)
                    return (WorkingModes)(int)this.WorkingModePhaseProperty.Value.Value; 

                return WorkingModes.Undefined;
            }
        }
	    /// <summary>
        /// Способ задания клиентов в операции
        /// </summary>
        [ActivityParameter(AlternativeName = "СпособЗаданияКлиентов")]
        protected NumberWrapper ClientDefinitionModeProperty { get; set; }

        /// <summary>
        /// Способ задания клиентов в операции
        /// </summary>
        public ClientDefinitionModes ClientDefinitionMode
        {
            get 
            {
                // An unset parameter gives Undefined instead of throwing.
                if (!this.ClientDefinitionModeProperty.IsNull)
                    return (ClientDefinitionModes)(int)this.ClientDefinitionModeProperty.Value.Value;

                return ClientDefinitionModes.Undefined;
            }
        }

        /// <summary>
        /// Ид клиента, в отношении которого осущ операция
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдКлиента")]
        protected NumberWrapper ClientIdProperty { get; set; }

         /// <summary>
        /// Ид клиента, в отношении которого осущ операция
        /// </summary>
        public decimal? ClientId
        {
            // Stays null when the "ИдКлиента" parameter is not set.
            get { return this.ClientIdProperty.Value; }
        }

        /// <summary>
        /// Тип клиента
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипКлиента")]
        protected NumberWrapper ClientTypeIdProperty { get; set; }

        /// <summary>
        /// тип клиента в котором проводится поиск
        /// </summary>
        public RObjectStandardTypes ClientType
        {
            // Throws when "ТипКлиента" is unset; OnStarting checks it first, but OnGetView calls
            // this getter as well.
            get { return (RObjectStandardTypes)((long)ClientTypeIdProperty.Value.Value); }
        }


	    /// <summary>
        /// Режим для фиксирования операциониста на случае отсутствия записей проведения операций для текущего Обьекта
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимТолькоПросмотра")]
        protected BoolWrapper ReadOnlyProperty { get; set; }

        public bool ReadOnly
        {
            get
            {
                // An unset flag counts as false, so the screen is editable by default.
                if (this.ReadOnlyProperty.Value == null)
                    return false;
                return this.ReadOnlyProperty.Value.Value;
            }
        }
        
        /// <summary>
        /// Параметр активности "Результат"
        /// </summary>
        /// <remarks>Первая цифра - результат запиьи в ВД результат операции</remarks>
        /// <remarks>Вторая цифра - результат проставления чекбокса обработка совпадений
        /// 1- проставлен чекбокс просмотренно
        /// 2 - непросмотренно
        /// </remarks>
        [ActivityParameter(AlternativeName = "Результат")]
        protected NumberWrapper ResultProperty { get; set; }

	    /// <summary>
        /// Ид текущего стоп-листа
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдСтопЛиста")]
        protected NumberWrapper StopListIdProperty { get; set; }

        /// <summary>
        /// Ид текущего стоп-листа
        /// </summary>
        public decimal? StopListId
        {
            // Stays null when the "ИдСтопЛиста" parameter is not set.
            get { return this.StopListIdProperty.Value; }
        }

	    /// <summary>
        /// Параметр, определяющий, ставить ли всем совпадениям статус "Одобренно", при выходе из формы 
        /// Является результатом проверки его информация отображается на кнопках, если он не проставлен выставляется флаг о не выполнении проверки
        /// </summary>
        [ActivityParameter(AlternativeName = "ПредустанавливатьСвязи")]
        protected BoolWrapper PresetMatchesAsApprovedProperty { get; set; }

	    /// <summary>
        /// Параметр, определяющий, ставить ли всем совпадениям статус "Одобренно", при выходе из формы 
        /// Является результатом проверки его информация отображается на кнопках, если он не проставлен выставляется флаг о не выполнении проверки
        /// </summary>
        public bool PresetMatchesAsApproved 
        { 
            get 
            { 
                // An unset parameter counts as false, so matches are not preset as approved.
                if(this.PresetMatchesAsApprovedProperty.Value == null)
                    return false;
                return this.PresetMatchesAsApprovedProperty.Value.Value;

            } 
        }

        #endregion Параметры активности

        #region Переопределение базовых методов


        /// <summary>
        /// Only Natural clients get the person form; every other client type, legal or not, falls
        /// through to the company form.
        /// </summary>
        protected override IView OnGetView()
        {
            // проверяем 
            if (this.ClientType == RObjectStandardTypes.NaturalClient)
                return new QUARATOR.FinancialMonitoring.DALDAVEL.Presentation.StoplistSearchFisInterpretView();

            else
                return new QUARATOR.FinancialMonitoring.DALDAVEL.Presentation.StoplistSearchJurInterpretView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new StoplistSearchInterpretViewModel(this);
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            // The client type is required because OnGetView picks the form by it; this throws
            // directly and is not caught, unlike in the other activities.
            if (!this.ClientTypeIdProperty.Value.HasValue)
                throw new RGeneralException("Не задано значение параметра ТипКлиента");

            // Sets the result to 1 on every start, before the screen can change it.
            this.ResultProperty.Value = 1;

           

            base.OnStarting(parameters);
        }

        #endregion Переопределение базовых методов
    }
}
