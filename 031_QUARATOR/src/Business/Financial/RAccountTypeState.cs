/*
 * Account type states: none at -1, active at 1, deactive at 3.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Financial
{
    public enum RAccountTypeState
    {
        None = -1,

        Active = 1,

        Deactive = 3,
    }
}
