namespace QUARATOR.Common
{
    /// <summary>
    /// Severity of an error. Files import it by name; no caller names a level yet.
    /// </summary>
    public enum ErrorSeverity
    {
    }
}
