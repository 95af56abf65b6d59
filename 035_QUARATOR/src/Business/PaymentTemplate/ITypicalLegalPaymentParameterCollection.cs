using QUARATOR.Business.Core;
using QUARATOR.Collection;

namespace QUARATOR.Business.PaymentTemplate
{
    /// <summary>
    /// The parameters of a typical legal payment template.
    /// </summary>
    public interface ITypicalLegalPaymentParameterCollection : IObjectCollection<ITypicalLegalPaymentParameter>
    {
    }
}
