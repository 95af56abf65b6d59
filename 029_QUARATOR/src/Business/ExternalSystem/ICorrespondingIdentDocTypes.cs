using System.Collections.Generic;
using QUARATOR.Business.Client;

namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>
    /// Типы документов банка, которые соответствуют типу документа внешней системы.
    /// </summary>
    public interface ICorrespondingIdentDocTypes : IEnumerable<INaturalIdentDocType>
    {
    }
}
