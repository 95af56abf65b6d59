namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.Core;

    /// <summary>
    /// A file exchange activity with automatic fill and processing settings.
    /// </summary>
    public interface IBaseFileExchangeAutoLoadActivity
    {
        /// <summary>
        /// Automatic fill
        /// </summary>
        BoolWrapper AutoLoad { get; set; }

        /// <summary>
        /// Automatic processing
        /// </summary>
        BoolWrapper AutoSave { get; set; }
    }
}
