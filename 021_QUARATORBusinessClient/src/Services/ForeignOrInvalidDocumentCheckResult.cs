/*
 * Two-valued outcome of a foreign-or-invalid document check, with Passed as the zero default.
 */
using QUARATOR.Common;
using QUARATOR.Common.Services;
using QUARATOR.Data.ServiceDesk;
using QUARATOR.Business.Client.BClient;

namespace QUARATOR.Business.Client.Services
{
    public enum ForeignOrInvalidDocumentCheckResult
    {
        Passed = 0,
        NotPassed = 1
    }
}
