/*
 * Declares two flag sets: a generic int mask whose members only name bit positions, and a ushort
 * mask of eight accrual-schema properties that includes an all-set value.
 */
using System;

using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Bank;
using QUARATOR.Business.Agree.Service;
using QUARATOR.Business.Agree.AgreeTermLogik;
using QUARATOR.Business.Client;
using QUARATOR.Business.Agree.Subdivision;
using QUARATOR.Business.Finance.Analytics;
using QUARATOR.Collection;
using QUARATOR.Business.OprRoute;
using QUARATOR.Business.Customer.Operation.Execution;
using QUARATOR.Business.Customer.Config.SignDT;
using QUARATOR.Core.Classes;
using QUARATOR.BankProduct.Restriction;
using QUARATOR.Money.MoneyPlan;
using QUARATOR.Core.Classes.LogicLevel2;
using QUARATOR.Business.BankPromoAction.PromoProgram;
using QUARATOR.Store.Cache;
using QUARATOR.BankProduct.Product;
using QUARATOR.TypeManager;
using QUARATOR.Business.GL.BalancePlan;
using QUARATOR.Money.MoneyRulePlan;
using QUARATOR.TypeManager.Reg;
using QUARATOR.Business.Agree.Rate;
using QUARATOR.BankTopology;
using QUARATOR.Web.Store;

namespace QUARATOR.Agree.Agree
    {
    /// <summary>
    /// Универсальные битовые флаги
    /// </summary>
    [Flags]
    public enum RUniversalBitFlag : int
        {
        NoBits = 0,
        /// <summary>
        /// Each flN equals 2^N, from fl0 = 1 up to fl30 = 1073741824, which gives 31 named bits.
        /// Bit 31, the sign bit of int, has no name.
        /// </summary>
        fl0 = 1,
        fl1 = 2,
        fl2 = 4,
        fl3 = 8,
        fl4 = 16,
        fl5 = 32,
        fl6 = 64,
        fl7 = 128,
        fl8 = 256,
        fl9 = 512,
        fl10 = 1024,
        fl11 = 2048,
        fl12 = 4096,
        fl13 = 8192,
        fl14 = 16384,
        fl15 = 32768,
        fl16 = 65536,
        fl17 = 131072,
        fl18 = 262144,
        fl19 = 524288,
        fl20 = 1048576,
        fl21 = 2097152,
        fl22 = 4194304,
        fl23 = 8388608,
        fl24 = 16777216,
        fl25 = 33554432,
        fl26 = 67108864,
        fl27 = 134217728,
        fl28 = 268435456,
        fl29 = 536870912,
        fl30 = 1073741824
        }

    /// <summary>
    /// Свойства схемы начисления
    /// </summary>
    [Flags]
    public enum SchemaPropertiesFlag : ushort
        {
        /// <summary>
        /// These flags live in a ushort, and only the low byte of its 16 bits is named.
        /// </summary>
        NoBits = 0,
        MinPeriodBalanceAcc = 1,
        CurrentPeriodAgreeProlong = 2,
        CondMinPeriodBalanceAcc = 4,
        AdditionalRates = 8,
        IgnoreIncreaseNormRate = 16,
        OneTimeCalcUserFunction = 32,
        PurposeUserFunction = 64,
        ModeUseRatesSpecialSchema = 128,
        /// <summary>
        /// AllBits = 255 = 1 + 2 + 4 + ... + 128, the OR of the eight properties above. Masking
        /// with AllBits keeps all of them and nothing from the upper byte.
        /// </summary>
        AllBits = 255
        }
    }
