using System;
using QUARATOR.Common;
using QUARATOR.BankProduct.Roles;
using QUARATOR.BankProduct.Product;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Agree
    {
    #region Состояния реестра залога, определяющие актуальность информации из реестра залога

    /// <summary>
    /// Состояния реестра залога, определяющие актуальность информации из реестра залога.
    /// </summary>
    [Flags]
    public enum PledgeCertificateState : int
        {
        /// <summary>
        /// Пользовательское состояние, требует дополнительной обработки.
        /// </summary>
        UserDefined = -1,

        /// <summary>
        /// Информация внесена в реестр залога. Информация актуальная.
        /// </summary>
        New = 0,

        /// <summary>
        /// Информация обрабатывается в реестре залога. Информация неактуальная.
        /// </summary>
        RegProcess = 1,

        /// <summary>
        /// Информация актуальна в реестре залога.
        /// </summary>
        Active = 2,

        /// <summary>
        /// Ожидается ответ на запрос об исправлении данных. Информация неактуальная.
        /// </summary>
        WaitAnswer = 3,

        /// <summary>
        /// Информация об аннулировании обрабатывается в реестре залога. Информация неактуальная.
        /// </summary>
        CancelledProcess = 5,

        /// <summary>
        /// Информация отменена из реестра залога. Информация неактуальная.
        /// </summary>
        Cancelled = 4,

        /// <summary>
        /// Information registered automatically and confirmed, under the name its callers use.
        /// </summary>
        Confirmed = Active
        }
    #endregion
    }
