using QUARATOR.Common;
using QUARATOR.Business.Payment;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Перевод с дополнительными параметрами поля расширения получателя
    /// </summary>
    public interface IExtendParametersRemittance
    {
        /// <summary>
        /// Поля расширения получателя, доступные для изменения
        /// </summary>
        RBaseProviderLegalPayment ExtendParameters { get; set; }
    }
}
