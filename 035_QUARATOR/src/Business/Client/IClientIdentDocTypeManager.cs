/*
 * Contract holding two lists of identity-document types and finding a type by a decimal key.
 */
using System.Collections.Generic;

namespace QUARATOR.Business.Client
{
    public interface IClientIdentDocTypeManager
    {
        List<INaturalIdentDocType> ClientIdentDocTypeCollection { get; }

        List<INaturalIdentDocType> ClientBaseIdentDocTypeCollection { get; }

        INaturalIdentDocType Find(decimal p_nDCTP);
    }
}
