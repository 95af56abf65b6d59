using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.Trees
{
    /// <summary>
    /// Общие платежных продукты (Продукты бизнеса UnionPay COMMON)
    /// Расширено для
    //  Доработка экранных форм (работа с признаваемыми платежными продуктами QUARATOR)
    /// </summary>
    public enum RAgreeTreeProduct
    {
        /// <summary>
        /// \HierarchyUnicodeEqn=1
        /// </summary>
        [DisplayString("Договор расчета с вышестоящим участником платежной системы")]
        HigherLeverParticipant = 1,

        /// <summary>
        /// \HierarchyUnicodeEqn=2
        /// </summary>
        [DisplayString("Договор расчета с нижестоящим участником платежной системы")]
        LowerLevelParticipant = 2,

        /// <summary>
        /// \HierarchyUnicodeEqn=3
        /// </summary>
        [DisplayString("Договор о платежах Мерчанту")]
        MerchantPay = 4,
    }
}
