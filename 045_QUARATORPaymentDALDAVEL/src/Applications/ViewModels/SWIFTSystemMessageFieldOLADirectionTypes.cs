namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The part of a SWIFT message that a system field of the routing screen is written to
    /// </summary>
    public enum SWIFTSystemMessageFieldOLADirectionTypes
    {
        // The message header (the recipient bank's SWIFT code); its key is not given in the code (README,
        // "Keys the code does not give")
        Header = -22926
    }
}
