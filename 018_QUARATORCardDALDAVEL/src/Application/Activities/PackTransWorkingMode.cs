/*
 * Names three working modes numbered 0, 1, 2 in declaration order.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Client.Controls;
using Cards = QUARATOR.Card;
using QUARATOR.TypeManager.Types;
using QUARATOR.Core.ExceptionHandling;
using QUARATOR.Money;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    public enum PackTransWorkingMode
    {
        /// <summary>
        /// Value 0, hence the default of this type.
        /// </summary>
        Reference,
        Select,
        Processing
    }
}
