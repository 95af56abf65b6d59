namespace QUARATOR.Address.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Called when the FIAS filter closes, with the report parameters it holds and whether it was
    /// accepted (true) or cancelled (false).
    /// </summary>
    public delegate void OnCloseFIASFilterDelegate(string reportParameters, bool accepted);
}
