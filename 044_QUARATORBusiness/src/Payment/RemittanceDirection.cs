namespace QUARATOR.Business.Payment
{
    using QUARATOR.Common;
    using QUARATOR.ViewModel.Core;
    /// <summary>
    /// The numbers sit inside a block marked not to be touched, so they must keep their values. 1
    /// means within the bank and 5 means international.
    /// </summary>
    public enum RemittanceDirection
    {
        /// <summary>
        /// Not set (the value of a transfer whose direction is not chosen yet); not listed.
        /// </summary>
        [NoDisplay]
        NoDirection = 0,

        #region Для конькатенации не трогать

        /// <summary>
        /// Внутрибанковский.
        /// </summary>
        [DisplayString("Внутрибанковский платеж")]
        Inside = 1,

        /// <summary>
        /// Межфилиальный.
        /// </summary>
        [DisplayString("Межфилиальный платеж")]
        BetweenBranch = 2,
        
        /// <summary>
        /// Внутрирегиональный.
        /// </summary>
        [DisplayString("Перевод внутри региона")]
        Region = 3,

        /// <summary>
        /// Внутристрановой.
        /// </summary>
        [DisplayString("Перевод внутри страны")]
        Country = 4,

        /// <summary>
        /// Международный.
        /// </summary>
        [DisplayString("Международный перевод")]
        International = 5

        #endregion Для конькатенации не трогать
        ,

        // The directions below are set by the documents themselves and not listed; placeholders for the
        // database's keys.

        /// <summary>
        /// Исходящий.
        /// </summary>
        [NoDisplay]
        Output = -22883,

        /// <summary>
        /// Входящий.
        /// </summary>
        [NoDisplay]
        Input = -22884,

        /// <summary>
        /// Дебетовый (списание со счета).
        /// </summary>
        [NoDisplay]
        DEBIT = -22885,

        /// <summary>
        /// Исходящий банковский ордер.
        /// </summary>
        [NoDisplay]
        PaymentOrderTypeOut = -22886
    }
}
