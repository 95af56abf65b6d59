using System.Collections.Generic;
using QUARATOR.Business.Client;

namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>
    /// The bank's document types that correspond to a document type of an external system.
    /// </summary>
    public interface ICorrespondingIdentDocTypes : ICollection<INaturalIdentDocType>
    {
    }
}
