using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.Common;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Действие задачи выбора направления перевода до точки выдачи
    /// </summary>
    public partial class UniversalChooseRemmitanceDestinationActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState"></param>
        public UniversalChooseRemmitanceDestinationActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        /// <summary>
        /// The phase asks for its view model here; the view model is handed this activity so it can
        /// read the preset parameters declared below.
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return new UniversalChooseRemmitanceDestinationViewModel(this);
        }

        /// <summary>
        /// Builds the view for this step; it is paired with the view model created above.
        /// </summary>
        protected override IView OnGetView()
        {
            return new UniversalChooseRemmitanceDestinationView();
        }

        /// <summary>
        /// Системное имя провайдера
        /// </summary>
        [ActivityParameter(AlternativeName = "СистемноеИмяПровайдера")]
        public StringWrapper ProviderSystemName { get; set;}

        /// <summary>
        /// Имя услуги оформления
        /// </summary>
        [ActivityParameter(AlternativeName = "ИмяУслугиОформления")]
        public StringWrapper ServiceName { get; set;}

        /// <summary>
        /// Предопределенная валюта перевода
        /// </summary>
        [ActivityParameter(AlternativeName = "ВалютаПеревода")]
        public NumberWrapper PresetCurrencyID { get; set; }

        /// <summary>
        /// Предопределенная страна выплаты перевода
        /// </summary>
        [ActivityParameter(AlternativeName = "СтранаВыплаты")]
        public NumberWrapper PresetCountryID { get; set; }

        /// <summary>
        /// Предопределенный регион выплаты перевода
        /// </summary>
        [ActivityParameter(AlternativeName = "РегионВыплаты")]
        public StringWrapper PresetRegion { get; set; }

        /// <summary>
        /// Предопределенная область выплаты перевода
        /// </summary>
        [ActivityParameter(AlternativeName = "ОбластьВыплаты")]
        public StringWrapper PresetArea { get; set; }

        /// <summary>
        /// Предопределенный город выплаты перевода
        /// </summary>
        [ActivityParameter(AlternativeName = "ГородВыплаты")]
        public StringWrapper PresetCity { get; set; }

        /// <summary>
        /// Предопределенный населенный пункт
        /// </summary>
        [ActivityParameter(AlternativeName = "НаселенныйПунктВыплаты")]
        public StringWrapper PresetPopulationAggregate { get; set; }

        /// <summary>
        /// Предопределенный флаг создания безадресного перевода
        /// </summary>
        [ActivityParameter(AlternativeName = "СоздаватьБезадресныйПеревод")]
        public BoolWrapper PresetUnAddressedFlag { get; set; }

        /// <summary>
        /// Предопределенный id шаблона перевода
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДШаблонаПараметров")]
        public NumberWrapper TemplateID { get; set; }
    }
}
