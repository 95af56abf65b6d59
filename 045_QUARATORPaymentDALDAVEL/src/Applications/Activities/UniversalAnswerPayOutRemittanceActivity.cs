using QUARATOR.Activity.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Выплата перевода
    /// </summary>
    public class UniversalAnswerPayOutRemittanceActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Состояние скрипта</param>
        public UniversalAnswerPayOutRemittanceActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Метод события получения ViewModel
        /// </summary>
        /// <returns>ViewModel для активити</returns>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // The view model receives this activity, so it reads the wrong attempt count and the
            // show answer flag from the parameters below.
            return new UniversalAnswerPayOutRemittanceViewModel(this);
        }

        /// <summary>
        /// Метод события получения всех перечисленных View
        /// </summary>
        /// <returns>View активити</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            // A new view is made on every call, and the answer check state lives on the activity
            // parameters rather than on the view.
            return new UniversalAnswerPayOutRemittanceView();
        }

        /// <summary>
        /// Количество неправильных попыток ввода ответа клиента
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ЧислоНеверныхПопыток"
        )]
        public QUARATOR.Core.NumberWrapper WrongAttemptCount { get; set; }

        /// <summary>
        /// Показывать правильный ввод
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ПоказатьОтвет"
        )]
        public QUARATOR.Core.BoolWrapper ShowRightAnswer { get; set; }
    }
}
