using System;

using QUARATOR.Common;
using QUARATOR.Business.Bank;
using QUARATOR.BankProduct.Product;
using QUARATOR.ViewModel.Core;
using QUARATOR.Money.MoneyPlan;

namespace QUARATOR.Business.Agree
    {
    /// <summary>
    /// Флаги тарифа
    /// </summary>
    [Flags]
    public enum RTarrigFlag : int
    {
        /// <summary>
        /// Fix and ProcentMode are separate bits (0x01 and 0x10), so a tariff can carry both flags
        /// at once.
        /// </summary>
        NoBits = 0,

        /// <summary>
        /// Фиксированная
        /// </summary>
        Fix = 0x01,

        /// <summary>
        /// Процентная
        /// </summary>
        ProcentMode = 0x10
        }
    }
