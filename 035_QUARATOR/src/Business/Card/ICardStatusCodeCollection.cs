using System.Collections.Generic;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Card status codes, looked up by status code.
    /// </summary>
    public interface ICardStatusCodeCollection : IList<ICardStatusCode>
    {
        ICardStatusCode GetByStatusCode(string exceptionIndicator);
    }
}
