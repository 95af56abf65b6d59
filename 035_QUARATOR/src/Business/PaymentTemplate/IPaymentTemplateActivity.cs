using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.WPF;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.PaymentTemplate
{
    /// <summary>
    /// Editor activity for one typical legal payment template, configured from outside through the
    /// Set methods. GetPaymentTemplate returns the edited instance itself, so every edit lands on
    /// the object that was passed in. A caller that needs the unchanged template must copy it
    /// before calling SetPaymentTemplate.
    /// </summary>
    public interface IPaymentTemplateActivity : IActivity
    {
        /// <summary>
        /// Установить режим работы.
        /// </summary>
        /// <param name="workingMode">Режим работы</param>
        void SetWorkingMode(WorkingMode workingMode);
        /// <summary>
        /// Установить конечное поведение активити.
        /// </summary>
        /// <param name="saveTemplateWhenActivityEnd">Сохранять шаблон по завершении активити</param>
        /// <param name="validateTemplateBeforeExit">Проверять шаблон перед выходом (при установке этого свойтсва в true свойство saveTemplateWhenActivityEnd автоматически устанавливается в false).</param>
        void SetActivityEndBehaviour(bool saveTemplateWhenActivityEnd, bool validateTemplateBeforeExit);
        /// <summary>
        /// Реальный шаблон, содержащийся в редакторе. Не клон.
        /// </summary>
        /// <returns>Шаблон платежа</returns>
        ITypicalLegalPaymentTemplate GetPaymentTemplate();

        /// <summary>
        /// Задать типовой юридический шаблон для редактирования.
        /// </summary>
        /// <param name="paymentTemplate">Шаблон платежа</param>
        void SetPaymentTemplate(ITypicalLegalPaymentTemplate paymentTemplate);

        /// <summary>
        /// Установить объект состояния, в котором будут хранится все связанные между собой копии объектов
        /// </summary>
        /// <param name="scriptState"></param>
        void SetScriptState(IScriptState scriptState);


    }
}
