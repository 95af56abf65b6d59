using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core.XmlSerialization;
using QUARATOR.Business.TypeManager.Role;
using QUARATOR.Business.TypeManager.User;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.Security;
using QUARATOR.Common.Security;
using QUARATOR.Data.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using System.Windows;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Возможные значения текущего состояния ТО.
    /// </summary>
    public enum TypicalOperationState : int
    {
        /// <summary>
        /// Пользовательское состояние.
        /// </summary>
        UserDefined = -1,
        /// <summary>
        /// Действующая ТО.
        /// </summary>
        Enabled = 1,
        /// <summary>
        /// Отменённая ТО.
        /// </summary>
        Disabled = 0,

        // A closed typical operation, which can no longer be started
        Closed = Disabled,

        // An edited typical operation, held in the user-defined state until it is put in force
        draft = UserDefined
    }
}
