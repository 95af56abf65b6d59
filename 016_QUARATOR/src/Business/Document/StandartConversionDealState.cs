namespace QUARATOR.Business.Document
{
    public enum StandartConversionDealState
    {
        /// <summary>
        /// -1 lies outside the real states; values 4 to 8 are unused, and InNetting stays at 9.
        /// </summary>
        UserDefined = -1,
        /// <summary>
        /// Заявка на конверсионную сделку создана
        /// </summary>
        New = 0,

        /// <summary>
        /// КСД подтверждена
        /// </summary>
        Confirmed = 1,

        /// <summary>
        /// КСД исполнена
        /// </summary>
        Performed = 2,

        /// <summary>
        /// Заявка на КСД удалена из системы
        /// </summary>
        Deleted = 3,

        /// <summary>
        /// Документ внесен в заявку на конверсиию средств (ожидает исполнения) (нет данных)
        /// </summary>
        InNetting = 9,
    }
}
