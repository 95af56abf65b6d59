using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Financial.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Screen step for choosing elements from a picklist for an object. Report parameters are used
    /// for loading values and for searching the tree, and the choice is returned through the result
    /// parameter.
    /// </summary>
    public class RSelectListOfChoiceElementActivity : RBasePhaseActivity
    {
        public RSelectListOfChoiceElementActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        #region Properties
        /// <summary>
        /// Идентификатор "Классификатора писков значений" 
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДСписка")]
        public NumberWrapper ListOfChoiceID { get; set; }


        /// <summary>
        /// Идентификатор объекта для которого редактируется список
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДОбъекта")]
        public NumberWrapper ObjectID { get; set; }


        /// <summary> 
        /// PromoFE | Параметры отчета для начитки значений списка
        /// </summary>
        [ActivityParameter(AlternativeName = "ПараметрыОтчетаДляНачиткиСписка")]
        public StringWrapper ReportToGetValuesAdditionParameters { get; set; }


        /// <summary>
        /// PromoFE | Параметры отчета для поиска элемента по дереву
        /// </summary>
        [ActivityParameter(AlternativeName = "ПараметрыОтчетаДляПоискаПоДереву")]
        public StringWrapper ReportToFindInTreeAdditionParameters { get; set; }


        /// <summary>
        /// Результат
        /// </summary>
        [ActivityParameter(AlternativeName = "Результат")]
        public StringWrapper OutResult { get; set; }

        /// <summary>
        /// РежимМножественногоВыбора
        /// </summary>
        [ActivityParameter(AlternativeName = "МножественныйВыбор")]
        public BoolWrapper MultiSelectionMode { get; set; }

        /// <summary>
        /// Запрещать ли менять автоматические выбранные состояния
        /// </summary>
        [ActivityParameter(AlternativeName = "ЗапретИзмененияАвтоВыборанного")]
        public BoolWrapper ForbidToChangeAutoSelected { get; set; }
        #endregion

        protected override IView OnGetView()
        {
            return new RSelectListOfChoiceElementView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RSelectListOfChoiceElementViewModel(this); ;
        }

    }
}
