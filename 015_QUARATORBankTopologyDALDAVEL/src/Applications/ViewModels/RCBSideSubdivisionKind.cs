namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Kinds of the bank's subdivisions by their type code; a department created with a type code above
    /// Office's (130) needs exactly one operation document.
    /// </summary>
    public enum RCBSideSubdivisionKind
    {
        Office = 130
    }
}
