using System.Collections.Generic;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Payment systems, looked up by payment system flag.
    /// </summary>
    public interface IPaymentSystemCollection : IList<IPaymentSystem>
    {
        IPaymentSystem GetByID(string psfl);
    }
}
