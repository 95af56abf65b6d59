/*
 * Names three working modes; members get implicit values 0, 1, 2 in declaration order.
 */
using System.Windows;
using System.Windows.Controls;
using Cards = QUARATOR.Card;
using QUARATOR.Core;
using QUARATOR.Client.Controls;
using QUARATOR.TypeManager.Types;
using QUARATOR.Core.ExceptionHandling;
using QUARATOR.Money;
using QUARATOR.Card.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    public enum DetailedPositionsWorkingMode
    {
        /// <summary>
        /// Value 0, hence the default of this type.
        /// </summary>
        Reference,
        SelectTransactions,
        Processing
    }
}
