namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The part of a SWIFT message that a system field of the routing screen is written to
    /// </summary>
    public enum SWIFTSystemMessageFieldOLADirectionTypes
    {
        // The message header (the recipient bank's SWIFT code); a placeholder for the database's key
        Header = -22926
    }
}
