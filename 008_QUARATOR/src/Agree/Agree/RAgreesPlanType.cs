/*
 * Declares agreement categories of bank products as a [Flags] enum in which each category owns its
 * own bit of an int, so one value can hold several categories and each can be tested by masking. A
 * bonus-program bit sits above the category bits, and all_bit gathers exactly the category bits. A
 * second namespace adds a two-value enum that separates loan principal debt from the interest on
 * it. The DisplayString attributes carry the Russian caption of each value.
 */
using System;

using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Interface;
using QUARATOR.TypeManager.Reg;
using QUARATOR.Business.Bank;
using QUARATOR.BankProduct.Roles;
using QUARATOR.BankProduct.Product;
using QUARATOR.Collection;
using QUARATOR.Business.Financial;
using QUARATOR.BankProduct;
using QUARATOR.BankProduct.Boundary;
using QUARATOR.Core.Classes;
using System.Linq.Expressions;
using QUARATOR.Data.Connection;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.Agree
    {
    #region Типы договоров

    /// <summary>
    /// Категории договоров банковского продукта
    /// </summary>
    [Flags]
    public enum RCategoryBankProduct : int
        {
        /// <summary>
        /// Every catN equals 2 to the power N, for example cat1 = 2, cat4 = 16 and cat12 = 4096. No
        /// member takes the bits 1, 8 or 64, and the names cat3 and cat6 are not declared.
        /// </summary>
        [DisplayString("Договор расчета с вышестоящим участником платежной системы")]
        cat1 = 2,
        [DisplayString("Договор расчета с нижестоящим участником платежной системы")]
        cat2 = 4,
        [DisplayString("Договор о платежах Мерчанту")]
        cat4 = 16,
        [DisplayString("Договор о коммунальных платежах")]
        cat5 = 32,
        [DisplayString("Договор о корреспондентских отношениях")]
        cat7 = 128,
        [DisplayString("Договор с клиентской организацией об обслуживании договоров физических лиц")]
        cat8 = 256,
        [DisplayString("Портфель однородных ссуд")]
        cat9 = 512,
        [DisplayString("Договор с системой денежных переводов")]
        cat10 = 1024,
        [DisplayString("Договор о расчетно-кассовом обслуживании")]
        cat11 = 2048,
        [DisplayString("Договор о кредитовании")]
        cat12 = 4096,
        [DisplayString("Договор о банковской гарантии")]
        cat13 = 8192,
        [DisplayString("Договор обеспечения")]
        cat14 = 16384,
        [DisplayString("Договор транша по кредитной линии")]
        cat15 = 32768,
        [DisplayString("Депозиты")]
        cat16 = 65536,
        [DisplayString("Депозит с овердрафтом")]
        cat17 = 131072,
        [DisplayString("Овердрафт")]
        cat18 = 262144,
        [DisplayString("Технический овердрафт")]
        cat19 = 524288,
        [DisplayString("Аренда банковской ячейки")]
        cat20 = 1048576,
        [DisplayString("Портфель однородных требований")]
        cat21 = 2097152,
        [DisplayString("Купля\\продажа слитков драгоценных металлов")]
        cat22 = 4194304,
        [DisplayString("Ответственное хранение слитков драгоценных металлов")]
        cat23 = 8388608,
        [DisplayString("Договор страхования")]
        cat24 = 16777216,
        [DisplayString("Договор на размещение МБК")]
        cat25 = 33554432,
        [DisplayString("Сделка на размещение МБК")]
        cat26 = 67108864,
        [DisplayString("Договор на привлечение МБК")]
        cat27 = 134217728,
        [DisplayString("Сделка на привлечение МБК")]
        cat28 = 268435456,
        /// <summary>
        /// cat29 = 2^29 is the highest category bit. The next bit up, 2^30, is BonusProgramm.
        /// </summary>
        [DisplayString("Безналичные конверсионные операции")]
        cat29 = 536870912,
        /// <summary>
        /// all_bit is the OR of cat1 to cat29: 2^30 − 1 = 1073741823, minus the unused 1 + 8 + 64 =
        /// 73, gives 1073741750. ANDing a value with all_bit keeps its categories and clears
        /// BonusProgramm.
        /// </summary>
        [NoDisplay]
        all_bit = 1073741750,
        /// <summary>
        /// Бонусная программа/промоакция. Its bit is not given in the code; this one lies outside
        /// all_bit and is used by no other category.
        /// </summary>
        [NoDisplay]
        BonusProgramm = 1073741824
        }

    #endregion
    }

namespace QUARATOR.Business.Agree
    {
    /// <summary>
    /// Вид задолженности
    /// </summary>
    public enum LiabilityType : int
        {
        /// <summary>
        /// Ссудная задолженность
        /// </summary>
        [DisplayString("ссудная задолженность")]
        Liability = 0,
        /// <summary>
        /// Проценты по ссудной задолженности
        /// </summary>
        [DisplayString("проценты по ссудной задолженности")]
        LiabilityPercent = 1
        }
    }
