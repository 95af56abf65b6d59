namespace QUARATOR.Agree.DALDAVEL
{
    /// <summary>
    /// Typical links that the agreement screens look up by ID
    /// </summary>
    public enum RTypicalLinkType
    {
        // The link of a rent agreement with its safe deposit cell; its ID is not given in the code
        SafeCells = -21811,
    }
}
