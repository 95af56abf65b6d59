/*
 * Collection type for the plan wrappers that the account wrapper builds and lists.
 */
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL
{
    public class _RAgreeAccountTarifWrapperCollection : RBaseObjectCollection<_RAgreeAccountTarifWrapper> {}
}
