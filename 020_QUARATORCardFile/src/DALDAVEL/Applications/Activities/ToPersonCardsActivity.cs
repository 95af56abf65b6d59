using QUARATOR.Activity.Core;
using QUARATOR.CardFile.DALDAVEL.Applications.ViewModels;
using QUARATOR.CardFile.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность формы выдачи карт
    /// </summary>
    public class ToPersonCardsActivity : RBasePhaseActivity
    {
        ///<summary>
        /// Конструктор ФА.
        ///</summary>
        /// <param name="scriptState">Состояние операции</param>
        public ToPersonCardsActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Получить представление
        /// </summary>
        /// <returns>Представление</returns>
        protected override IView OnGetView()
        {
            // A new view is built on every call, and it pairs with the view model returned below.
            return new ToPersonCardsView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        /// <returns>Модель представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model reads the PIN envelope and express personalization flags declared
            // below through this activity.
            return new ToPersonCardsViewModel(this);
        }

        /// <summary>
        /// Признак, что выдаваемые карты не требуют конверта с PIN
        /// </summary>
        [ActivityParameter(AlternativeName = "КартаБезPINКонверта")]
        public BoolWrapper DoNotUseEnvelopePIN { get; set; }

        /// <summary>
        /// Срочная персонализация
        /// </summary>
        [ActivityParameter(AlternativeName = "СрочнаяПерсонализация")]
        public BoolWrapper ExpressPersonalization { get; set; }

        /// <summary>
        /// Признак, что карты, номера которых находятся в заданном в параметрах диапазоне, 
        /// не требуют конверта с PIN
        /// </summary>
        [ActivityParameter(AlternativeName = "ПризнакКартаБезPINКонвертаПоДиапазону")]
        public BoolWrapper DoNotUseEnvelopePINOnCardRange { get; set; }
    }
}
