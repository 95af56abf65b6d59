namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Mode of a menu item (column N13MNMD). An operational item starts the operation whose id it
    /// holds (N13OPTP); an item of any other mode runs a transition named by its tooltip.
    /// </summary>
    public enum RMenuType
    {
        Operational = 1
    }
}
