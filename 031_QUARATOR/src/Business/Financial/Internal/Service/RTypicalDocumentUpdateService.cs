/*
 * Update adapter that reuses every parameter of the insert adapter under the update procedure
 * name.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Internal.Service
{
    [RServiceName("FINANCIALSHEMA.TypicalDocument_Update")]
    class RTypicalDocumentUpdateService : RTypicalDocumentInsertService
    {
    }
}
