using System.Collections.Generic;
using QUARATOR.Business.Payment;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Правило разбора значения параметра платежа: fills other parameters of the payment from the
    /// value of the one it is registered for.
    /// </summary>
    public interface IParseLegalPaymentParameterCommand
    {
        /// <summary>
        /// Имя параметра шаблона, для которого зарегистрировано правило
        /// </summary>
        string ParameterName { get; }

        /// <summary>
        /// Whether the rule applies to payments by this template.
        /// </summary>
        bool IsGoodForTemplate(RTypicalLegalPaymentTemplate template);

        /// <summary>
        /// Whether the value can be parsed by the rule.
        /// </summary>
        bool CanExecute(string value);

        /// <summary>
        /// Parses the value and sets the parameters it gives.
        /// </summary>
        void Execute(RProviderLegalPaymentParameterCollection parameters);

        /// <summary>
        /// Параметры шаблона, которые заполняет разбор
        /// </summary>
        List<string> DependentParameters { get; }
    }
}
