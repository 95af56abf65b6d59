using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Непонятно так как наименования лажовые 
    /// определяет резиденство регистрируемых ценностей.
    /// </summary>
    public enum TreasureResidenceFlag
    {
        /// <summary>
        /// Не определено.
        /// </summary>
        [DisplayString("Не определено")]
        Unsigned = -1,

        /// <summary>
        /// Выдается клиенту.
        /// </summary>
        [DisplayString("Выдается клиенту")]
        No = 0,

        /// <summary>
        /// Остается в хранилище.
        /// </summary>
        [DisplayString("Остается в хранилище")]
        Yes = 1,
    }
}
