namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// A typical menu whose items are bound to objects (<see cref="RTypicalMenuItemWithObject"/>).
    /// </summary>
    public class RTypicalMenuWithObjects : RTypicalMenu
    {
    }
}
