namespace QUARATOR.Common
{
    /// <summary>
    /// Access mode of an object. Edit is zero, so it is also the default value.
    /// </summary>
    public enum ObjectUsingMode { Edit = 0, View = 1 }
}
