/*
 * Names three modes, Create, Edit and View, numbered 0, 1, 2 in declaration order.
 */
using System.Security;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.BankOperation.Business;
using QUARATOR.Client.Controls;
using QUARATOR.Core;
using QUARATOR.Core.ExceptionHandling;
using QUARATOR.ExternalSystem.ESWeb;
using QUARATOR.ExternalSystem.ESWeb.DataContracts;
using QUARATOR.TypeManager.Types;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    public enum ModeOfWork
    {
        /// <summary>
        /// Value 0, so the default of this type.
        /// </summary>
        Create,
        Edit,
        View
    }
}
