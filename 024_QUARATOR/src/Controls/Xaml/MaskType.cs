namespace QUARATOR.Controls.Xaml
{

    #region Enum
    /// <summary>
    /// Input mask kinds for the picker; None is zero, so an unset mask means no mask.
    /// </summary>
    public enum MaskType
    {
        None,
        /// <summary>
        /// Строка
        /// </summary>
        String,
        /// <summary>
        /// Число
        /// </summary>
        Number,
        /// <summary>
        /// Дата
        /// </summary>
        Date,
    }
    #endregion
}
