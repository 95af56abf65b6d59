namespace QUARATOR.Business.Core
{
    /// <summary>
    /// An object reference that only holds a structure of dynamic attributes.
    /// </summary>
    public interface IStructureBaseObject : IObjectReference
    {
    }
}
