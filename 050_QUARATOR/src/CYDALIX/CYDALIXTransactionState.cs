/*
 * Names four transaction states: none, started, committed and rolled back.
 */
namespace QUARATOR.CYDALIX
{
    using Oracle.DataAccess.Client;
    using System.Security;

    internal enum CYDALIXTransactionState
    {
        NoTransaction,
        Started,
        Committed,
        Rollbacked
    }
}
