/*
 * Names three change kinds, Add, Modify and Delete, valued 0, 1, 2 by order.
 */
using QUARATOR.Core;
using QUARATOR.Core.ExceptionHandling;

namespace QUARATOR.Card.DALDAVEL.Applications.ViewModels
{
    #region Enums

    public enum RAnaliticIndicatorChangeType
    {
        Add,
        Modify,
        Delete
    }

    #endregion
}
