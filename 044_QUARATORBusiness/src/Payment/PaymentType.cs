using QUARATOR.Common;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Unselect = 0 is also the default value, and its display text is a single space, so an unset
    /// field shows as blank.
    /// </summary>
    public enum PaymentType
    {
        #region Для конькатенации не трогать

        /// <summary>
        /// Пустой
        /// </summary>
        [DisplayString(" ")]
        Unselect = 0,

        /// <summary>
        /// Электронно.
        /// </summary>
        [DisplayString("Электронно")]
        Electronic = 1,

        /// <summary>
        /// Почта.
        /// </summary>
        [DisplayString("Почта")]
        Mail = 2,

        /// <summary>
        /// Телеграф.
        /// </summary>
        [DisplayString("Телеграф")]
        Telegraph = 3,

        /// <summary>
        /// Срочно.
        /// </summary>
        [DisplayString("Срочно")]
        Quickly = 4,

        /// <summary>
        /// Экстренно
        /// </summary>
        [DisplayString("Экстренно")]
        Extra = 5

        #endregion Для конькатенации не трогать
    }
}
